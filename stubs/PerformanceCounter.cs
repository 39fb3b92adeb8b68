// Stand-in for System.Diagnostics.PerformanceCounter: Windows performance counters are not here.
// NextValue gives the percent of CPU time, from the "cpu" line of /proc/stat, spent busy (all but
// idle and iowait) since the previous call; the first call gives 0.
using System.IO;

namespace System.Diagnostics
{
    public class PerformanceCounter
    {
        private long lastTotal;
        private long lastIdle;

        public string CategoryName { get; set; }
        public string CounterName { get; set; }
        public string InstanceName { get; set; }

        public float NextValue()
        {
            string[] fields = File.ReadAllLines("/proc/stat")[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            long total = 0;
            for (int i = 1; i <= 8; i++)
            {
                total += long.Parse(fields[i]);
            }
            long idle = long.Parse(fields[4]) + long.Parse(fields[5]);
            float value = 0;
            if (lastTotal > 0)
            {
                value = Math.Clamp(100f * (total - lastTotal - (idle - lastIdle)) / (total - lastTotal), 0, 100);
            }
            lastTotal = total;
            lastIdle = idle;
            return value;
        }
    }
}
