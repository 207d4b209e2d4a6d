/*
 * Reloads the license for the calling client by running the same orchestrator step that a "1.0"
 * handshake triggers, passing this pipe's context. Unlike the handshake, it checks the result: a
 * failure is logged and answered with 500 and the error, and a success with 200.
 */
using log4net;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class UpdateLicenseController : Controller<UpdateLicenseRequest>
    {
        private readonly ILicensingOrchestrator m_Orchestrator;
        private readonly IPipeContext m_PipeContext;

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(UpdateLicenseController));

        public UpdateLicenseController(IPipeContext pipeContext, ILicensingOrchestrator orchestrator)
        {
            m_Orchestrator = orchestrator;
            m_PipeContext = pipeContext;
        }

        public override Response HandleRequest(UpdateLicenseRequest request)
        {
            var result = m_Orchestrator.OnClientHandshakeSuccess(m_PipeContext);
            // On failure the orchestrator's error goes both to the log and into the status text,
            // so the client sees the same details.
            if (!result.Success)
            {
                k_Log.Error($"{nameof(m_Orchestrator.OnClientHandshakeSuccess)} failed. Details: {result.Error}");
                return new UpdateLicenseResponse
                {
                    ResponseCode = 500,
                    ResponseStatus = $"Unable to update license. Error: {result.Error}"
                };
            }
            return new UpdateLicenseResponse
            {
                ResponseCode = 200,
                ResponseStatus = "License Updated."
            };
        }
    }
}
