// Stand-in for System.Management (WMI), whose queries throw NotImplementedException under Mono.
// It answers the three queries logSystemInfo runs from this machine's /proc and /etc files:
// Win32_Processor Name, Win32_PhysicalMemory Capacity and Win32_OperatingSystem Caption.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// Only the last word is read; WMI parses the whole query.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public IEnumerable<ManagementObject> Get()
        {
            string wmiClass = query.Split(' ').Last();
            switch (wmiClass)
            {
                case "Win32_Processor":
                    return new[] { new ManagementObject("Name", fileValue("/proc/cpuinfo", "model name", ':') ?? "") };
                case "Win32_PhysicalMemory":
                    // /proc/meminfo gives kB
                    string kiloBytes = fileValue("/proc/meminfo", "MemTotal", ':').Split(' ')[0];
                    // Gives one object whose Capacity is a string, unlike WMI, which gives one per
                    // memory module with Capacity as a UInt64.
                    return new[] { new ManagementObject("Capacity", (ulong.Parse(kiloBytes) * 1024).ToString()) };
                case "Win32_OperatingSystem":
                    return new[] { new ManagementObject("Caption", fileValue("/etc/os-release", "PRETTY_NAME", '=').Trim('"')) };
                default:
                    throw new NotSupportedException("No stand-in answer for " + wmiClass);
            }
        }

        private static string fileValue(string fileName, string key, char separator)
        {
            return File.ReadAllLines(fileName)
                .Where(line => line.StartsWith(key) && line.Contains(separator))
                .Select(line => line.Substring(line.IndexOf(separator) + 1).Trim())
                .FirstOrDefault();
        }
    }

    public class ManagementObject
    {
        public ManagementObject(string name, object value)
        {
            Properties = new[] { new PropertyData { Name = name, Value = value } };
        }

        public IEnumerable<PropertyData> Properties { get; private set; }
    }

    public class PropertyData
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
