/*
 * The Apple device build logic that the tvOS build logic extends. It finds an installed Xcode that
 * has a platform SDK of the asked identifier at or above both versions asked, taking the newest
 * such SDK of the first Xcode that has one, and otherwise throws ToolchainNotFoundException.
 */
namespace Unity.IL2CPP.Bee.BuildLogic.iOS
{
    using System;
    using System.Linq;
    using Unity.IL2CPP.Api;
    using global::Bee.NativeProgramSupport;
    using global::Bee.Toolchain.Xcode;

    public abstract class iOSBuildLogic : ClangBasedPlatformBuildLogic
    {
        protected iOSBuildLogic(EnvironmentData data) : base(data) {}

        protected void GetCompatibleXcodeInstallation(Architecture architecture, Version minOsVersion, Version sdkVersion, XcodePlatformSdk.Identifier sdkIdentifier,
            out XcodePlatformSdk foundSdk, out XcodeInstallation xcode)
        {
            foreach (var installation in XcodeInstallation.Installed)
            {
                foundSdk = installation.PlatformSdks(sdkIdentifier).Where(s => s.Version >= minOsVersion && s.Version >= sdkVersion).OrderByDescending(s => s.Version).FirstOrDefault();
                if (foundSdk != null)
                {
                    xcode = installation;
                    return;
                }
            }

            throw new ToolchainNotFoundException($"C++ code builder is unable to build C++ code. No installed Xcode has a {sdkIdentifier} SDK of version {sdkVersion} or later for OS {minOsVersion}.");
        }
    }
}
