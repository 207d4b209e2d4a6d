/*
 * Lists the seats an organization holds by calling the licensing service for the requested
 * organization id, tagging the call with the client's user agent from the pipe context. Each
 * returned seat is copied into the IPC seat shape. A seat is flagged as activated when its seat id
 * matches an entitlement group id that the local resolver already holds.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementResolver.License;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class GetSeatsController : Controller<GetSeatsRequest>
    {
        private readonly IGenesisLicensingService m_GenesisLicensingService;
        private readonly IPipeContext m_PipeContext;
        private readonly IEntitlementResolverProvider m_EntitlementResolverProvider;
        private readonly IContextProvider m_ContextProvider;


        public GetSeatsController(
            IGenesisLicensingService genesisLicensingService,
            IPipeContext pipeContext,
            IEntitlementResolverProvider entitlementResolverProvider,
            IContextProvider contextProvider)
        {
            m_GenesisLicensingService = genesisLicensingService;
            m_PipeContext = pipeContext;
            m_EntitlementResolverProvider = entitlementResolverProvider;
            m_ContextProvider = contextProvider;
        }

        public override Response HandleRequest(GetSeatsRequest request)
        {
            var seatsRequest = new Genesis.Models.GetSeatsRequest
            {
                orgId = request.orgId,
                ProductAgent = m_PipeContext.UserAgent
            };
            // Blocks the request thread on the async call; ConfigureAwait(false) keeps the
            // continuation off any captured context.
            var result = m_GenesisLicensingService
                .GetSeats(seatsRequest)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();

            var seats = new List<Seat>();
            // On failure the seat list stays empty, and the service's code and error are passed
            // through as the response code and status.
            if (result.Success)
            {
                // Materialized once, so the per-seat lookup below does not re-run the resolver for
                // every seat.
                var seatIdsOnCurrentMachine = m_EntitlementResolverProvider.Resolver.GetAllEntitlementGroupIds(m_ContextProvider).ToList();
                seats.AddRange(result.Value.Seats.Select(seat => FromGenesisSeat(seat, seatIdsOnCurrentMachine)));
            }

            return new GetSeatsResponse
            {
                Seats = seats,
                ResponseCode = result.Code,
                ResponseStatus = result.Success ? "Successfully processed get seats call" : result.Error
            };
        }

        /// <summary>
        /// A seat counts as activated on this machine only when its SeatId equals one of the
        /// resolver's group ids, as tested by the collection's Contains.
        /// </summary>
        private static Seat FromGenesisSeat(Genesis.Models.Seat seat, ICollection<string> seatIdsOnCurrentMachine)
        {
            return new Seat()
            {
                OrganizationId = seat.OrganizationId,
                OrganizationName = seat.OrganizationName,
                SubscriptionName = seat.SubscriptionName,
                SeatId = seat.SeatId,
                StartDate = seat.StartDate,
                EndDate = seat.EndDate,
                ActivationsLeft = seat.ActivationsLeft,
                IsActivatedOnThisMachine = seatIdsOnCurrentMachine.Contains(seat.SeatId)
            };
        }
    }
}
