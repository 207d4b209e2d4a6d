/*
 * Activates a ULF license for the requested serial through the licensing service, blocking on the
 * async call, and refreshes the resolver only when activation succeeds.
 */
using log4net;
using Unity.Licensing.Client;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class ULFActivationController : Controller<ULFActivationRequest>
    {
        private readonly IGenesisLicensingService m_GenesisLicensingService;
        private readonly ILicensingOrchestrator m_Orchestrator;

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(ULFActivationController));

        public ULFActivationController(IGenesisLicensingService genesisLicensingService, ILicensingOrchestrator orchestrator)
        {
            m_GenesisLicensingService = genesisLicensingService;
            m_Orchestrator = orchestrator;
        }

        public override Response HandleRequest(ULFActivationRequest request)
        {
            // The serial is sent with a fixed string literal as the second argument.
            var result = m_GenesisLicensingService
                .ActivateUlfLicense(request.Serial, "2017.2.0")
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();

            // Because of short-circuiting, the resolver is refreshed only after a successful
            // activation. A refresh failure then gives 500 even though activation worked.
            if (result.Success && !m_Orchestrator.TryUpdateResolver(out var updateErrors))
            {
                var errors = $"Activation was successful, but could not update licensing resolver. Details: {updateErrors}";
                k_Log.Error(errors);
                return new ULFActivationResponse
                {
                    ResponseCode = 500,
                    ResponseStatus = errors,
                };
            }
            else
            {
                // Otherwise the service's own code and error pass straight through, which covers
                // both a failed activation and a success followed by a good refresh.
                return new ULFActivationResponse
                {
                    ResponseCode = result.Code,
                    ResponseStatus = result.Error
                };
            }
        }
    }
}
