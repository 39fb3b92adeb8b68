/*
 * Appends one line of drive temperatures, read from WMI SMART data, and one line of total
 * processor usage to two files. The files sit in the folder given as the first argument, or in a
 * default folder. Main calls GetDisksTemperatures and then GetProcessorUsage, which picks its
 * counter by OS version. A failed temperature read becomes that line's text; any other exception
 * is printed to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace TermHdd
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Both appends share one try, so if the first one throws, the usage file is not
                // written.
                string outputFileName = Path.Combine(args.Length == 0 ? @"C:\Backup\" : args[0], "hdd_temp.tmp");
                File.AppendAllText(outputFileName, GetDisksTemperatures() + Environment.NewLine, Encoding.Default);
                outputFileName = Path.Combine(args.Length == 0 ? @"C:\Backup\" : args[0], "proc_usage.tmp");
                File.AppendAllText(outputFileName, GetProcessorUsage() + Environment.NewLine, Encoding.Default);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex.Message));
            }
            return;
        }

        public static string GetDisksTemperatures()
        {
            string sTemp = "";
            try
            {
                List<string> sTemperatures = new List<string>();

                var query = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM MSStorageDriver_ATAPISmartData");
                ManagementObjectCollection queryCollection = query.Get();

                foreach (ManagementObject mo in queryCollection)
                {
                    byte[] smartData = (byte[])mo.GetPropertyValue("VendorSpecific");

                    // Attribute IDs stand at 2, 14, 26, ...; a disk with no 0xC2 ID is skipped.
                    int index = Array.IndexOf(smartData, (byte)0xC2);
                    // A 0xC2 match at 9 is a value byte (9 % 12 = 9), so the search resumes at 10.
                    while (index >= 0 && index % 12 != 2)
                    {
                        index = Array.IndexOf(smartData, (byte)0xC2, index + 1);
                    }
                    if (index < 0) continue;

                    // The temperature byte is five past its ID, so an ID at 14 reads byte 19.
                    sTemperatures.Add(smartData[index + 5].ToString());
                    sTemp = sTemp + smartData[index + 5].ToString() + " *C, ";
                }

                // "35 *C, 40 *C, " becomes "35 *C, 40 *C", and no matching disk gives an empty
                // string.
                sTemp = sTemp.Trim().Trim(',');
            }
            catch (Exception ex)
            {
                sTemp = ex.Message;
            }

            return sTemp;
        }

        public static bool IsWin8_OrGreater()
        {
            var os = Environment.OSVersion;
            var ver = os.Version;
            // Version 6.2 is Windows 8, so 6.1 returns false.
            return (ver.Major > 6) || ((ver.Major == 6) && (ver.Minor >= 2));
        }

        public static string GetProcessorUsage()
        {
            PerformanceCounter pcpu = new PerformanceCounter();
            pcpu.CategoryName = "Processor Information";
            pcpu.CounterName = IsWin8_OrGreater() ? "% Processor Utility" : "% Processor Time";
            pcpu.InstanceName = "_Total";

            // will always start at 0
            float firstValue = pcpu.NextValue();
            // NextValue computes a rate between two samples, so the one-second sleep sets the
            // sampling interval.
            System.Threading.Thread.Sleep(1000);
            // now matches task manager reading
            float secondValue = pcpu.NextValue();

            // The cast truncates, so 37.9 becomes "37".
            return string.Format("{0}",(int)secondValue);
        }
    }
}
