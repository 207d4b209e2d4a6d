/*
 * Decides which package entitlements are licensed, from the signed package access control list.
 * Until a list has been read and its signature accepted, the enforcer is not initialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Unity.Licensing.EntitlementResolver.Package.Xml;
using Unity.Licensing.Platform.FileSystem;

namespace Unity.Licensing.Client.Services.Package
{
    public interface IPackageEnforcer
    {
        bool IsInitialized { get; }

        bool IsPackageLicensed(string packageIdentifier);
    }

    public class PackageEnforcer : IPackageEnforcer
    {
        private static readonly ILog k_Log = LogManager.GetLogger(typeof(PackageEnforcer));

        private readonly IPackagesXmlReader m_Reader;
        /// <summary>
        /// Null until a list has been accepted; each successful TryLoad replaces the whole set.
        /// </summary>
        private HashSet<string> m_Packages;

        /// <summary>
        /// Reads the list at the given path (by default
        /// LicensingClientPaths.PackageAccessControlListFilePath) when it exists.
        /// </summary>
        public PackageEnforcer(IPackagesXmlReader reader, string path = null)
        {
            m_Reader = reader;
            var listPath = path ?? LicensingClientPaths.PackageAccessControlListFilePath;
            // A missing file leaves the enforcer uninitialized, and so does a refused one, because
            // the error is only logged.
            if (File.Exists(listPath))
            {
                using (var stream = File.OpenRead(listPath))
                {
                    TryLoad(stream, out _);
                }
            }
        }

        public bool IsInitialized => m_Packages != null;

        /// <summary>
        /// On failure m_Packages is not touched, so a refused list does not undo a list that was
        /// accepted earlier.
        /// </summary>
        public bool TryLoad(Stream stream, out string error)
        {
            try
            {
                var list = m_Reader.Read(stream, true, false);
                // Empty ids are dropped, and ids are lower-cased and compared ordinally, so a
                // lookup ignores case under invariant rules.
                m_Packages = new HashSet<string>(
                    list.Packages.Where(x => !string.IsNullOrEmpty(x.Id)).Select(x => x.Id.ToLowerInvariant()),
                    StringComparer.Ordinal);
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = $"Package access control list refused: {e.Message}";
                k_Log.Warn(error);
                return false;
            }
        }

        public bool IsPackageLicensed(string packageIdentifier)
        {
            // Read once into a local, so a TryLoad that swaps the set during this call cannot
            // change the set being checked midway.
            var packages = m_Packages;
            // False when no list has been accepted yet or when the identifier is null.
            return packages != null && packageIdentifier != null && packages.Contains(packageIdentifier.ToLowerInvariant());
        }
    }
}
