/*
 * Joins client sessions to the machine's licence: a client's successful handshake records its
 * session, updates the entitlement licence file through the licensing service and refreshes the
 * resolver; returning the licence forgets the session and ends the licence session only when no
 * other session holds it.
 */
using System;
using System.Collections.Generic;
using log4net;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.Client.Services.Licensing;
using Unity.Licensing.Infrastructure;

namespace Unity.Licensing.Client.Services
{
    public interface ILicensingOrchestrator
    {
        ResultWithCode OnClientHandshakeSuccess(IPipeContext context);

        bool TryUpdateResolver(out string errors);

        bool TryReturnLicense(Guid sessionId);
    }

    public class LicensingOrchestrator : ILicensingOrchestrator
    {
        private static readonly ILog k_Log = LogManager.GetLogger(typeof(LicensingOrchestrator));

        private readonly IGenesisLicensingService m_LicensingService;
        private readonly IEntitlementResolverProvider m_ResolverProvider;
        /// <summary>
        /// A HashSet, so a repeated handshake from the same session counts only once; read and
        /// changed only under m_Lock.
        /// </summary>
        private readonly HashSet<Guid> m_Sessions = new HashSet<Guid>();
        /// <summary>
        /// The lock guards only the session set; the service call and the resolver update run
        /// outside it.
        /// </summary>
        private readonly object m_Lock = new object();

        public LicensingOrchestrator(IGenesisLicensingService licensingService, IEntitlementResolverProvider resolverProvider)
        {
            m_LicensingService = licensingService;
            m_ResolverProvider = resolverProvider;
        }

        /// <summary>
        /// The number of client sessions that hold the licence.
        /// </summary>
        public int SessionCount
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Sessions.Count;
                }
            }
        }

        public ResultWithCode OnClientHandshakeSuccess(IPipeContext context)
        {
            lock (m_Lock)
            {
                // The session is recorded before the update and stays recorded even if the update
                // fails, so it counts towards SessionCount until TryReturnLicense is called for
                // it.
                m_Sessions.Add(context.SessionId);
            }

            // Blocks until the async update finishes; ConfigureAwait(false) lets the continuation
            // run without the caller's synchronization context.
            var updateResult = m_LicensingService.UpdateEntitlementLicenseFile().ConfigureAwait(false).GetAwaiter().GetResult();
            if (!updateResult.Success)
            {
                k_Log.Warn($"Could not update the entitlement license for session {context.SessionId:N}: {updateResult.Error}");
                // Keeps the service's status code together with its error.
                return ResultWithCode.Fail(updateResult.Code, updateResult.Error);
            }

            if (!TryUpdateResolver(out var errors))
            {
                // A licence file that fails its checks after the update is reported as 500, with
                // the provider's joined messages.
                return ResultWithCode.Fail(500, errors);
            }

            // On success the service's own result is returned, status code included.
            return updateResult;
        }

        public bool TryUpdateResolver(out string errors)
        {
            return m_ResolverProvider.TryUpdateResolver(out errors);
        }

        public bool TryReturnLicense(Guid sessionId)
        {
            lock (m_Lock)
            {
                // Removing an id that is not in the set changes nothing, so the remaining count
                // alone decides: with sessions A and B, returning A leaves one and gives false,
                // and then returning B gives true.
                m_Sessions.Remove(sessionId);
                if (m_Sessions.Count > 0)
                {
                    return false;
                }
            }

            // True tells the caller that no recorded session holds the licence any more.
            k_Log.Info($"License session ended with session {sessionId:N}");
            return true;
        }
    }
}
