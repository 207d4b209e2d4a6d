/*
 * Answers an entitlements request by resolving the entitlement groups valid now for the combined
 * context of the injected context provider and the client pipe. It then builds a map from
 * entitlement identifier to the identifier of the group that grants it. When the request names
 * entitlements, each one is lowercased, checked for a trailing ".*" wildcard, screened through the
 * package enforcer if it is not a product entitlement, and matched against every resolved
 * entitlement. When the request names none, every resolved entitlement is mapped. Each audit item
 * is reported to the audit service, and the map is returned with status 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Licensing.Client.Audit;
using Unity.Licensing.Client.Services;
using Unity.Licensing.Client.Services.Package;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementResolver;
using Unity.Licensing.EntitlementResolver.License;
using Unity.Licensing.Ipc;
using Unity.Licensing.Ipc.Messages;
using IResolver = Unity.Licensing.EntitlementResolver.IResolver;

namespace Unity.Licensing.Client.Communication.Controllers
{
    class EntitlementsController : Controller<EntitlementsRequest>
    {
        private readonly IPipeContext m_PipeContext;
        /// <summary>
        /// Merges the injected context provider with the pipe context so that resolver calls and
        /// audits see both; the constructor adds them in that order.
        /// </summary>
        private readonly CompositeContextProvider m_CompositeContextsProvider;
        private readonly IEntitlementResolverProvider m_EntitlementResolverProvider;
        private readonly IPackageEnforcer m_PackageEnforcer;

        public EntitlementsController(
            IPipeContext pipeContext,
            IEntitlementResolverProvider entitlementResolverProvider,
            IContextProvider entitlementContextProvider,
            IPackageEnforcer packageEnforcer
            )
        {
            m_PipeContext = pipeContext;
            m_CompositeContextsProvider = new CompositeContextProvider();
            m_EntitlementResolverProvider = entitlementResolverProvider;
            m_PackageEnforcer = packageEnforcer;
            m_CompositeContextsProvider.ChildProviders.Add(entitlementContextProvider);
            m_CompositeContextsProvider.ChildProviders.Add(m_PipeContext);
        }

        public override Response HandleRequest(EntitlementsRequest request)
        {
            var now = DateTime.UtcNow;
            // A null resolver yields an empty list instead of throwing. Groups must pass both the
            // context check and IsValidAt for one timestamp taken just before, so every group is
            // judged at the same instant.
            var entitlementGroups = m_EntitlementResolverProvider.Resolver?.GetAllEntitlementGroupsValidInContext(m_CompositeContextsProvider).Where(group => group.IsValidAt(now)).ToList() ?? new List<IEntitlementGroup>();

            var auditItems = new List<AuditItem>();

            // We match the requested entitlement(s) (e.g. com.unity.pro) to received entitlements (e.g com.unity.pro.standard and com.unity.editor)
            var mapping = new Dictionary<string /* entitlementId */, string? /* match group identifier */>(StringComparer.InvariantCulture);

            // A null or empty list of requested entitlements takes the else branch and maps
            // everything resolved.
            if (request.Entitlements != null && request.Entitlements.Any())
            {
                foreach (var requestedEntitlement in request.Entitlements)
                {
                    // Any blank entry aborts the whole request with 400, and no partial result is
                    // returned.
                    if (string.IsNullOrWhiteSpace(requestedEntitlement))
                    {
                        throw new ApiException(400, "Invalid entitlement requested (null or empty)");
                    }

                    var auditItem = new AuditItem(requestedEntitlement);

                    var hasWildcard = false;
                    // Requested identifiers are lowercased, and resolved ones below are too, so
                    // matching ignores case; the lowercased form also becomes the key in the map.
                    var requestedEntitlementIdentifier = requestedEntitlement.ToLower();

                    var index = requestedEntitlementIdentifier.IndexOf('*');
                    if (index >= 0)
                    {
                        // A wildcard is accepted only as the last character and right after a dot:
                        // "pro.tools.*" passes, while "*", "pro*" and "pro.*.x" throw. When '*' is
                        // at index 0 of a longer string, the middle test already throws, so index
                        // - 1 is never read out of range.
                        if (requestedEntitlementIdentifier.Length == 1 || index != requestedEntitlementIdentifier.Length - 1 || requestedEntitlementIdentifier[index - 1] != '.')
                        {
                            throw new ApiException(400, $"Invalid entitlement requested: {requestedEntitlement}. Wildcard must follow '.' character");
                        }

                        // Drops both the dot and the star: in "pro.tools.*" the star is at index
                        // 10, so the result is "pro.tools". That matches the identifier
                        // "pro.tools" exactly, or any identifier starting with "pro.tools.".
                        requestedEntitlementIdentifier = requestedEntitlementIdentifier.Substring(0, index - 1);
                        hasWildcard = true;
                    }

                    // Only non-product identifiers go through the package enforcer; product
                    // entitlements go straight to matching.
                    if (!m_EntitlementResolverProvider.Resolver!.IsProductEntitlement(requestedEntitlementIdentifier))
                    {
                        // Requested entitlement is not a product entitlement.
                        // We need to validate that this is a licensed package.
                        if (m_PackageEnforcer != null && m_PackageEnforcer.IsInitialized)
                        {
                            if (m_PackageEnforcer.IsPackageLicensed(requestedEntitlementIdentifier))
                            {
                                // OK, this is one of our supported package entitlement enable
                                auditItem.IsLicensedPackage = true;
                            }
                            else
                            {
                                // Not a licensed package
                                mapping.Add(requestedEntitlementIdentifier, "PackageEntitlementsNotRequired");
                                // Records a marker value instead of a group id, and skips both
                                // matching and auditing for this entry.
                                continue;
                            }
                        }
                        else
                        {
                            // Package Enforcer is not initialized yet
                            mapping.Add(requestedEntitlementIdentifier, "PackageEnforcerNotInitialized");
                            // An absent or uninitialized enforcer also yields a marker value and
                            // no audit item, rather than failing the request.
                            continue;
                        }
                    }

                    foreach (var entitlementGroup in entitlementGroups)
                    {
                        foreach (var resolvedEntitlement in entitlementGroup.Entitlements)
                        {
                            var resolvedEntitlementIdentifier = resolvedEntitlement.Identifier.ToLower();

                            // An identifier that is already mapped, by an earlier requested entry
                            // or an earlier group, keeps its first group; later groups that grant
                            // it are ignored.
                            if (mapping.ContainsKey(resolvedEntitlementIdentifier))
                                continue;

                            if (resolvedEntitlementIdentifier.Equals(requestedEntitlementIdentifier, StringComparison.InvariantCulture))
                            {
                                mapping.Add(resolvedEntitlementIdentifier, entitlementGroup.Identifier);
                                auditItem.Result = true;
                                auditItem.EntitlementGroupIdentifier = entitlementGroup.Identifier;
                            }
                            else if (hasWildcard)
                            {
                                // Appending the dot keeps "pro.toolsx" from matching the prefix
                                // "pro.tools".
                                if (resolvedEntitlementIdentifier.StartsWith($"{requestedEntitlementIdentifier}."))
                                {
                                    mapping.Add(resolvedEntitlementIdentifier, entitlementGroup.Identifier);
                                    auditItem.Result = true;
                                    auditItem.EntitlementGroupIdentifier = entitlementGroup.Identifier;
                                }
                            }
                        }
                    }

                    // The audit item holds the last matching group and is added even when nothing
                    // matched.
                    auditItems.Add(auditItem);
                }
            }
            else
            {
                foreach (var entitlementGroup in entitlementGroups)
                {
                    foreach (var resolvedEntitlement in entitlementGroup.Entitlements)
                    {
                        // Identifiers keep their original casing here, unlike the lowercased keys
                        // of the requested path.
                        var resolvedEntitlementIdentifier = resolvedEntitlement.Identifier;
                        if (!mapping.ContainsKey(resolvedEntitlementIdentifier))
                        {
                            mapping.Add(resolvedEntitlementIdentifier, entitlementGroup.Identifier);
                        }
                    }
                }

                // A single audit entry stands for the whole unfiltered listing.
                auditItems.Add(new AuditItem("**all**") { Result = true });
            }

            var auditService = AuditServiceAccessor.Instance;
            foreach (var item in auditItems)
            {
                auditService.AuditEntitlementRequest(
                    m_CompositeContextsProvider,
                    m_PipeContext,
                    item.EntitlementIdentifier,
                    item.IsLicensedPackage,
                    item.Result,
                    item.EntitlementGroupIdentifier);
            }

            // Status is 200 whatever was matched, and the count includes the package marker
            // entries.
            return new EntitlementsResponse
            {
                ResponseCode = 200,
                ResponseStatus = $"Found {mapping.Count} entitlements",
                Entitlements = mapping
            };
        }
    }
}
