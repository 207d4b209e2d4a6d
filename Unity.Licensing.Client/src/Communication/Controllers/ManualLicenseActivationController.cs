/*
 * Turns a manual license activation request into an activation file through the activation service
 * and reports the outcome. Success gives 201 with the file path; failure gives 400 with an empty
 * path and the service's error as the status.
 */
using log4net;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.LicenseActivation;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class ManualLicenseActivationController : Controller<ManualLicenseActivationRequest>
    {
        private readonly IManualLicenseActivationService m_ManualLicenseActivationService;
        private readonly string k_StrFileGeneratedSuccessfully = "License activation file is generated successfully.";

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(ManualLicenseActivationRequest));

        public ManualLicenseActivationController(IManualLicenseActivationService licenseActivationService)
        {
            m_ManualLicenseActivationService = licenseActivationService;
        }

        public override Response HandleRequest(ManualLicenseActivationRequest request)
        {
            // A missing service is reported as a 500 response instead of a null reference
            // exception.
            if (m_ManualLicenseActivationService == null)
            {
                throw new ApiException(500, $"{nameof(m_ManualLicenseActivationService)} cannot be null.");
            }

            var result = m_ManualLicenseActivationService.ProcessEntitlementActivationRequest(request);
            var response = new ManualLicenseActivationResponse
            {
                FilePath = result.Success ? result.Value : string.Empty,
                ResponseCode = result.Success ? 201 : 400,
                ResponseStatus = result.Success ? k_StrFileGeneratedSuccessfully : result.Error,
            };
            // Logs the final path, code and status for every request, whether it succeeded or
            // failed.
            k_Log.Info($"Finished handling manual license activation request: " +
                       $"filePath=\"{response.FilePath}\", responseCode:{response.ResponseCode}, responseStatus=\"{response.ResponseStatus}\"");
            return response;
        }
    }
}
