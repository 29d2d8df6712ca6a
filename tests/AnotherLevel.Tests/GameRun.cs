using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AnotherLevel.Tests
{
    // Runs the program's own start in this process: readings go in through standard input, the
    // stand-ins' lines come out through standard output, taps and focus go through xdotool, Back
    // through an SDL virtual game controller, and the screen is read with ImageMagick's import.
    sealed class GameRun : IDisposable
    {
        sealed class Readings : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            public override string ReadLine() => Lines.TryTake(out string line, Timeout.Infinite) ? line : null;
        }

        delegate int AttachVirtual(int type, int axes, int buttons, int hats);
        delegate IntPtr OpenJoystick(int index);
        delegate int SetVirtualButton(IntPtr joystick, int button, byte value);

        readonly Readings readings = new Readings();
        readonly StringWriter text = new StringWriter();
        readonly TextWriter output;
        // MonoGame takes the first thread that runs a game as its UI thread, so every run uses it.
        static readonly BlockingCollection<Action> games = new BlockingCollection<Action>();
        static GameRun()
        {
            new Thread(() => { foreach (Action game in games.GetConsumingEnumerable()) { game(); } }) { IsBackground = true }.Start();
        }

        readonly ManualResetEventSlim exited = new ManualResetEventSlim();
        Exception failure;
        IntPtr controller;

        public GameRun(string firstReading)
        {
            readings.Lines.Add(firstReading);
            output = TextWriter.Synchronized(text);
            Console.SetIn(readings);
            Console.SetOut(output);
            games.Add(() =>
            {
                try { typeof(Game1).Assembly.EntryPoint.Invoke(null, null); }
                catch (Exception e) { failure = e; }
                // The exit closed SDL's X display; a GL context that MonoGame queued for deletion on
                // it would crash the next run's first frame, so it is dropped with the display.
                ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
                exited.Set();
            });
            Wait(() => Output.Contains("analytics upload") || Exited, "the game to start");
            Assert.Null(failure);
            Thread.Sleep(1000);
        }

        public string Output { get { lock (output) { return text.ToString(); } } }

        public bool Exited => exited.IsSet;

        public void Reading(string line)
        {
            readings.Lines.Add(line);
            Thread.Sleep(300);
        }

        public int Count(string line) => Output.Split('\n').Count(written => written == line);

        // The colour at (x, y) of the screen, which is the game's window.
        public (int R, int G, int B) Pixel(int x, int y)
        {
            byte[] rgb = Shot(x, y, 1, 1);
            return (rgb[0], rgb[1], rgb[2]);
        }

        public byte[] Shot(int x, int y, int width, int height) => RunForBytes("import", $"-window root -crop {width}x{height}+{x}+{y} -depth 8 rgb:-");

        public void Tap(int x, int y)
        {
            Run("xdotool", $"mousemove {x} {y} mousedown 1 sleep 0.2 mouseup 1");
            Thread.Sleep(300);
        }

        public static string Run(string program, string arguments) => Encoding.UTF8.GetString(RunForBytes(program, arguments));

        static byte[] RunForBytes(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true }))
            {
                MemoryStream answer = new MemoryStream();
                process.StandardOutput.BaseStream.CopyTo(answer);
                process.WaitForExit();
                return answer.ToArray();
            }
        }

        public void Back(int milliseconds)
        {
            IntPtr sdl = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "runtimes/linux-x64/native/libSDL2-2.0.so.0"));
            T Sdl<T>(string name) => Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(sdl, name));
            if (controller == IntPtr.Zero)
            {
                controller = Sdl<OpenJoystick>("SDL_JoystickOpen")(Sdl<AttachVirtual>("SDL_JoystickAttachVirtual")(1, 6, 15, 0));
                Thread.Sleep(500);
            }
            SetVirtualButton button = Sdl<SetVirtualButton>("SDL_JoystickSetVirtualButton");
            button(controller, 4, 1);
            Thread.Sleep(milliseconds);
            button(controller, 4, 0);
            Thread.Sleep(300);
        }

        public static void Wait(Func<bool> done, string what)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (!Exited) { Back(300); }
            Wait(() => Exited, "the game to exit");
            Assert.Null(failure);
            readings.Lines.CompleteAdding();
        }
    }
}
