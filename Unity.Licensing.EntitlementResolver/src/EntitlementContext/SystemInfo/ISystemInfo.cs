/*
 * What a licence request says about the machine it was made on.
 */
namespace Unity.Licensing.EntitlementContext.SystemInfo
{
    public interface ISystemInfo
    {
        string ComputerName { get; }

        string OperatingSystem { get; }

        string ProcessorType { get; }

        int ProcessorCount { get; }

        long PhysicalMemoryMB { get; }

        /// <summary>
        /// A stable hash that tells this machine apart from others.
        /// </summary>
        string MachineId { get; }
    }
}
