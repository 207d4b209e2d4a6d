// Stands in for the build system's Android NDK toolchain (Bee.Toolchain.Android) and the Clang
// settings accessor (Bee.Toolchain.LLVM). The NDK locator takes its user default from the
// ANDROID_NDK_ROOT environment variable and the installed NDKs from the folders that
// ANDROID_NDK_INSTALLS lists (split by the path separator); each NDK's version is the
// Pkg.Revision line of its source.properties, and it can build here when it has prebuilt tools
// for this host.
using System;
using System.IO;
using System.Linq;
using Bee.NativeProgramSupport;
using NiceIO;

namespace Bee.Toolchain.Android
{
    public class AndroidPlatform : Platform
    {
    }

    public class AndroidNdk : Sdk, IComparable<AndroidNdk>
    {
        readonly Architecture m_Architecture;

        public AndroidNdk(NPath path, Architecture architecture)
        {
            Path = path;
            m_Architecture = architecture;
            var properties = path.Combine("source.properties").ToString();
            var revision = File.Exists(properties)
                ? File.ReadAllLines(properties).Select(l => l.Split('=', 2)).FirstOrDefault(kv => kv.Length == 2 && kv[0].Trim() == "Pkg.Revision")
                : null;
            Version = revision != null ? Version.Parse(revision[1].Trim()) : new Version();
        }

        static string HostTag => OperatingSystem.IsWindows() ? "windows-x86_64" : OperatingSystem.IsMacOS() ? "darwin-x86_64" : "linux-x86_64";

        static string Triple(Architecture architecture) =>
            architecture.IsArmv7 ? "arm-linux-androideabi" : architecture.IsX86 ? "i686-linux-android" : architecture.IsX64 ? "x86_64-linux-android" : "aarch64-linux-android";

        NPath Prebuilt => Path.Combine($"toolchains/llvm/prebuilt/{HostTag}");

        public override NPath Path { get; }
        public override Version Version { get; }
        public override Platform Platform => new AndroidPlatform();
        public override NPath BinPath => GNUTools;
        public NPath GNUTools => Prebuilt.Combine($"{Triple(m_Architecture)}/bin");
        public bool CanBuild => Directory.Exists(Prebuilt.ToString());
        public Architecture Architecture => m_Architecture;

        public static AndroidNdkLocator Locator(Architecture architecture) => new AndroidNdkLocator(architecture);

        public int CompareTo(AndroidNdk other) => Version.CompareTo(other.Version);
        public override bool Equals(object obj) => obj is AndroidNdk other && other.Path.Equals(Path);
        public override int GetHashCode() => Path.GetHashCode();
        public override string ToString() => $"{Path} ({Version})";
    }

    public class AndroidNdkLocator
    {
        readonly Architecture m_Architecture;

        public AndroidNdkLocator(Architecture architecture)
        {
            m_Architecture = architecture;
        }

        public AndroidNdk UserDefault
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("ANDROID_NDK_ROOT");
                return string.IsNullOrEmpty(root) || !Directory.Exists(root) ? null : UseSpecific(root);
            }
        }

        public AndroidNdk[] SystemInstalledSdks =>
            (Environment.GetEnvironmentVariable("ANDROID_NDK_INSTALLS") ?? "")
                .Split(System.IO.Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
                .Where(Directory.Exists).Select(d => UseSpecific(d)).ToArray();

        public AndroidNdk UseSpecific(NPath path) => new AndroidNdk(path, m_Architecture);
    }

    public class AndroidNdkToolchain : ToolChain
    {
        public AndroidNdkToolchain(AndroidNdk ndk) : base(ndk, ndk.Architecture)
        {
        }
    }

    // The stand-in has one compiler and one linker, so these give the program's own lists.
    public static class AndroidSettings
    {
        public static NativeProgramSettings<Compiler> CompilerSettingsForAndroid(this NativeProgram program) => program.CompilerSettings();
        public static NativeProgramSettings<DynamicLinker> DynamicLinkerSettingsForAndroid(this NativeProgram program) => program.DynamicLinkerSettings;
    }
}

namespace Bee.Toolchain.LLVM
{
    public static class ClangSettings
    {
        public static NativeProgramSettings<Compiler> CompilerSettingsForClang(this NativeProgram program) => program.CompilerSettings();
    }
}
