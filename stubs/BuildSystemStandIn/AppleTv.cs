// Stands in for the build system's Xcode locator (Bee.Toolchain.Xcode) and tvOS toolchain
// (Bee.Toolchain.TvOS). Installed Xcodes are the Xcode*.app folders in /Applications, their
// platform SDKs the versioned .sdk folders inside; tvOS builds are supported only on a Mac host.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.Toolchain.TvOS;
using NiceIO;

namespace Bee.Toolchain.Xcode
{
    public class XcodeInstallation
    {
        public XcodeInstallation(NPath path, Version version, bool beta)
        {
            Path = path;
            Version = version;
            IsBeta = beta;
        }

        public NPath Path { get; }
        public Version Version { get; }
        public bool IsBeta { get; }

        public static XcodeInstallation[] Installed =>
            Directory.Exists("/Applications")
                ? Directory.GetDirectories("/Applications", "Xcode*.app").Select(d => new XcodeInstallation(d, ReadVersion(d), d.Contains("beta", StringComparison.OrdinalIgnoreCase))).ToArray()
                : new XcodeInstallation[0];

        static Version ReadVersion(string app)
        {
            var plist = System.IO.Path.Combine(app, "Contents/version.plist");
            var key = File.Exists(plist) ? XDocument.Load(plist).Descendants("key").FirstOrDefault(k => k.Value == "CFBundleShortVersionString") : null;
            return key?.ElementsAfterSelf("string").FirstOrDefault() is { } s && Version.TryParse(s.Value, out var v) ? v : new Version();
        }

        public XcodePlatformSdk[] PlatformSdks(XcodePlatformSdk.Identifier identifier)
        {
            var sdks = Path.Combine($"Contents/Developer/Platforms/{identifier}.platform/Developer/SDKs").ToString();
            if (!Directory.Exists(sdks))
                return new XcodePlatformSdk[0];
            return Directory.GetDirectories(sdks, $"{identifier}*.sdk")
                .Select(d => (Dir: d, Name: System.IO.Path.GetFileNameWithoutExtension(d).Substring(identifier.ToString().Length)))
                .Where(s => Version.TryParse(s.Name, out _))
                .Select(s => new XcodePlatformSdk(s.Dir, identifier, Version.Parse(s.Name), IsBeta)).ToArray();
        }
    }

    public class XcodePlatformSdk
    {
        public enum Identifier
        {
            AppleTVOS,
        }

        public XcodePlatformSdk(NPath path, Identifier identifier, Version version, bool beta)
        {
            Path = path;
            PlatformIdentifier = identifier;
            Version = version;
            IsBeta = beta;
        }

        public NPath Path { get; }
        public Identifier PlatformIdentifier { get; }
        public Version Version { get; }
        public bool IsBeta { get; }

        public static Platform PlatformFor(Identifier identifier) =>
            identifier == Identifier.AppleTVOS ? new TvosPlatform() : throw new ArgumentOutOfRangeException(nameof(identifier));
    }
}

namespace Bee.Toolchain.TvOS
{
    using Bee.Toolchain.Xcode;

    public class TvosPlatform : Platform
    {
    }

    public class AppleTvSdk : Sdk
    {
        public AppleTvSdk(XcodeInstallation xcode, XcodePlatformSdk platformSdk, Architecture architecture)
        {
            Xcode = xcode;
            PlatformSdk = platformSdk;
            Architecture = architecture;
        }

        public static AppleTvSdkLocator LocatorArm64 { get; } = new AppleTvSdkLocator(Architecture.ARM64);

        public XcodeInstallation Xcode { get; }
        public XcodePlatformSdk PlatformSdk { get; }
        public Architecture Architecture { get; }

        public override NPath Path => Xcode.Path;
        public override Version Version => PlatformSdk.Version;
        public override Platform Platform => new TvosPlatform();
        public override NPath BinPath => Path.Combine("Contents/Developer/Toolchains/XcodeDefault.xctoolchain/usr/bin");
        public virtual bool SupportedOnHostPlatform => OperatingSystem.IsMacOS();
        public virtual NPath SysRoot => PlatformSdk.Path;
        public virtual NPath CppCompilerPath => BinPath.Combine($"clang++{HostPlatform.Exe}");
        public virtual NPath StaticLinkerPath => BinPath.Combine($"libtool{HostPlatform.Exe}");
        public virtual NPath DynamicLinkerPath => BinPath.Combine($"clang++{HostPlatform.Exe}");
    }

    // Dummy is an SDK with no Xcode behind it, for asking host questions.
    public class AppleTvSdkLocator
    {
        public AppleTvSdkLocator(Architecture architecture)
        {
            Dummy = new AppleTvSdk(null, null, architecture);
        }

        public AppleTvSdk Dummy { get; }
    }

    public class AppleTvToolchain : ToolChain
    {
        public AppleTvToolchain(AppleTvSdk sdk, string targetVersion) : base(sdk, sdk.Architecture)
        {
            TargetVersion = targetVersion;
        }

        public string TargetVersion { get; }
    }
}
