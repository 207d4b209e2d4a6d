/*
 * The context values of this machine and its user: EnvironmentUser (the user running the process),
 * EnvironmentDomain, ComputerName and MachineId (from the machine's system info).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Licensing.EntitlementContext.SystemInfo;

namespace Unity.Licensing.EntitlementContext
{
    public class MachineContextProvider : IContextProvider
    {
        /// <summary>
        /// These names are the keys of m_Values, so a required context item's Key must match one of
        /// them exactly, letter case included, for this provider to supply its value.
        /// </summary>
        public const string EnvironmentUser = "EnvironmentUser";
        public const string EnvironmentDomain = "EnvironmentDomain";
        public const string ComputerName = "ComputerName";
        public const string MachineId = "MachineId";

        private readonly Dictionary<string, string> m_Values;

        public MachineContextProvider(ISystemInfo systemInfo)
        {
            // Every value is read once, here, so later changes to the user or machine are not
            // seen, and the hashing in MachineSystemInfo.MachineId runs only once per provider.
            m_Values = new Dictionary<string, string>
            {
                { EnvironmentUser, Environment.UserName },
                { EnvironmentDomain, Environment.UserDomainName },
                { ComputerName, systemInfo.ComputerName },
                { MachineId, systemInfo.MachineId }
            };
        }

        public IEnumerable<string> Keys => m_Values.Keys.ToList();

        /// <summary>
        /// Gives null both for a missing key and for a key whose value is null.
        /// </summary>
        public string GetValue(string key) => TryGetValue(key, out var value) ? value : null;

        public bool TryGetValue(string key, out string value) => m_Values.TryGetValue(key, out value);

        /// <summary>
        /// A new dictionary, so changes the caller makes to it never reach m_Values.
        /// </summary>
        public IDictionary<string, string> Dump() => new Dictionary<string, string>(m_Values);
    }
}
