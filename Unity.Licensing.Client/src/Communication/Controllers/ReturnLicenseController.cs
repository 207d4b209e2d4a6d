/*
 * Asks the orchestrator to return the license held for this pipe's session, then refreshes the
 * resolver before answering, on every path. A returned license gives 200, while a refusal or an
 * exception gives 502 with a message. A failed refresh turns any outcome into 500 and appends its
 * errors to the status.
 */
using log4net;
using System;
using System.Net;
using Unity.Licensing.Client.Configuration;
using Unity.Licensing.Client.Services;
using Unity.Licensing.EntitlementResolver.License;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class ReturnLicenseController : Controller<ReturnLicenseRequest>
    {
        private readonly ILicensingOrchestrator m_Orchestrator;
        private readonly IPipeContext m_PipeContext;
        private readonly IServicesConfiguration m_ServicesConfiguration;

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(ReturnLicenseController));

        public ReturnLicenseController(IPipeContext pipeContext, ILicensingOrchestrator orchestrator, IServicesConfiguration servicesConfiguration)
        {
            m_Orchestrator = orchestrator;
            m_PipeContext = pipeContext;
            m_ServicesConfiguration = servicesConfiguration;
        }

        public override Response HandleRequest(ReturnLicenseRequest request)
        {
            try
            {
                // False means the orchestrator kept the license, for example while other editors
                // still use it; this is logged at info level, not as an error.
                var destroyed = m_Orchestrator.TryReturnLicense(m_PipeContext.SessionId);
                if (!destroyed)
                {
                    var errorMessage = $"Did not return license for sessionId: {m_PipeContext.SessionId}. Other Editor(s) may be using the current license.";
                    k_Log.Info(errorMessage);
                    return UpdateLicensesAndCreateResponse(false, errorMessage);
                }

                return UpdateLicensesAndCreateResponse(true);
            }
            catch (Exception ex)
            {
                // This message names LicenseSessionId, while the refusal message above names
                // SessionId.
                var errorMessage = $"Exception caught while trying to destroy license session: {m_PipeContext.LicenseSessionId}. Details: {ex.Message}";
                k_Log.Error(errorMessage, ex);
                return UpdateLicensesAndCreateResponse(false, errorMessage);
            }
        }

        /// <summary>
        /// Worked case: a refusal followed by a failed refresh gives 500, with " Unable to update
        /// license. Error: ..." appended to the refusal message. A returned license with a good
        /// refresh gives 200 and "License session destroyed.".
        /// </summary>
        private ReturnLicenseResponse UpdateLicensesAndCreateResponse(bool sessionDestroyed = false, string errorMessage = null)
        {
            var responseCode = sessionDestroyed ? HttpStatusCode.OK : HttpStatusCode.BadGateway;
            var responseStatus = sessionDestroyed ? "License session destroyed." : errorMessage;
            // Runs on every path, including after an exception, so local license state is reloaded
            // whatever the return outcome.
            if (!m_Orchestrator.TryUpdateResolver(out var updateErrors))
            {
                k_Log.Error($"Could not update licensing resolver. Details: {updateErrors}");
                responseCode = HttpStatusCode.InternalServerError;
                responseStatus += $" Unable to update license. Error: {updateErrors}";
            }

            return new ReturnLicenseResponse
            {
                ResponseCode = (int)responseCode,
                ResponseStatus = responseStatus,
            };
        }
    }
}
