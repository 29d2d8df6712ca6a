/*
 * Each test starts the game through GameRun with a first accelerometer line, then checks bubble
 * pixels and the lines the device classes write to standard output, feeding further readings to
 * move the bubbles and stop the buzzing.
 */
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace AnotherLevel.Tests
{
    public class LevelTests
    {
        static readonly (int, int, int) Bubble = (255, 255, 0);

        [Fact]
        public void StartOpensAnalyticsAndReadingsMoveTheBubblesInsideTheirTubes()
        {
            using (GameRun run = new GameRun("0.5 0.25 -0.8"))
            {
                Assert.Contains("analytics open\nanalytics upload\n", run.Output);
                Assert.Equal(Bubble, run.Pixel(230, 135));
                Assert.Equal(Bubble, run.Pixel(49, 427));
                Assert.Equal(Bubble, run.Pixel(49, 400)); // the 40×60 bubble is drawn 60 px tall
                Assert.Equal(Bubble, run.Pixel(260, 399));

                // Past the tube's end the horizontal bubble stops at -140 px, squashed to half height.
                run.Reading("2 2 0");
                Assert.Equal(Bubble, run.Pixel(150, 151));
                Assert.NotEqual(Bubble, run.Pixel(150, 139));
            }
        }

        [Fact]
        public void LevelBuzzesAtMostOncePerTwentyOneFrames()
        {
            using (GameRun run = new GameRun("0 0 -1"))
            {
                int before = run.Count("vibrate 30 ms");
                Stopwatch level = Stopwatch.StartNew();
                Thread.Sleep(2000);
                int pulses = run.Count("vibrate 30 ms") - before;
                // At 30 frames a second and one pulse per 21 frames, 2.0 s allows 2.0 × 30 / 21 +
                // 1 ≈ 3.86, so up to three pulses; the +1 covers a pulse due right at the start.
                Assert.InRange(pulses, 1, level.Elapsed.TotalSeconds * 30 / 21 + 1);

                run.Reading("0.5 0.25 -0.8");
                before = run.Count("vibrate 30 ms");
                Thread.Sleep(1500);
                // Tilted off level, no new pulse may appear.
                Assert.Equal(before, run.Count("vibrate 30 ms"));
            }
        }
    }
}
