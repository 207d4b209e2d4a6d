/*
 * The entitlement groups this machine holds, and the rules on them: which are valid in a context,
 * and which identifiers are product entitlements (one of the legacy or art engine identifiers, or a
 * dotted prefix of one) rather than package entitlements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementResolver;
using Unity.Licensing.EntitlementResolver.LegacyLicense;
using Unity.Licensing.EntitlementResolver.License;

namespace Unity.Licensing.Client.Services
{
    /// <summary>
    /// The licence types of entitlement groups: ULF for the ULF licence, and the entitlement
    /// licence file's own types.
    /// </summary>
    public static class LicenseType
    {
        public const string ULF = "ULF";
        public const string Floating = "Floating";
        public const string Assigned = "Assigned";
        public const string Borrow = "Borrow";
    }

    public class EntitlementGroup : IEntitlementGroup
    {
        public string Identifier { get; set; }

        public IEnumerable<KeyValuePair<string, string>> RequiredContext { get; set; } = new List<KeyValuePair<string, string>>();

        public DateTime? ValidFrom { get; set; }

        public DateTime? ValidTo { get; set; }

        public string Path { get; set; }

        public IEnumerable<Entitlement> Entitlements { get; set; } = new List<Entitlement>();

        public string LicenseType { get; set; }

        public string ProductName { get; set; }
    }

    public interface IEntitlementResolver : IResolver
    {
        bool IsProductEntitlement(string entitlementIdentifier);

        IEnumerable<string> GetAllEntitlementGroupIds(IContextProvider context);
    }

    public class EntitlementGroupResolver : IEntitlementResolver
    {
        /// <summary>
        /// Built once per process by reflection from every public static string constant (IsLiteral
        /// limits it to const fields) of LegacyEntitlements and ArtEngineEntitlements, lower-cased
        /// so that IsProductEntitlement compares without regard to case.
        /// </summary>
        private static readonly string[] k_ProductEntitlements = typeof(LegacyEntitlements)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Concat(typeof(ArtEngineEntitlements).GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(field => field.IsLiteral && field.FieldType == typeof(string))
            .Select(field => ((string)field.GetRawConstantValue()).ToLowerInvariant())
            .ToArray();

        private readonly List<IEntitlementGroup> m_Groups;

        public EntitlementGroupResolver(IEnumerable<IEntitlementGroup> groups)
        {
            // The groups are copied, so later changes to the caller's collection do not reach the
            // resolver; null gives an empty resolver, which is how the provider starts.
            m_Groups = groups?.ToList() ?? new List<IEntitlementGroup>();
        }

        public bool HasEntitlementGroups() => m_Groups.Count > 0;

        /// <summary>
        /// A new list on each call, so callers cannot add to or remove from m_Groups.
        /// </summary>
        public IEnumerable<IEntitlementGroup> GetAllEntitlementGroups() => m_Groups.ToList();

        public IEnumerable<IEntitlementGroup> GetAllEntitlementGroupsValidInContext(IContextProvider context)
        {
            // Each group's own IsValidInContext decides; the result is built into a list at once,
            // so it is a snapshot of the groups at this call.
            return m_Groups.Where(group => group.IsValidInContext(context)).ToList();
        }

        public IEnumerable<string> GetAllEntitlementGroupIds(IContextProvider context)
        {
            return GetAllEntitlementGroupsValidInContext(context).Select(group => group.Identifier);
        }

        public bool IsProductEntitlement(string entitlementIdentifier)
        {
            // Null or empty is never a product entitlement, and returning here keeps
            // ToLowerInvariant off a null string.
            if (string.IsNullOrEmpty(entitlementIdentifier))
            {
                return false;
            }

            var identifier = entitlementIdentifier.ToLowerInvariant();
            // Matches an exact known identifier or a dotted prefix of one: with a known "a.b.c",
            // the inputs "A.B" and "a" match because "a.b." and "a." start it, while "a.bc" and
            // "a.b.c.d" do not.
            return k_ProductEntitlements.Any(known => known == identifier || known.StartsWith(identifier + ".", StringComparison.Ordinal));
        }
    }
}
