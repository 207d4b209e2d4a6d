/*
 * Picks the C++ toolchain used to build for tvOS. If both a toolchain directory and a system root
 * are given, they are wrapped in an SDK subclass that finds its tools under the toolchain's
 * usr/bin and claims support on every host. Otherwise the host is checked for tvOS support first,
 * and then an installed Xcode and tvOS SDK are looked up with minimum OS 9.4 and SDK 10.12. Both
 * routes pass "10.12" to the toolchain.
 */
namespace Unity.IL2CPP.Bee.BuildLogic.iOS
{
    using System;
    using Unity.IL2CPP.Api;
    using NiceIO;
    using global::Bee.Core;
    using global::Bee.NativeProgramSupport;
    using global::Bee.Toolchain.Xcode;
    using global::Bee.Toolchain.TvOS;
    using global::Bee.Tools;

    public class AppleTVSdkWithCustomToolchainPath : AppleTvSdk
    {
        /// <summary>
        /// The installation and platform SDK get default Version objects, not detected ones.
        /// </summary>
        public AppleTVSdkWithCustomToolchainPath(Architecture arch, NPath toolchain, NPath sysRoot) : base(new XcodeInstallation(toolchain, new Version(), false),
            new XcodePlatformSdk(sysRoot, XcodePlatformSdk.Identifier.AppleTVOS, new Version(), false), arch)
        {
            SysRoot = sysRoot;
            Path = toolchain;
        }

        public override NPath Path {get;}
        public override Version Version => PlatformSdk.Version;
        public override Platform Platform => XcodePlatformSdk.PlatformFor(PlatformSdk.PlatformIdentifier);
        
        /// <summary>
        /// For toolchain /opt/tc, the C++ compiler resolves to /opt/tc/usr/bin/clang++ plus the
        /// host's executable suffix.
        /// </summary>
        public override NPath BinPath => $"{Path}/usr/bin";
        
        public override bool SupportedOnHostPlatform => true;

        public override NPath SysRoot { get; }
        public override NPath CppCompilerPath => BinPath.Combine($"clang++{HostPlatform.Exe}");
        public override NPath StaticLinkerPath => BinPath.Combine($"libtool{HostPlatform.Exe}");
        /// <summary>
        /// clang++ drives both compiling and dynamic linking, while libtool builds static archives.
        /// </summary>
        public override NPath DynamicLinkerPath => BinPath.Combine($"clang++{HostPlatform.Exe}");
    }
    
    public class AppleTVBuildLogic : iOSBuildLogic
    {
        public override Platform Platform => new TvosPlatform();

        public AppleTVBuildLogic(EnvironmentData data) : base(data) {}

        public override ToolChain UserAvailableToolchainFor(Architecture architecture, NPath toolChainPath, NPath sysRootPath)
        {
            Version minOsVersion = new Version(9, 4);
            Version sdkVersion = new Version(10, 12);

            // Both paths are needed. If only one is supplied, the code falls through to SDK
            // discovery.
            if (toolChainPath != null && sysRootPath != null)
            {
                return new AppleTvToolchain(new AppleTVSdkWithCustomToolchainPath(architecture, toolChainPath, sysRootPath), sdkVersion.ToString(2));
            }

            // This check runs only on the discovery route.
            if (!AppleTvSdk.LocatorArm64.Dummy.SupportedOnHostPlatform)
            {
                throw new ToolchainNotFoundException("C++ code builder is unable to build C++ code. tvOS builds are not supported on this platform.");
            }

            var sdkIdentifier = XcodePlatformSdk.Identifier.AppleTVOS;
            XcodePlatformSdk foundSdk;
            XcodeInstallation xcode;

            // The found SDK and Xcode installation come back through the out parameters.
            GetCompatibleXcodeInstallation(architecture, minOsVersion, sdkVersion, sdkIdentifier, out foundSdk, out xcode);
            return new AppleTvToolchain(new AppleTvSdk(xcode, foundSdk, architecture), sdkVersion.ToString(2));
        }
    }
}
