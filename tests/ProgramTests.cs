using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TermHdd.Tests
{
    public class ProgramTests
    {
        private static string Run(string wmiData, string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add("TermHdd.dll");
            start.ArgumentList.Add(folder);
            start.WorkingDirectory = AppContext.BaseDirectory;
            start.Environment["WMI_DATA"] = wmiData;
            start.RedirectStandardOutput = true;
            return Process.Start(start).StandardOutput.ReadToEnd();
        }

        private static string NewFolder()
        {
            return Directory.CreateTempSubdirectory().FullName;
        }

        /// <summary>
        /// All bytes stay zero except 0xC2 at attributeAt and the temperature five bytes later,
        /// e.g. attributeAt 50 puts 41 at byte 55.
        /// </summary>
        private static void AddDisk(string wmiData, string disk, int attributeAt, byte temperature)
        {
            byte[] smartData = new byte[512];
            smartData[attributeAt] = 0xC2;
            smartData[attributeAt + 5] = temperature;
            string folder = Directory.CreateDirectory(Path.Combine(wmiData, "MSStorageDriver_ATAPISmartData", disk)).FullName;
            File.WriteAllBytes(Path.Combine(folder, "VendorSpecific"), smartData);
        }

        [Fact]
        public void AppendsTemperaturesOfDisksWithTheAttributeAndProcessorUsage()
        {
            string wmiData = NewFolder();
            // The expected output lists only 35 and 41, leaving disk2 out.
            AddDisk(wmiData, "disk1", 2, 35);
            AddDisk(wmiData, "disk2", 7, 0);
            AddDisk(wmiData, "disk3", 50, 41);
            string folder = NewFolder();

            // Each run appends: a line to hdd_temp.tmp, and a number directly after the previous
            // one in proc_usage.tmp.
            Assert.Equal("", Run(wmiData, folder));
            string usage = File.ReadAllText(Path.Combine(folder, "proc_usage.tmp"));
            Assert.Equal("", Run(wmiData, folder));

            Assert.Equal("35 *C, 41 *C\n35 *C, 41 *C\n", File.ReadAllText(Path.Combine(folder, "hdd_temp.tmp")));
            string both = File.ReadAllText(Path.Combine(folder, "proc_usage.tmp"));
            Assert.StartsWith(usage, both);
            Assert.InRange(int.Parse(usage), 0, 100);
            Assert.InRange(int.Parse(both.Substring(usage.Length)), 0, 100);
        }

        [Fact]
        public void ReportsMissingDataInTheFileAndMissingFolderOnTheConsole()
        {
            string wmiData = NewFolder();
            string folder = NewFolder();

            // No class folder exists, so the searcher's directory listing fails; that failure is
            // expected in hdd_temp.tmp, not on the console.
            Assert.Equal("", Run(wmiData, folder));
            Assert.Contains("MSStorageDriver_ATAPISmartData", File.ReadAllText(Path.Combine(folder, "hdd_temp.tmp")));

            Assert.StartsWith("Error: ", Run(wmiData, Path.Combine(folder, "missing")));
        }
    }
}
