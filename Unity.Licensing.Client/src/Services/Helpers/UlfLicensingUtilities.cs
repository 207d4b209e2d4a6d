/*
 * ULF helpers: building a licence request document for this machine, checking that a licence is
 * bound to this machine and is inside its dates, and stamping a licence with the time it was saved.
 * The machine is known through the context provider's MachineId and EnvironmentUser values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementContext.SystemInfo;
using Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Platform;

namespace Unity.Licensing.Client.Services.Helpers
{
    public static class UlfLicensingUtilities
    {
        public static LegacyLicenseXml GenerateUlfLicenseRequest(ISystemInfo systemInfo, IContextProvider contextProvider, string unityVersion, IRuntimeInfo runtimeInfo)
        {
            var request = new LegacyLicenseXml();
            request.SetSystemInfo(systemInfo, GetContextValue(contextProvider, MachineContextProvider.EnvironmentUser), unityVersion);
            request.License = new License
            {
                MachineID = new StringValue { Value = systemInfo.MachineId },
                ClientProvidedVersion = new StringValue { Value = unityVersion }
            };
            InsertTimestamps(request, contextProvider, runtimeInfo);
            return request;
        }

        /// <summary>
        /// Fails when the licence has no License element, is bound to other machines (its MachineID
        /// and binding values, when it has any, must include this machine's id unless
        /// NoHardwareCheck is set), has not started yet or has stopped.
        /// </summary>
        public static Result<LegacyLicenseXml> ValidateLicenseData(LegacyLicenseXml license, IContextProvider contextProvider, IRuntimeInfo runtimeInfo)
        {
            var data = license?.License;
            if (data == null)
            {
                return Result.Fail("License element not found", license);
            }

            if (data.NoHardwareCheck == null || !data.NoHardwareCheck.Value)
            {
                var boundIds = new List<string>();
                if (!string.IsNullOrEmpty(data.MachineID?.Value))
                {
                    boundIds.Add(data.MachineID.Value);
                }

                boundIds.AddRange(data.MachineBindings.Select(x => x.Value).Where(x => !string.IsNullOrEmpty(x)));
                var machineId = GetContextValue(contextProvider, MachineContextProvider.MachineId);
                if (boundIds.Count > 0 && !boundIds.Any(x => string.Equals(x, machineId, StringComparison.OrdinalIgnoreCase)))
                {
                    return Result.Fail("License is not bound to this machine", license);
                }
            }

            var now = DateTime.UtcNow;
            if (data.StartDate != null && data.StartDate.ValueSpecified && now < data.StartDate.Value.ToUniversalTime())
            {
                return Result.Fail($"License is not valid before {data.StartDate.Value:o}", license);
            }

            if (data.StopDate != null && data.StopDate.ValueSpecified && data.StopDate.Value != default && now > data.StopDate.Value.ToUniversalTime())
            {
                return Result.Fail($"License expired on {data.StopDate.Value:o}", license);
            }

            return Result.Ok(license);
        }

        /// <summary>
        /// TimeStamp is the current UTC time; TimeStamp2 ties it to this machine (SHA-256 of the
        /// time and the machine id).
        /// </summary>
        public static void InsertTimestamps(LegacyLicenseXml license, IContextProvider contextProvider, IRuntimeInfo runtimeInfo)
        {
            var timeStamp = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            var machineId = GetContextValue(contextProvider, MachineContextProvider.MachineId);
            license.TimeStamp = new StringValue { Value = timeStamp };
            license.TimeStamp2 = new StringValue { Value = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(timeStamp + machineId))) };
        }

        private static string GetContextValue(IContextProvider contextProvider, string key)
        {
            return contextProvider != null && contextProvider.TryGetValue(key, out var value) ? value : string.Empty;
        }
    }
}
