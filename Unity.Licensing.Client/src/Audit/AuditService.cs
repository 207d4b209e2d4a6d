/*
 * The audit of entitlement requests: one line per request through the log4net logger named
 * "Audit", with the entitlement, the outcome, the granting group and the client's session.
 */
using System.Linq;
using log4net;
using Unity.Licensing.Client.Communication;
using Unity.Licensing.EntitlementContext;

namespace Unity.Licensing.Client.Audit
{
    /// <summary>
    /// The fields of one audited request; the entitlement is fixed at construction and the rest can
    /// be set later.
    /// </summary>
    public class AuditItem
    {
        public AuditItem(string entitlementIdentifier)
        {
            EntitlementIdentifier = entitlementIdentifier;
        }

        public string EntitlementIdentifier { get; }

        public bool IsLicensedPackage { get; set; }

        public bool Result { get; set; }

        public string EntitlementGroupIdentifier { get; set; }
    }

    public interface IAuditService
    {
        void AuditEntitlementRequest(IContextProvider context, IPipeContext pipeContext, string entitlementIdentifier, bool isLicensedPackage, bool result, string entitlementGroupIdentifier);
    }

    public class AuditService : IAuditService
    {
        private readonly ILog m_Log;

        public AuditService(ILog log = null)
        {
            // Without a given log, the "Audit" logger of this assembly's log4net repository is
            // used.
            m_Log = log ?? LogManager.GetLogger(typeof(AuditService).Assembly, "Audit");
        }

        public void AuditEntitlementRequest(IContextProvider context, IPipeContext pipeContext, string entitlementIdentifier, bool isLicensedPackage, bool result, string entitlementGroupIdentifier)
        {
            // The user is empty when there is no context or it lacks the user key.
            var user = context != null && context.TryGetValue(MachineContextProvider.EnvironmentUser, out var value) ? value : string.Empty;
            // One line per request, for example entitlement="x" result=True licensedPackage=False
            // group="g" session=<32 hex digits> userAgent="..." user="...". A null pipe context
            // leaves session and userAgent empty.
            m_Log.Info(
                $"EntitlementRequest entitlement=\"{entitlementIdentifier}\" result={result} licensedPackage={isLicensedPackage} " +
                $"group=\"{entitlementGroupIdentifier}\" session={pipeContext?.SessionId:N} userAgent=\"{pipeContext?.UserAgent}\" user=\"{user}\"");
        }
    }

    public static class AuditServiceAccessor
    {
        /// <summary>
        /// Settable, so assigning another service changes what every later reader of Instance gets.
        /// </summary>
        public static IAuditService Instance { get; set; } = new AuditService();
    }
}
