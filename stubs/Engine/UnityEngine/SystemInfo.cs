// Stand-in for Unity's UnityEngine.SystemInfo (+ DeviceType, OperatingSystemFamily): device facts from the host.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3,
    }

    public enum OperatingSystemFamily
    {
        Other = 0,
        MacOSX = 1,
        Windows = 2,
        Linux = 3,
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Starts with "Linux" on any host, and operatingSystemFamily and deviceType below are
        /// fixed, unlike Unity, which reports the real device.
        /// </summary>
        public static string deviceModel => "Linux " + RuntimeInformation.OSArchitecture;

        /// <summary>A stable id of this machine and user (hex SHA-1 of both names).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string operatingSystem => RuntimeInformation.OSDescription;

        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Other;

        public static DeviceType deviceType => DeviceType.Handheld;

        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();

        public static int processorCount => Environment.ProcessorCount;

        /// <summary>MHz, from /proc/cpuinfo when readable, else 0.</summary>
        public static int processorFrequency
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadLines("/proc/cpuinfo"))
                        if (line.StartsWith("cpu MHz"))
                            return (int)double.Parse(line.Substring(line.IndexOf(':') + 1).Trim(),
                                System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        /// <summary>MB of memory available to the process.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        /// <summary>
        /// Always 0, unlike Unity, which reports the graphics memory in MB.
        /// </summary>
        public static int graphicsMemorySize => 0;
    }
}
