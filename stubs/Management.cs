// Stand-in for System.Management (WMI), which does not exist off Windows. It reads instances from
// files: $WMI_DATA/<class>/<instance>/<property>, where <class> is the query's last word, the
// instance folders are taken in name order and a property file's bytes are its value.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private string folder;

        public ManagementObjectSearcher(string scope, string query)
        {
            string[] words = query.Split(' ');
            folder = Path.Combine(Environment.GetEnvironmentVariable("WMI_DATA"), words[words.Length - 1]);
        }

        public ManagementObjectCollection Get()
        {
            string[] instances = Directory.GetDirectories(folder);
            Array.Sort(instances, StringComparer.Ordinal);
            ManagementObjectCollection collection = new ManagementObjectCollection();
            foreach (string instance in instances)
            {
                collection.Add(new ManagementObject(instance));
            }
            return collection;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        private string folder;

        public ManagementObject(string folder)
        {
            this.folder = folder;
        }

        public object GetPropertyValue(string propertyName)
        {
            return File.ReadAllBytes(Path.Combine(folder, propertyName));
        }
    }
}
