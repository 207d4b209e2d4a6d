/*
 * The system info of the machine this process runs on. The machine id is the SHA-256 of the
 * operating system's machine id file (/etc/machine-id) where there is one, else of the machine
 * name.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Unity.Licensing.EntitlementContext.SystemInfo
{
    public class MachineSystemInfo : ISystemInfo
    {
        private const string k_MachineIdFile = "/etc/machine-id";

        public string ComputerName => Environment.MachineName;

        public string OperatingSystem => RuntimeInformation.OSDescription;

        public string ProcessorType => RuntimeInformation.ProcessArchitecture.ToString();

        public int ProcessorCount => Environment.ProcessorCount;

        public long PhysicalMemoryMB => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024);

        public string MachineId
        {
            get
            {
                var source = File.Exists(k_MachineIdFile) ? File.ReadAllText(k_MachineIdFile).Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source)));
            }
        }
    }
}
