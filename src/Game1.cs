/*
 * Runs a portrait bubble-level app on the phone's accelerometer, with a second screen that draws
 * three Graph objects fed with the x, y and z readings. The accelerometer handler stores each
 * reading in Acc. Update turns Acc into tilt angles and clamped bubble offsets, feeds the graphs,
 * and reads the Back button and touch releases to switch screens or toggle a stored readout. Draw
 * renders the current screen: each bubble sits at its resting centre plus its offset, line images
 * are drawn over it, and a short vibration fires near level. The Localytics session opened in
 * LoadContent is closed on deactivation or exit and reopened on activation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices;
using Microsoft.Phone.Tasks;
using Microsoft.Devices.Sensors;

namespace AnotherLevel
{
    /// <summary>
    /// Maps a value to an x coordinate around a centre of 230, with 230 pixels per unit, and keeps
    /// the given y: a value of 0.5 gives x = 345, -1 gives 0 and 1 gives 460.
    /// </summary>
    class GraphDots
    {
        public Vector2 pos;

        public GraphDots(float value, int y)
        {
            pos = new Vector2(230 + (230 * value), y);
        }
    }
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Latest accelerometer reading, written by accelerometer_ReadingChanged and read by Update
        /// and Draw; it stays zero until the first reading arrives, so the bubbles start centred.
        /// </summary>
        Vector3 Acc;
        Vector2 lastPos = new Vector2(0, 0);

        float angleX;
        float angleY;

        Texture2D bg;
        /// <summary>
        /// fingerDown records whether a touch was seen in the last Update. fingerJustReleased is
        /// true only for the one Update in which touches drop from some to none, and taps act on
        /// that edge using lastPos, the last position seen while touching.
        /// </summary>
        bool fingerDown = false;
        bool fingerJustReleased = false;
        Texture2D horizBack;
        Texture2D horizLines;
        Texture2D horizBubble;
        /// <summary>
        /// Resting centre of the bubble; Update computes the offset in horizBubblePos, and Draw
        /// adds the two to place the bubble.
        /// </summary>
        Vector2 horizBubbleOrig;
        Vector2 horizBubblePos;
        Texture2D roundBack;
        Texture2D roundLines;
        Texture2D roundBubble;
        Vector2 roundBubbleOrig;
        Vector2 roundBubblePos;
        Texture2D save;
        /// <summary>
        /// When true, Draw also shows valX and valY, the angles captured when the top-left button
        /// was tapped.
        /// </summary>
        bool showMem = false;
        SpriteFont SmallFont;
        SpriteFont LightFont;
        appState thisAppState;
        Texture2D ticked;
        Texture2D unticked;
        float valX;
        float valY;
        Texture2D vertBack;
        Texture2D vertLines;
        Texture2D vertBubble;
        Vector2 vertBubbleOrig;
        Vector2 vertBubblePos;

        Graph xGraph;
        Texture2D xyzLegend;
        bool xTicked = true;
        Graph yGraph;
        bool yTicked = true;
        Graph zGraph;
        bool zTicked = true;
        Vector2 adPos = new Vector2(292, 705);
        Texture2D toggleGraph;
        Texture2D toggleLevel;

        public LocalyticsSession appSession;
        /// <summary>
        /// Counts Draw calls on the level screen, so a vibration repeats at most once every 21
        /// frames.
        /// </summary>
        int framesSinceLastVibrate = 0;
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.Portrait;
            // 333333 ticks is 33.3 ms, so Update and Draw aim for 30 frames a second; frame counts
            // such as framesSinceLastVibrate rely on this rate.
            TargetElapsedTime = TimeSpan.FromTicks(333333);

            Deactivated += new EventHandler<EventArgs>(Game1_Deactivated);
            Exiting += new EventHandler<EventArgs>(Game1_Exiting);
            Activated += new EventHandler<EventArgs>(Game1_Activated);
        }

        void Game1_Activated(object sender, EventArgs e)
        {
            // The first activation comes before LoadContent, which creates and opens the session.
            if (appSession != null) { appSession.open(); }
        }

        /// <summary>
        /// Exiting and Deactivated both close the analytics session, which LoadContent opens and
        /// Activated opens again when the app returns from deactivation.
        /// </summary>
        void Game1_Exiting(object sender, EventArgs e)
        {
            appSession.close();
        }

        void Game1_Deactivated(object sender, EventArgs e)
        {
            appSession.close();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The sensor is started before base.Initialize, which leads on to LoadContent, so
            // readings can already be arriving by the first Update.
            Accelerometer acc = new Accelerometer();
            acc.ReadingChanged += new EventHandler<AccelerometerReadingEventArgs>(accelerometer_ReadingChanged);
            acc.Start();
            base.Initialize();
        }

        private void accelerometer_ReadingChanged(object sender, AccelerometerReadingEventArgs e)
        {
            Acc.X = (float)e.X;
            Acc.Y = (float)e.Y;
            Acc.Z = (float)e.Z;
        }
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            appSession = new LocalyticsSession("YOUR_LOCALYTICS_APP_KEY");
            appSession.open();
            appSession.upload();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            thisAppState = appState.level;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            bg = Content.Load<Texture2D>("sprites\\bg");
            horizBack = Content.Load<Texture2D>("sprites\\top");
            horizBubble = Content.Load<Texture2D>("sprites\\topbubble");
            horizLines = Content.Load<Texture2D>("sprites\\toplines");
            
            vertBack = Content.Load<Texture2D>("sprites\\left");
            vertBubble = Content.Load<Texture2D>("sprites\\leftbubble");
            vertLines = Content.Load<Texture2D>("sprites\\leftlines");

            roundBack = Content.Load<Texture2D>("sprites\\center");
            roundBubble = Content.Load<Texture2D>("sprites\\centerbubble");
            roundLines = Content.Load<Texture2D>("sprites\\centerlines");

            toggleGraph = Content.Load<Texture2D>("sprites\\togglegraph");
            toggleLevel = Content.Load<Texture2D>("sprites\\togglelevel");
            save = Content.Load<Texture2D>("sprites\\save");
            SmallFont = Content.Load<SpriteFont>("SmallFont");
            LightFont = Content.Load<SpriteFont>("LightFont");

            // A 1x1 white texture with alpha 200, shared by the three graphs, each of which gets
            // its own colour for the x, y or z axis.
            Texture2D pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.FromNonPremultiplied(255, 255, 255, 200) });

            xGraph = new Graph(pixel, Color.Red);
            yGraph = new Graph(pixel, Color.Green);
            zGraph = new Graph(pixel, Color.Blue);

            // Resting centres of the bubbles. horizBubblePos and roundBubblePos are reset to zero,
            // and vertBubblePos keeps its default zero, so every bubble starts at its centre.
            horizBubbleOrig = new Vector2(290, 129);
            horizBubblePos = new Vector2(0, 0);

            vertBubbleOrig = new Vector2(61, 367);

            roundBubblePos = new Vector2(0, 0);
            roundBubbleOrig = new Vector2(300, 379);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Update and Draw branch only on level and graph; with any other value, Draw shows just
        /// the background and the link text.
        /// </summary>
        enum appState
        {
            splash,
            level,
            graph,
            about
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Back returns from the graph screen to the level screen and exits from any other
            // state.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (thisAppState == appState.graph)
                { thisAppState = appState.level; }
                else { this.Exit(); }
            }

            fingerJustReleased = false;
            TouchCollection touches = TouchPanel.GetState();
            if (touches.Count > 0)
            {
                fingerDown = true;
                lastPos = touches[0].Position;
            }
            else if (fingerDown == true)
            {
                fingerJustReleased = true;
                fingerDown = false;
            }

            // Each axis is scaled by 90, so a reading of 1.0 shows 90.0° and 0.5 shows 45.0°.
            angleX = 90f * Acc.X;
            angleY = 90f * Acc.Y;

            // Each bubble offset is a scaled axis reading clamped to the length of its tube. Here
            // Acc.X = 0.5 gives -60, and 1.5 would give -180, clamped to -140. The sign flip moves
            // the bubble opposite to the x reading.
            horizBubblePos.X = -(60f * (Acc.X * 2));
            horizBubblePos.X = MathHelper.Clamp(horizBubblePos.X, -140, 140);

            horizBubblePos.Y = 12f * (Acc.Y * 2);
            horizBubblePos.Y = MathHelper.Clamp(horizBubblePos.Y, -22, 22);

            // The long vertical tube uses 240 pixels per unit, so it reaches its 254 limit at a
            // reading of about 1.06.
            vertBubblePos.Y = 120f * (Acc.Y * 2);
            vertBubblePos.Y = MathHelper.Clamp(vertBubblePos.Y, -254, 254);

            vertBubblePos.X = -(12f * (Acc.X * 2));
            vertBubblePos.X = MathHelper.Clamp(vertBubblePos.X, -22, 22);

            // The round level moves 80 pixels per unit on both axes and is clamped to a square of
            // ±100, which is reached at a reading of 1.25.
            roundBubblePos.X = -(40f * (Acc.X*2));
            roundBubblePos.X = MathHelper.Clamp(roundBubblePos.X, -100, 100);

            roundBubblePos.Y = 40f * (Acc.Y * 2);
            roundBubblePos.Y = MathHelper.Clamp(roundBubblePos.Y, -100, 100);

            // The graphs are fed, and each graph's pos is moved up one pixel, on every Update,
            // whichever screen is showing.
            xGraph.Add(Acc.X);
            xGraph.pos.Y--;

            yGraph.Add(Acc.Y);
            yGraph.pos.Y--;

            zGraph.Add(Acc.Z);
            zGraph.pos.Y--;

            if (thisAppState == appState.level && fingerJustReleased)
            {
                // A tap released inside the top-left 110 by 87 area, where the save image is
                // drawn, toggles the stored readout. Turning the readout on captures the current
                // angles.
                if (lastPos.X < 110 && lastPos.Y < 87)
                {
                    if (showMem == false)
                    {
                        showMem = true;
                        valX = angleX;
                        valY = angleY;
                    }
                    else { showMem = false; }

                }
            }

            // The bottom strip below y 690 works on both screens. Its right part, where the link
            // text sits, opens a Marketplace search, and the rest flips between the level and
            // graph screens.
            if (lastPos.Y > 690 && fingerJustReleased)
            {
                if (lastPos.X > 300)
                {
                    MarketplaceSearchTask marketplaceSearchTask = new MarketplaceSearchTask();
                    marketplaceSearchTask.SearchTerms = "examplestudio";
                    marketplaceSearchTask.Show();
                }
                else
                {

                    if (thisAppState == appState.level)
                    {
                        thisAppState = appState.graph;
                    }
                    else
                    {
                        thisAppState = appState.level;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin();
            spriteBatch.Draw(bg, Vector2.Zero, Color.White);

            if (thisAppState == appState.level)
            {

                // Each bubble is centred on its resting centre plus offset by subtracting half its
                // size from that point.
                Vector2 roundBubbleCenter = roundBubbleOrig + roundBubblePos;

                spriteBatch.Draw(roundBack, new Vector2(168, 249), Color.White);
                spriteBatch.Draw(vertBack, new Vector2(10, 87), Color.White);
                spriteBatch.Draw(horizBack, new Vector2(116, 87), Color.White);
                spriteBatch.Draw(roundBubble,
                                new Rectangle((int)roundBubbleCenter.X - roundBubble.Width / 2, (int)roundBubbleCenter.Y - roundBubble.Height / 2, roundBubble.Width, roundBubble.Height),
                                Color.White);

                Vector2 vertBubbleCenter = vertBubbleOrig + vertBubblePos;
                // The bubble's length along the vertical tube is its height.
                float fullheight = vertBubble.Height;
                // The bubble narrows as the cross-axis tilt grows: its width becomes width times
                // (1 - |Acc.X| / 2), clamped between half and full width and truncated to an int.
                // With a width of 40 and Acc.X = 0.4, this gives 32.
                float newWidth = (int)MathHelper.Clamp(vertBubble.Width * (1f - Math.Abs(Acc.X * .5f)), vertBubble.Width / 2, vertBubble.Width);

                spriteBatch.Draw(vertBubble, new Rectangle((int)(vertBubbleCenter.X - newWidth / 2), (int)(vertBubbleCenter.Y - fullheight / 2), (int)newWidth, (int)fullheight), Color.White);
                // The text rotation is -1.5·Acc.X radians, or 1.5·Acc.X - π when Acc.Y is
                // positive. For Acc.X = 0.2 that is -0.3 rad, or about -2.84 rad, which turns the
                // text roughly upside down.
                spriteBatch.DrawString(SmallFont, angleY.ToString("#0.0")+"°", new Vector2(55, 680), Color.White, (Acc.Y>0) ? (-(Acc.X * 1.5f) + MathHelper.ToRadians(180))*-1 : -(Acc.X* 1.5f), new Vector2(SmallFont.MeasureString(angleY.ToString("#0.0") + "°").X / 2, SmallFont.MeasureString(angleY.ToString("#0.0") + "°").Y / 2), 1.0f, SpriteEffects.None, 0);

                
                Vector2 horizBubbleCenter = horizBubbleOrig + horizBubblePos;
                // The horizontal bubble shrinks in height with Acc.Y in the same way, keeping its
                // full width.
                float newHeight = (int)MathHelper.Clamp(horizBubble.Height * (1f - Math.Abs(Acc.Y * .5f)), horizBubble.Height / 2, horizBubble.Height);
                float fullWidth = horizBubble.Width;
                spriteBatch.Draw(horizBubble, new Rectangle((int)(horizBubbleCenter.X - (fullWidth / 2)), (int)(horizBubbleCenter.Y - newHeight / 2), (int)fullWidth, (int)newHeight), Color.White);
                
                spriteBatch.DrawString(SmallFont, angleX.ToString("#0.0") + "°", new Vector2(400, 50), Color.White, (Acc.Y > 0) ? (-(Acc.X * 1.5f) + MathHelper.ToRadians(180)) * -1 : -(Acc.X * 1.5f), new Vector2(SmallFont.MeasureString(angleX.ToString("#0.0") + "°").X / 2, SmallFont.MeasureString(angleX.ToString("#0.0") + "°").Y / 2), 1.0f, SpriteEffects.None, 0);

                spriteBatch.Draw(save, new Vector2(29, 13), Color.White);

                // The lines are drawn after the bubbles so that they appear on top of them.
                spriteBatch.Draw(roundLines, new Vector2(168, 249), Color.White);
                spriteBatch.Draw(vertLines, new Vector2(10, 87), Color.White);
                spriteBatch.Draw(horizLines, new Vector2(116, 87), Color.White);

                if (showMem == true)
                {
                    // The origin is the centre of the stored value's text, so it turns in place.
                    spriteBatch.DrawString(SmallFont, valX.ToString("#0.0") + "°", new Vector2(330, 50), Color.Red, (Acc.Y > 0) ? (-(Acc.X * 1.5f) + MathHelper.ToRadians(180)) * -1 : -(Acc.X * 1.5f), new Vector2(SmallFont.MeasureString(valX.ToString("#0.0") + "°").X / 2, SmallFont.MeasureString(valX.ToString("#0.0") + "°").Y / 2), 1.0f, SpriteEffects.None, 0);
                    spriteBatch.DrawString(SmallFont, valY.ToString("#0.0") + "°", new Vector2(55, 750), Color.Red, (Acc.Y > 0) ? (-(Acc.X * 1.5f) + MathHelper.ToRadians(180)) * -1 : -(Acc.X * 1.5f), new Vector2(SmallFont.MeasureString(valY.ToString("#0.0") + "°").X / 2, SmallFont.MeasureString(valY.ToString("#0.0") + "°").Y / 2), 1.0f, SpriteEffects.None, 0);
                }
                // A 30 ms pulse fires when either angle is within 0.1° of zero and more than 20
                // frames have passed since the last pulse, which is about 0.7 s at 30 frames a
                // second.
                if ((angleX > -0.1 && angleX < 0.1) || (angleY > -0.1 && angleY < 0.1))
                {
                    if (framesSinceLastVibrate > 20)
                    {
                        framesSinceLastVibrate = 0;
                        VibrateController.Default.Start(TimeSpan.FromMilliseconds(30));
                    }
                }
                // The counter grows only while the level screen is being drawn.
                framesSinceLastVibrate++;
                spriteBatch.Draw(toggleGraph, new Vector2(196, 702), Color.White);
                
            }
            else if (thisAppState == appState.graph)
            {
                // Dots are drawn only for ticked axes, while all three leaders are drawn
                // regardless.
                if (xTicked) { xGraph.DrawDots(spriteBatch); }
                if (yTicked) { yGraph.DrawDots(spriteBatch); }
                if (zTicked) { zGraph.DrawDots(spriteBatch); }
                xGraph.DrawLeader(spriteBatch);
                yGraph.DrawLeader(spriteBatch);
                zGraph.DrawLeader(spriteBatch);
                spriteBatch.Draw(toggleLevel, new Vector2(196, 702), Color.White);
            }

            // Drawn on every screen at adPos, inside the bottom-right tap area that opens the
            // search.
            spriteBatch.DrawString(LightFont, "Want to support me?\r\nClick here to check out\r\nmy other apps!", adPos, Color.FromNonPremultiplied(164,210,25,255));

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
