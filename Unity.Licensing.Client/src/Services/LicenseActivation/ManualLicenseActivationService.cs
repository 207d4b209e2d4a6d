/*
 * Manual activation: the licence request that the licensing service generates for this machine is
 * written to a file in the folder the request names, and the file's path is given back.
 */
using System;
using System.IO;
using log4net;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Services.LicenseActivation
{
    public interface IManualLicenseActivationService
    {
        Result<string> ProcessEntitlementActivationRequest(ManualLicenseActivationRequest request);
    }

    public class ManualLicenseActivationService : IManualLicenseActivationService
    {
        /// <summary>
        /// A fixed name, so a new request in the same folder replaces the earlier file, since
        /// File.Create truncates an existing one.
        /// </summary>
        internal const string LicenseRequestFileName = "license-request.alf";

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(ManualLicenseActivationService));

        private readonly IGenesisLicensingService m_LicensingService;

        public ManualLicenseActivationService(IGenesisLicensingService licensingService)
        {
            m_LicensingService = licensingService;
        }

        public Result<string> ProcessEntitlementActivationRequest(ManualLicenseActivationRequest request)
        {
            // A null request or a blank folder is refused before the licensing service is asked
            // for anything.
            if (string.IsNullOrWhiteSpace(request?.FolderPath))
            {
                return Result.Fail<string>("No folder given for the license activation file", null);
            }

            // A failure to generate the request is passed back with the service's own error.
            var alf = m_LicensingService.GenerateAlf(request.UnityVersion);
            if (!alf.Success)
            {
                return Result.Fail<string>(alf.Error, null);
            }

            try
            {
                // GetFullPath resolves a relative folder against the process's current directory,
                // so the path given back is always absolute; File.Create does not create the
                // folder, so a folder that does not exist ends in the catch block.
                var filePath = Path.Combine(Path.GetFullPath(request.FolderPath), LicenseRequestFileName);
                // The generated stream is disposed along with the file, including when the copy
                // throws.
                using (alf.Value)
                using (var file = File.Create(filePath))
                {
                    alf.Value.CopyTo(file);
                }

                return Result.Ok(filePath);
            }
            catch (Exception e)
            {
                // The message names the folder as given, not the resolved absolute path.
                var message = $"Unable to write the license activation file in {request.FolderPath}: {e.Message}";
                k_Log.Error(message, e);
                return Result.Fail<string>(message, null);
            }
        }
    }
}
