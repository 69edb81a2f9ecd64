/*
 * Writes a block of log lines describing the machine: processor name, total installed memory,
 * attached monitors and operating system caption. Processor, memory and operating system come from
 * WMI queries through System.Management. Monitors come from the user32 EnumDisplayDevices call,
 * which fills a marshalled DISPLAY_DEVICE structure. Each private helper returns a plain string,
 * and logSystemInformation calls all four in turn.
 */
using log4net;
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;

namespace LRDisplay
{

    class logSystemInfo
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// When lpDevice is null the call enumerates display adapters; when it is an adapter name
        /// it enumerates that adapter's monitors. It returns false once iDevNum passes the last
        /// device.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);
        /// <summary>
        /// The field order and the ByValTStr sizes must match the native structure. cb must hold
        /// the structure size before each call.
        /// </summary>
        public struct DISPLAY_DEVICE
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            public DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        /// <summary>
        /// Bit values as reported in StateFlags; several can be set at once.
        /// </summary>
        [Flags()]
        public enum DisplayDeviceStateFlags : int
        {
            /// <summary>The device is part of the desktop.</summary>
            AttachedToDesktop = 0x1,
            MultiDriver = 0x2,
            /// <summary>The device holds the primary desktop.</summary>
            PrimaryDevice = 0x4,
            /// <summary>Represents a pseudo device used to mirror application drawing for remoting or other purposes.</summary>
            MirroringDriver = 0x8,
            /// <summary>The device is VGA compatible.</summary>
            VGACompatible = 0x10,
            /// <summary>The device is removable; it cannot be the primary display.</summary>
            Removable = 0x20,
            /// <summary>The device has more display modes than its output devices support.</summary>
            ModesPruned = 0x8000000,
            Remote = 0x4000000,
            Disconnect = 0x2000000
        }

        /// <summary>
        /// Each helper runs its query synchronously before its line is logged.
        /// </summary>
        public static void logSystemInformation() {
            log.Info("Current system information:");
            log.Info("   CPU - " + getCPU());
            log.Info("   Memory - " + getMemory());
            log.Info("   Screens - " + getScreens());
            log.Info("   Operating system - " + getOperatingSystem());
        }
        private static string getCPU() {
            StringBuilder result = new StringBuilder();
            string cpuData = string.Empty;
            var mosProcessor = new ManagementObjectSearcher("select * from Win32_Processor");
            // With several processors each one overwrites cpuData, so only the last Name returned
            // is kept.
            foreach (ManagementObject moProcessor in mosProcessor.Get()) {
                foreach (PropertyData property in moProcessor.Properties) {
                    if (property.Name == "Name") {
                        cpuData = (string)property.Value;
                    }
                }
            }
            result.Append(cpuData);
            return result.ToString();
        }

        private static string getMemory() {
            long result = 0;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");
            // Capacity is summed over all memory modules. For example, two 8 GB modules give
            // 17179869184 bytes, which formatBytes turns into "16GB".
            foreach (ManagementObject queryObj in searcher.Get()) {
                foreach (PropertyData property in queryObj.Properties) {
                    if (property.Name == "Capacity") {
                        result = result + Convert.ToInt64(property.Value);
                    }
                }
            }
            return formatBytes(result);
        }

        private static string getOperatingSystem() {
            StringBuilder result = new StringBuilder();
            string osData = string.Empty;

            var mosOperatingSystem = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
            foreach (ManagementObject moOperatingSystem in mosOperatingSystem.Get()) {
                foreach (PropertyData property in moOperatingSystem.Properties) {
                    // As with the processor, the last Caption returned wins.
                    if (property.Name == "Caption") {
                        osData = (string)property.Value;
                    }
                }
            }
            result.Append(osData);
            return result.ToString();
        }

        private static string getScreens() {
            StringBuilder result = new StringBuilder();
            DISPLAY_DEVICE d;
            d = new DISPLAY_DEVICE();
            // cb must be set before the first call or the API rejects the structure.
            d.cb = Marshal.SizeOf(d);

            // The outer call lists adapters; the inner call with the adapter name fetches its
            // first monitor into the same structure, so DeviceString holds the monitor
            // description. An adapter without a monitor is left out.
            for (uint devId = 0; EnumDisplayDevices(null, devId, ref d, 0); devId++) {
                // The outer call has just rewritten the structure, so cb is reset before the inner
                // call reuses it.
                d.cb = Marshal.SizeOf(d);
                // The inner call overwrites d, including DeviceName, which the next outer call
                // does not need because it enumerates by index.
                if (EnumDisplayDevices(d.DeviceName, 0, ref d, 0))
                {
                    // Each monitor is written as #index-'description' followed by two spaces,
                    // indexed by adapter number.
                    result.AppendFormat("#{0}-'{1}'  ", devId, d.DeviceString);
                }
                // Reset again because the inner call may have rewritten cb.
                d.cb = Marshal.SizeOf(d);
            }

            return result.ToString();
        }

        /// <summary>
        /// Divides by 1024 while the integer quotient is still positive and keeps the last quotient
        /// as a double, with i counting the steps. For example, 1536 gives dblSByte 1.5 with i = 1,
        /// so the result is "1.5KB". Exactly 1024 fails the &gt; test and stays "1024B".
        /// </summary>
        private static string formatBytes(long bytes) {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            int i = 0;
            double dblSByte = bytes;

            if (bytes > 1024) {
                for (i = 0; (bytes / 1024) > 0; i++, bytes /= 1024)
                    dblSByte = bytes / 1024.0;
            }
            // The format "0.##" writes up to two decimal places and drops trailing zeros.
            return String.Format("{0:0.##}{1}", dblSByte, Suffix[i]);
        }
    }
}
