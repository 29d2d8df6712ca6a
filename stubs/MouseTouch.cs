// Stand-in for the phone's touch screen: MonoGame's DesktopGL platform feeds TouchPanel nothing, so
// this component hands the left mouse button to it as one finger, at the mouse position: pressed
// when the button goes down, moved while it is held, released when it comes up.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace AnotherLevel
{
    public class MouseTouch : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanelState).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Instance,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
        bool fingerDown;

        public MouseTouch(Game game) : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool buttonDown = mouse.LeftButton == ButtonState.Pressed;
            if (buttonDown || fingerDown)
            {
                TouchLocationState state = !buttonDown ? TouchLocationState.Released : fingerDown ? TouchLocationState.Moved : TouchLocationState.Pressed;
                addEvent.Invoke(TouchPanel.GetState(Game.Window), new object[] { 1, state, new Vector2(mouse.X, mouse.Y) });
            }
            fingerDown = buttonDown;
        }
    }
}
