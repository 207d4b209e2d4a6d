/*
 * Holds the current resolver and rebuilds it from the licence files on disk: the ULF licence (one
 * group of type ULF) and the entitlement licence file (its groups). Each file is read through its
 * signature check, and the ULF licence through its machine and date checks too. An absent file is
 * no error; a file that fails its checks is one, and its groups are left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Unity.Licensing.Client.Services.Helpers;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementResolver;
using Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema;
using Unity.Licensing.EntitlementResolver.License;
using Unity.Licensing.EntitlementResolver.License.Xml.Schema;
using Unity.Licensing.EntitlementResolver.Xml;
using Entitlement = Unity.Licensing.EntitlementResolver.License.Entitlement;
using Unity.Licensing.Platform;
using Unity.Licensing.Platform.FileSystem;

namespace Unity.Licensing.Client.Services
{
    public interface IEntitlementResolverProvider
    {
        /// <summary>
        /// Replaced as a whole by each TryUpdateResolver, so a caller holding an earlier resolver
        /// keeps that earlier set of groups.
        /// </summary>
        IEntitlementResolver Resolver { get; }

        bool TryUpdateResolver(out string errors);
    }

    public class EntitlementResolverProvider : IEntitlementResolverProvider
    {
        private static readonly ILog k_Log = LogManager.GetLogger(typeof(EntitlementResolverProvider));

        private readonly ILicensePublicKeyCertificateStore m_CertificateStore;
        private readonly IContextProvider m_ContextProvider;
        private readonly IRuntimeInfo m_RuntimeInfo;
        private readonly string m_UlfLicensePath;
        private readonly string m_EntitlementLicensePath;

        /// <summary>
        /// The paths default to UnityPaths.UlfLicensePath and
        /// LicensingClientPaths.UnityEntitlementLicenseFilePath.
        /// </summary>
        public EntitlementResolverProvider(ILicensePublicKeyCertificateStore certificateStore, IContextProvider contextProvider, IRuntimeInfo runtimeInfo = null, string ulfLicensePath = null, string entitlementLicensePath = null)
        {
            m_CertificateStore = certificateStore;
            m_ContextProvider = contextProvider;
            // Read once here, so a later change to PlatformHelper.RuntimeInfo does not reach this
            // provider.
            m_RuntimeInfo = runtimeInfo ?? PlatformHelper.RuntimeInfo;
            // Null paths stay null and are resolved to the defaults on each update, so the
            // defaults follow the environment at update time rather than at construction.
            m_UlfLicensePath = ulfLicensePath;
            m_EntitlementLicensePath = entitlementLicensePath;
            // Starts empty, so Resolver is never null before the first update.
            Resolver = new EntitlementGroupResolver(null);
        }

        public IEntitlementResolver Resolver { get; private set; }

        /// <summary>
        /// Builds a new group list on each call; the two files are handled on their own, so a ULF
        /// licence that fails does not keep the entitlement licence file's groups out, nor the
        /// other way round.
        /// </summary>
        public bool TryUpdateResolver(out string errors)
        {
            var groups = new List<IEntitlementGroup>();
            var errorList = new List<string>();

            var ulfPath = m_UlfLicensePath ?? UnityPaths.UlfLicensePath;
            if (File.Exists(ulfPath))
            {
                try
                {
                    // Any exception while reading, checking the signature or validating ends up as
                    // one message, and the ULF group is left out.
                    groups.Add(ReadUlfGroup(ulfPath));
                }
                catch (Exception e)
                {
                    errorList.Add($"Invalid ULF license ({ulfPath}): {e.Message}");
                }
            }

            var entitlementPath = m_EntitlementLicensePath ?? LicensingClientPaths.UnityEntitlementLicenseFilePath;
            if (File.Exists(entitlementPath))
            {
                try
                {
                    // The file's groups are mapped into a list before AddRange, so either all of
                    // its groups are added or none of them are.
                    groups.AddRange(ReadEntitlementGroups(entitlementPath));
                }
                catch (Exception e)
                {
                    errorList.Add($"Invalid entitlement license ({entitlementPath}): {e.Message}");
                }
            }

            // Replaced even when there are errors, so a file that has started failing drops its
            // groups at once instead of leaving the old ones in place.
            Resolver = new EntitlementGroupResolver(groups);
            // Messages are joined with a single space; with no errors this is an empty string and
            // the method returns true.
            errors = string.Join(" ", errorList);
            if (errorList.Count > 0)
            {
                k_Log.Warn($"Resolver updated with errors: {errors}");
            }

            return errorList.Count == 0;
        }

        private IEntitlementGroup ReadUlfGroup(string path)
        {
            // Uses the legacy licence certificate and expects a root element named "root";
            // whitespace is kept as it is in the file, because the signed XML content includes it.
            var reader = new XmlReader<LegacyLicenseXml>(new UlfLicenseXmlSchemaValidator(m_CertificateStore?.LegacyUnityLicensePublicCertificate), "root")
            {
                PreserveWhitespace = true
            };
            LegacyLicenseXml license;
            using (var stream = File.OpenRead(path))
            {
                license = reader.Read(stream, true, false);
            }

            // A failed machine or date check becomes an exception, so TryUpdateResolver records it
            // in the same way as a read or signature error.
            var validateResult = UlfLicensingUtilities.ValidateLicenseData(license, m_ContextProvider, m_RuntimeInfo);
            if (!validateResult.Success)
            {
                throw new InvalidDataException(validateResult.Error);
            }

            var data = license.License;
            // The identifier falls back from Id to the serial hash and then to "ULF", so it is
            // never null; a stop date equal to default counts as no end date, as in
            // ValidateLicenseData; entitlements with an empty tag are dropped.
            return new EntitlementGroup
            {
                Identifier = data.Id ?? data.SerialHash?.Value ?? LicenseType.ULF,
                LicenseType = LicenseType.ULF,
                ProductName = LicenseType.ULF,
                Path = path,
                ValidFrom = data.StartDate != null && data.StartDate.ValueSpecified ? data.StartDate.Value : (DateTime?)null,
                ValidTo = data.StopDate != null && data.StopDate.ValueSpecified && data.StopDate.Value != default ? data.StopDate.Value : (DateTime?)null,
                Entitlements = data.Entitlements
                    .Where(x => !string.IsNullOrEmpty(x.Tag))
                    .Select(x => new Entitlement(x.Tag))
                    .ToList()
            };
        }

        private IEnumerable<IEntitlementGroup> ReadEntitlementGroups(string path)
        {
            // Read the same way as the ULF licence, but checked against the Unity public
            // certificate and with the root name from XmlConstants.License.
            var reader = new XmlReader<EntitlementLicense>(new UlfLicenseXmlSchemaValidator(m_CertificateStore?.UnityPublicCertificate), XmlConstants.License)
            {
                PreserveWhitespace = true
            };
            EntitlementLicense license;
            using (var stream = File.OpenRead(path))
            {
                license = reader.Read(stream, true, false);
            }

            // Built into a list here, so any failure while mapping happens inside
            // TryUpdateResolver's try block and not later when the resolver is queried;
            // LicenseType is the name of the group's type.
            return license.EntitlementGroups.Select(group => new EntitlementGroup
            {
                Identifier = group.Id,
                LicenseType = group.Type.ToString(),
                ProductName = group.ProductName,
                Path = path,
                ValidFrom = group.ValidFromSpecified ? group.ValidFrom : (DateTime?)null,
                ValidTo = group.ValidToSpecified ? group.ValidTo : (DateTime?)null,
                RequiredContext = group.RequiredContext.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList(),
                Entitlements = group.Entitlements.Select(x => new Entitlement(x.Id)).ToList()
            }).ToList();
        }
    }
}
