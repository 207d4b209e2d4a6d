/*
 * Declares how entitlement groups are queried: whether any exist, all of them, or only those valid
 * in a given IContextProvider.
 */
using System.Collections.Generic;
using Unity.Licensing.EntitlementContext;

namespace Unity.Licensing.EntitlementResolver
{
    public interface IResolver
    {
        bool HasEntitlementGroups();

        // ReSharper disable once UnusedMemberInSuper.Global
        IEnumerable<IEntitlementGroup> GetAllEntitlementGroups();

        IEnumerable<IEntitlementGroup> GetAllEntitlementGroupsValidInContext(IContextProvider context);
    }
}
