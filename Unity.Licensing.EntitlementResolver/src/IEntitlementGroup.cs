/*
 * Extends the context-bound contract with a group's path, its entitlements, its licence type and
 * its product name.
 */
using System.Collections.Generic;
using Unity.Licensing.EntitlementResolver.License;

namespace Unity.Licensing.EntitlementResolver
{
    public interface IEntitlementGroup : IContextBoundData
    {
        string Path { get; }

        IEnumerable<Entitlement> Entitlements { get; }

        string LicenseType { get; }

        string ProductName { get; }
    }
}
