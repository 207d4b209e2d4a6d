/*
 * Returns the entitlement groups a client names. Every requested id is looked up among the groups
 * the resolver holds, and all ids are processed together. Only groups of license type ULF are
 * actually returned through the licensing service; other groups get a failure result. The per-id
 * results are combined into one aggregate and copied into the IPC response, and on overall success
 * the resolver is refreshed so that local state reflects the return.
 */
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class ReturnEntitlementGroupController : Controller<ReturnEntitlementGroupRequest>
    {
        private readonly ILicensingOrchestrator m_Orchestrator;
        private readonly IGenesisLicensingService m_GenesisLicensingService;
        private readonly IEntitlementResolverProvider m_EntitlementResolverProvider;

        private static readonly ILog k_Log = LogManager.GetLogger(typeof(ReturnEntitlementGroupController));


        public ReturnEntitlementGroupController(
            ILicensingOrchestrator orchestrator,
            IGenesisLicensingService genesisLicensingService,
            IEntitlementResolverProvider entitlementResolverProvider)
        {
            m_Orchestrator = orchestrator;
            m_GenesisLicensingService = genesisLicensingService;
            m_EntitlementResolverProvider = entitlementResolverProvider;
        }

        public override Response HandleRequest(ReturnEntitlementGroupRequest request)
        {
            // Blocks on the async aggregate. The response code is always 207, so callers must read
            // each group's own status code in the results list.
            var result = ReturnEntitlementGroups(request.EntitlementGroupIds.ToList()).ConfigureAwait(false).GetAwaiter().GetResult();
            var returnEntitlementGroupResponse = new ReturnEntitlementGroupResponse
            {
                ResponseCode = (int)HttpStatusCode.MultiStatus,
                ResponseStatus = "Success",
                ReturnEntitlementGroupResults = ToIpcResult(result.ResultsWithCode)
            };

            // An aggregate failure replaces the "Success" status with its error, but the per-group
            // results are still sent.
            if (!result.Success)
            {
                k_Log.Error(result.Error);
                returnEntitlementGroupResponse.ResponseStatus = result.Error;
            }
            else
            {
                // The resolver is refreshed only after a successful return; a refresh failure
                // overwrites the status but keeps code 207.
                if (!m_Orchestrator.TryUpdateResolver(out var updateErrors))
                {
                    var updateError = $"Return was successful but could not update licensing resolver. Details: {updateErrors}";
                    k_Log.Error(updateError);
                    returnEntitlementGroupResponse.ResponseStatus = updateError;
                }
            }

            return returnEntitlementGroupResponse;
        }

        private async Task<AggregatedResultsWithCode<string>> ReturnEntitlementGroups(IList<string> entitlementGroupIds)
        {
            // A snapshot of the resolved groups, taken once and shared by every per-id lookup.
            var allResolvedEntitlementGroups = m_EntitlementResolverProvider.Resolver.GetAllEntitlementGroups().ToList();
            // Each id gets its own task, and all are started together; Task.WhenAll keeps the
            // results in the same order as the requested ids.
            var returns = await Task.WhenAll(entitlementGroupIds.Select(x => ReturnEntitlementGroup(x, allResolvedEntitlementGroups)));

            // AnySuccessWithCode combines the results and is given a message that lists every
            // requested id, for example "[a,b]".
            return returns.AnySuccessWithCode($"Couldn't return any entitlementGroup [{string.Join(',', entitlementGroupIds)}]");
        }

        /// <summary>
        /// The id is passed as the value of each failure, so every result, ok or not, names its
        /// group in the IPC response.
        /// </summary>
        private async Task<ResultWithCode<string>> ReturnEntitlementGroup(string entitlementGroupId, IList<EntitlementResolver.IEntitlementGroup> allResolvedEntitlementGroups)
        {
            // An id that no resolved group carries fails with the none-matching code, so First
            // below always finds a group.
            if (allResolvedEntitlementGroups.All(x => x.Identifier != entitlementGroupId))
            {
                return Result.Fail<string>((int)StatusCode.EntitlementResolverEntitlementGroupNoneMatching, "Entitlement group unknown", entitlementGroupId);
            }

            // for 1.0 using the current adapter-genesis-client we only support ULF returns
            return allResolvedEntitlementGroups.First(x => x.Identifier == entitlementGroupId).LicenseType switch
            {
                LicenseType.ULF => await ReturnUlfLicense(entitlementGroupId),
                LicenseType.Floating => Result.Fail<string>((int)StatusCode.NotImplemented, "Floating return is not supported", entitlementGroupId),
                LicenseType.Assigned => Result.Fail<string>((int)StatusCode.NotImplemented, "Assigned return is not supported", entitlementGroupId),
                LicenseType.Borrow => Result.Fail<string>((int)StatusCode.NotImplemented, "Borrow return is not supported", entitlementGroupId),
                _ => Result.Fail<string>((int)StatusCode.BadRequest, "Unknown license type", entitlementGroupId)
            };
        }

        /// <summary>
        /// The service call takes no id, so the serial only labels the result that carries the
        /// service's code.
        /// </summary>
        private async Task<ResultWithCode<string>> ReturnUlfLicense(string serial)
        {
            var returnResult = await m_GenesisLicensingService.ReturnUlfLicense();
            return returnResult.Success
                ? Result.Ok(serial, returnResult.Code)
                : Result.Fail<string>(returnResult.Code, returnResult.Error, serial);
        }

        /// <summary>
        /// Maps Error to Message, Code to StatusCode and Value to EntitlementGroupId, giving one
        /// entry per requested id.
        /// </summary>
        private static List<ReturnEntitlementGroupResult> ToIpcResult(IEnumerable<ResultWithCode<string>> returns)
        {
            return returns.Select(x => new ReturnEntitlementGroupResult()
            {
                Message = x.Error,
                StatusCode = x.Code,
                EntitlementGroupId = x.Value
            }).ToList();
        }
    }
}
