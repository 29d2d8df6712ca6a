// Stand-in for the phone's vibrator (Microsoft.Devices.VibrateController): a device this desktop
// lacks. Each Start writes one line to standard output, e.g. "vibrate 30 ms".
using System;

namespace Microsoft.Devices
{
    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration)
        {
            Console.WriteLine("vibrate " + duration.TotalMilliseconds + " ms");
        }
    }
}
