/*
 * Taps go to the game window through xdotool, and views are told apart by pixel colours: a tap at
 * (50, 40) toggles red frozen angles, a footer tap left of 300 swaps the level and graph views,
 * one right of it searches the store, Back leaves the graph view before exiting, and focus changes
 * close and reopen analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace AnotherLevel.Tests
{
    public class TapTests
    {
        static readonly (int, int, int) ToggleGraph = (0x30, 0x60, 0xc0);
        static readonly (int, int, int) ToggleLevel = (0xc0, 0x60, 0x30);

        // The x of each red pixel in the screen's rectangle.
        static List<int> RedXs(GameRun run, int x, int y, int width, int height)
        {
            // import returns width × height pixels row by row, three bytes each, so byte i belongs
            // to pixel i / 3.
            byte[] rgb = run.Shot(x, y, width, height);
            List<int> red = new List<int>();
            for (int i = 0; i + 2 < rgb.Length; i += 3)
            {
                // Column i / 3 % width plus x gives the screen x; with width 150, byte 453 is
                // pixel 151, column 1, so x + 1.
                if (rgb[i] > 150 && rgb[i + 1] < 100 && rgb[i + 2] < 100) { red.Add(x + i / 3 % width); }
            }
            return red;
        }

        /// <summary>
        /// Returns 0, 1 or 2 for the largest of red, green and blue; a red that ties another
        /// channel is not strongest, e.g. (200, 200, 50) gives 1.
        /// </summary>
        static int Strongest((int R, int G, int B) pixel) => pixel.R > pixel.G && pixel.R > pixel.B ? 0 : pixel.G > pixel.B ? 1 : 2;

        [Fact]
        public void SaveTapShowsTheFrozenAnglesInRedAndTheNextTapHidesThem()
        {
            using (GameRun run = new GameRun("0.5 -0.25 -0.8"))
            {
                Assert.Empty(RedXs(run, 250, 20, 150, 60));
                run.Tap(50, 40);
                Assert.NotEmpty(RedXs(run, 0, 725, 120, 55));
                // Level in X, the frozen 45.0° stays centred on (330, 50) beside the live 0.0°; its ink
                // sits about 3 px left of the measured centre, as the ° sign's advance is wider than it.
                run.Reading("0 -0.25 -0.8");
                List<int> red = RedXs(run, 250, 20, 150, 60);
                // The midpoint of the red ink's leftmost and rightmost x, e.g. 300 and 354 giving
                // 327, must lie within 324 to 332.
                Assert.InRange((red.Min() + red.Max()) / 2.0, 324, 332);

                run.Tap(50, 40);
                Assert.Empty(RedXs(run, 250, 20, 150, 60));
                Assert.Empty(RedXs(run, 0, 725, 120, 55));
            }
        }

        [Fact]
        public void FooterTapLeftOf300SwitchesToTheGraphViewAndBack()
        {
            using (GameRun run = new GameRun("1 0 -0.5"))
            {
                run.Tap(246, 732);
                Assert.Equal(ToggleLevel, run.Pixel(220, 720));
                // X ends at 460, Y at 230 and Z at 115; each bar is 272 px long, the last drawn on top.
                Assert.Equal(0, Strongest(run.Pixel(350, 680)));
                Assert.Equal(1, Strongest(run.Pixel(150, 680)));
                Assert.Equal(2, Strongest(run.Pixel(100, 680)));

                run.Tap(246, 732);
                Assert.Equal(ToggleGraph, run.Pixel(220, 720));
            }
        }

        [Fact]
        public void FooterTapRightOf300SearchesTheStore()
        {
            using (GameRun run = new GameRun("0.5 0.25 -0.8"))
            {
                run.Tap(400, 740);
                // The trailing newline makes the logged search terms exactly examplestudio.
                Assert.Contains("marketplace search: examplestudio\n", run.Output);
                Assert.Equal(ToggleGraph, run.Pixel(220, 720));
            }
        }

        [Fact]
        public void BackReturnsFromTheGraphViewAndExitsFromTheLevelView()
        {
            using (GameRun run = new GameRun("0.5 0.25 -0.8"))
            {
                run.Tap(246, 732);
                Assert.Equal(ToggleLevel, run.Pixel(220, 720));
                // A short press acts only when a frame falls inside it.
                for (int press = 0; press < 10 && run.Pixel(220, 720) == ToggleLevel; press++) { run.Back(20); }
                Assert.Equal(ToggleGraph, run.Pixel(220, 720));
                // One Back from the graph view must not end the game.
                Assert.False(run.Exited);

                run.Back(300);
                GameRun.Wait(() => run.Exited, "Back to exit");
                // EndsWith requires the close to be the last line written before exit.
                Assert.EndsWith("analytics close\n", run.Output);
            }
        }

        [Fact]
        public void LosingFocusClosesAnalyticsAndRegainingItOpensThem()
        {
            using (GameRun run = new GameRun("0.5 0.25 -0.8"))
            {
                // The first word starting with 0x in xwininfo's root report is the root window's
                // id; focusing it takes focus from the game.
                string root = GameRun.Run("xwininfo", "-root").Split(' ').First(word => word.StartsWith("0x"));
                GameRun.Run("xdotool", "windowfocus " + root);
                GameRun.Wait(() => run.Output.EndsWith("analytics close\n"), "analytics close");
                GameRun.Run("xdotool", "windowfocus " + GameRun.Run("xdotool", "search --pid " + Environment.ProcessId).Split('\n')[0]);
                // One open from the start plus one on regaining focus gives two.
                GameRun.Wait(() => run.Count("analytics open") == 2, "analytics open");
            }
        }
    }
}
