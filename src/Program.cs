using Microsoft.Xna.Framework;

namespace AnotherLevel
{
    static class Program
    {
        static void Main()
        {
            using (Game1 game = new Game1())
            {
                // Under X, a full-screen start keeps an 800×480 window; a 480×800 window shows the phone's screen.
                ((GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).IsFullScreen = false;
                game.Components.Add(new MouseTouch(game));
                game.Run();
            }
        }
    }
}
