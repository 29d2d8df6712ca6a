// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors): a device this desktop lacks.
// Start() reads readings from standard input on a background thread, one line "x y z" in g
// (invariant culture, e.g. "0.5 0.25 -0.8"), and raises ReadingChanged for each; other lines are skipped.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReadingEventArgs : EventArgs
    {
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public double Z { get; internal set; }
    }

    public class Accelerometer
    {
        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start()
        {
            TextReader input = Console.In;
            new Thread(() => ReadFrom(input)) { IsBackground = true }.Start();
        }

        void ReadFrom(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                double[] g = new double[3];
                bool numbers = parts.Length == 3;
                for (int i = 0; numbers && i < 3; i++)
                {
                    numbers &= double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out g[i]);
                }
                if (numbers && ReadingChanged != null)
                {
                    ReadingChanged(this, new AccelerometerReadingEventArgs { X = g[0], Y = g[1], Z = g[2] });
                }
            }
        }
    }
}
