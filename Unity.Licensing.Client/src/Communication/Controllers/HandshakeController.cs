/*
 * Validates a client's handshake and stores its protocol version and user agent in the shared pipe
 * context. It replies with the session id, the context key/value pairs and the service's assembly
 * product version. For protocol "1.0" it also asks the orchestrator to load a license for the new
 * client.
 */
using log4net;
using System.Linq;
using Unity.Licensing.Client.Services;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;
using Unity.Licensing.Platform;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class HandshakeController : Controller<HandshakeRequest>
    {
        private readonly IMutablePipeContext m_PipeContext;
        private readonly ILicensingOrchestrator m_Orchestrator;
        private readonly IContextProvider m_ContextProvider;

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(HandshakeController));

        public HandshakeController(IMutablePipeContext pipeContext, ILicensingOrchestrator orchestrator, IContextProvider contextProvider)
        {
            m_PipeContext = pipeContext;
            m_Orchestrator = orchestrator;
            m_ContextProvider = contextProvider;
        }

        public override Response HandleRequest(HandshakeRequest request)
        {
            // An unsupported version fails with 505 before the pipe context is touched.
            if (!IpcConst.IsProtocolVersionSupported(request.ProtocolVersion))
            {
                throw new ApiException(505, $"Unsupported protocol version. Current supported versions are: {string.Join(',', IpcConst.SupportedVersions)}");
            }

            k_Log.Info($"Received handshake from: {request.UserAgent} (LocalIPC/{request.ProtocolVersion})");

            // Must run before the response is built, because the response reads the protocol
            // version and session id back from the pipe context.
            m_PipeContext.Update(request.ProtocolVersion, request.UserAgent);

            // Load license in a different session when a new client handshakes in
            if (request.ProtocolVersion == "1.0")
            {
                // The orchestrator's result is not checked here, so a load failure does not fail
                // the handshake.
                m_Orchestrator.OnClientHandshakeSuccess(m_PipeContext);
            }

            return new HandshakeResponse
            {
                ResponseCode = 200,
                ResponseStatus = "Handshake successful",
                ProtocolVersion = m_PipeContext.ProtocolVersion,
                SessionId = m_PipeContext.SessionId.ToString("N"),
                Context = m_ContextProvider?.Keys.ToDictionary(key => key, key => m_ContextProvider.GetValue(key)),
                AssemblyProductVersion = CommonUtils.GetCurrentAssemblyProductVersion()
            };
        }
    }
}
