/*
 * Where the licence files live: under the user's local application data folder. The paths are
 * worked out on each read, so they follow the environment the process runs in.
 */
using System;
using System.IO;

namespace Unity.Licensing.Platform.FileSystem
{
    public static class UnityPaths
    {
        public static string UnityCommonDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "licensing-client");

        /// <summary>
        /// The ULF licence file.
        /// </summary>
        public static string UlfLicensePath => Path.Combine(UnityCommonDirectory, "license.ulf");
    }

    public static class LicensingClientPaths
    {
        public static string LicensingClientDirectory => Path.Combine(UnityPaths.UnityCommonDirectory, "client");

        public static string UnityEntitlementLicenseFilePath => Path.Combine(LicensingClientDirectory, "entitlement-license.xml");

        public static string PackageAccessControlListFilePath => Path.Combine(LicensingClientDirectory, "package-access-control-list.xml");
    }
}
