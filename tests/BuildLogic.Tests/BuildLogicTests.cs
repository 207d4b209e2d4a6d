/*
 * Exercises the IL2CPP Bee build logic for Android, tvOS and Mac, using a temporary folder as the
 * distribution root and as the place for NDK installs. Ndk makes an NDK folder with a
 * source.properties file and, optionally, the host's llvm prebuilt folder. Installs lists these
 * folders in ANDROID_NDK_INSTALLS, and Tc builds an Android toolchain from one of them. Tests read
 * compiler, linker, PCH and library settings for each configuration, along with post-processing
 * actions, NDK choice and its error message, tvOS SDK paths and build program data read from JSON.
 * Dispose deletes the test's folder.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using Bee.NativeProgramSupport.Core;
using Bee.Toolchain.Android;
using Bee.Toolchain.TvOS;
using MacStandalonePlayerBuildProgram;
using NiceIO;
using Unity.IL2CPP.Api;
using Unity.IL2CPP.Bee.BuildLogic;
using Unity.IL2CPP.Bee.BuildLogic.Android;
using Unity.IL2CPP.Bee.BuildLogic.iOS;
using Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.Data;
using Xunit;

public class BuildLogicTests : IDisposable
{
    readonly string m_Temp = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(m_Temp, true);

    string Ndk(string name, string revision, bool canBuild = true)
    {
        var dir = Path.Combine(m_Temp, name);
        // The toolchains/llvm/prebuilt folder for the host (darwin-x86_64 on macOS, linux-x86_64
        // otherwise) is made only when canBuild is true; otherwise just the root folder exists.
        Directory.CreateDirectory(canBuild ? Path.Combine(dir, "toolchains/llvm/prebuilt", OperatingSystem.IsMacOS() ? "darwin-x86_64" : "linux-x86_64") : dir);
        // Pkg.Revision carries the version that the chosen SDK reports, as
        // NdkVersionMatchesOnMajorAndMinorOnly checks.
        File.WriteAllText(Path.Combine(dir, "source.properties"), $"Pkg.Desc = Android NDK\nPkg.Revision = {revision}\n");
        return dir;
    }

    static void Installs(params string[] dirs)
    {
        // Cleared so the only NDK locations this process names are the joined list below, which is
        // joined with the platform path separator.
        Environment.SetEnvironmentVariable("ANDROID_NDK_ROOT", null);
        Environment.SetEnvironmentVariable("ANDROID_NDK_INSTALLS", string.Join(Path.PathSeparator, dirs));
    }

    /// <summary>
    /// Single throws if no architecture has that name, such as "armv7" or "arm64".
    /// </summary>
    static Architecture Arch(string name) => new[] { Architecture.ARMv7, Architecture.ARM64, Architecture.X86, Architecture.X64 }.Single(a => a.Name == name);
    static ToolChain Tc(string ndk, Architecture arch) => new AndroidNdkToolchain(AndroidNdk.Locator(arch).UseSpecific(ndk));
    /// <summary>
    /// The distribution directory is the temp folder, so paths built from it, like external/... and
    /// runtime/pch, land there.
    /// </summary>
    AndroidBuildLogic Android() => new AndroidBuildLogic(new EnvironmentData { DistributionDirectory = m_Temp });

    [Fact]
    public void ReusableProgramsGetTheExtraRuntimeSources()
    {
        var dir = Directory.CreateDirectory(Path.Combine(m_Temp, "external/xamarin-android")).FullName;
        foreach (var f in new[] { "a.c", "b.cpp", "c.h" })
            File.WriteAllText(Path.Combine(dir, f), "");
        var programs = new ReusableNativePrograms();
        Android().ConfigureReusableNativePrograms(programs);
        // Only the .c and .cpp files under external/xamarin-android join BigLibIL2CPP; the header
        // does not.
        Assert.Equal(new[] { "a.c", "b.cpp" }, programs.BigLibIL2CPP.Sources.ForAny().Select(p => p.FileName));
        Assert.Equal("mono-log-android.c", Assert.Single(programs.MonoRuntimeDebugger.Sources.ForAny()).FileName);
    }

    [Fact]
    public void AllProgramsGetThumbSseAndOptimizationForTheirPlatformOnly()
    {
        var program = new NativeProgram();
        Android().ApplySettingsValidForAllPrograms(program);
        var ndk = Ndk("n", "21.3.6528147");
        Compiler At(CodeGen g, ToolChain tc, NPath file = null) => program.CompilerSettings().For(new NativeProgramConfiguration(g, tc), new Compiler(), file);
        var krait = new NPath(m_Temp).Combine("external/bdwgc/extra/krait_signal_handler.c");
        // Debug on ARM64 only turns Thumb off. Release on ARM64 for the krait signal handler gives
        // O3 with Thumb on. Master on X64 gives O3 with SSE4.2, and a tvOS toolchain gets the
        // default Compiler unchanged.
        Assert.Equal(new Compiler(Thumb: false), At(CodeGen.Debug, Tc(ndk, Architecture.ARM64)));
        Assert.Equal(new Compiler(OptimizationLevel.O3, Thumb: true), At(CodeGen.Release, Tc(ndk, Architecture.ARM64), krait));
        Assert.Equal(new Compiler(OptimizationLevel.O3, Thumb: false, Sse: SIMD.SSE42), At(CodeGen.Master, Tc(ndk, Architecture.X64)));
        Assert.Equal(new Compiler(), At(CodeGen.Release, new AppleTvToolchain(AppleTvSdk.LocatorArm64.Dummy, "10.12")));
    }

    [Fact]
    public void GeneratedCodeGetsPchsLinkerSettingsAndLibraries()
    {
        var program = new NativeProgram();
        program.Sources.Add("g/a.c", "g/b.cpp");
        Android().ConfigureGeneratedCodeProgram(program);
        var ndk = Ndk("n", "21.3.6528147");
        var arm = new NativeProgramConfiguration(CodeGen.Release, Tc(ndk, Architecture.ARM64));
        var tiny = new NativeProgramConfiguration(CodeGen.Release, Tc(ndk, Architecture.ARM64), tinyLib: true);
        // C files use runtime/pch/pch-c.h and C++ files use pch-cpp.hpp; a tinyLib configuration
        // switches to runtime-tiny.
        Assert.Equal($"{m_Temp}/runtime/pch/pch-c.h", program.PerFilePchs.For(arm, "g/a.c").ToString());
        Assert.Equal($"{m_Temp}/runtime-tiny/pch/pch-cpp.hpp", program.PerFilePchs.For(tiny, "g/b.cpp").ToString());
        var linker = program.DynamicLinkerSettings.For(arm, new DynamicLinker());
        Assert.True(linker.ExportAllDynamicSymbols);
        // All dynamic symbols are exported and sigaction is wrapped.
        Assert.Equal(new[] { "sigaction" }, linker.WrappedSymbols);
        Assert.Equal(new[] { "log" }, program.Libraries.For(arm).Select(l => l.Name));
        // ARM64 Release links only log, while X86 Debug also links atomic.
        Assert.Equal(new[] { "log", "atomic" }, program.Libraries.For(new NativeProgramConfiguration(CodeGen.Debug, Tc(ndk, Architecture.X86))).Select(l => l.Name));
    }

    [Theory]
    [InlineData(true, CodeGen.Debug, "libgame.so", "libgame.dbg.so", "libgame.sym.so", "--strip-debug")]
    [InlineData(false, CodeGen.Release, "game", "game.dbg", "game.sym", "--strip-all")]
    public void PostProcessingSplitsTheBinaryIntoObjCopyActions(bool library, CodeGen codeGen, string name, string dbg, string sym, string strip)
    {
        // A new backend starts with an empty Actions list, so it holds only this program's
        // actions.
        Backend.Current = new Backend();
        NPath path = "build/" + name;
        BuiltNativeProgram built = library ? new DynamicLibrary(path) : new Executable(path);
        var result = Android().PostProcessBuiltNativeProgram(built, new CompilationRequestConfiguration(codeGen, Tc(Ndk("n", "21.3.1"), Architecture.ARM64)));
        var actions = Backend.Current.Actions;
        // Trace for libgame.so in Debug: it is copied to libgame.dbg.so and stripped with
        // --strip-debug. An NdkObjCopy keeps only debug info in libgame.sym.so, dropping .debug_*
        // sections, and a last NdkObjCopy adds a gnu debuglink. The executable case in Release
        // uses --strip-all.
        Assert.Equal(new[] { "Copy", "ObjCopy", "NdkObjCopy", "NdkObjCopy" }, actions.Select(a => a.Name));
        Assert.Equal(dbg, actions[0].Targets[0].FileName);
        Assert.Equal(strip, actions[1].Arguments[0]);
        Assert.Equal(sym, actions[2].Targets[0].FileName);
        Assert.Equal(new[] { "--only-keep-debug", "--remove-section=.debug_*" }, new[] { actions[2].Arguments[0], actions[2].Arguments[3] });
        Assert.StartsWith("--add-gnu-debuglink=", actions[3].Arguments[2]);
        Assert.Equal(library, result is DynamicLibrary);
        // The result is the last action's target, keeps the library or executable kind, and
        // deploys the .dbg and .sym files.
        Assert.Equal(actions[3].Targets[0], result.Path);
        Assert.Equal(new[] { dbg, sym }, result.Deployables.Select(d => d.Path.FileName));
    }

    [Fact]
    public void FirstBuildableNdkIsChosenElseEachRejectionIsListed()
    {
        // 22.1.1 fails the 21.3 requirement and the broken NDK lacks a prebuilt folder, so the
        // third install is chosen. Without it, the exception lists each rejection with its reason,
        // and an explicit path returns that NDK.
        string newer = Ndk("n22", "22.1.1"), broken = Ndk("b", "21.3.9999999", canBuild: false), good = Ndk("g", "21.3.6528147");
        Installs(newer, broken, good);
        Assert.Equal(new NPath(good), Android().UserAvailableToolchainFor(Architecture.ARM64, null, null).Sdk.Path);
        Installs(newer, broken);
        var e = Assert.Throws<ToolchainNotFoundException>(() => Android().UserAvailableToolchainFor(Architecture.ARM64, null, null));
        Assert.Contains($"\"{newer}\" (version 22.1.1) which doesn't match the requirement of version 21.3", e.Message);
        Assert.Contains($"\"{broken}\" but building is not supported on this host", e.Message);
        Assert.Equal(new NPath(good), Android().UserAvailableToolchainFor(Architecture.ARM64, good, null).Sdk.Path);
    }

    [Fact]
    public void TvosToolchainUsesTheGivenPathsElseFailsOffAMac()
    {
        var logic = new AppleTVBuildLogic(new EnvironmentData { DistributionDirectory = m_Temp });
        // Given a toolchain path, the compiler and static linker sit under its usr/bin and the
        // sysroot is the given root. Leaving out the root throws off macOS.
        var sdk = (AppleTvSdk)logic.UserAvailableToolchainFor(Architecture.ARM64, "/opt/tc", "/opt/root").Sdk;
        Assert.Equal(new[] { "/opt/tc/usr/bin/clang++", "/opt/tc/usr/bin/libtool", "/opt/root" },
            new[] { sdk.CppCompilerPath.ToString(), sdk.StaticLinkerPath.ToString(), sdk.SysRoot.ToString() });
        if (!OperatingSystem.IsMacOS())
            Assert.Contains("tvOS builds are not supported on this platform",
                Assert.Throws<ToolchainNotFoundException>(() => logic.UserAvailableToolchainFor(Architecture.ARM64, "/opt/tc", null)).Message);
    }

    [Fact]
    public void MacProjectMainTargetIsNamed()
    {
        var project = new MacPBXProject();
        project.SetMainTargetName("Player");
        Assert.Equal("Player", project.MainTargetName);
    }

    [Theory]
    [InlineData("{}", Mode.OnlyConvert, false)]
    [InlineData("{\"Mode\":\"OnlyCompileThroughNativeProgram\",\"SettingsForConversionAndCompilation\":{}}", Mode.OnlyCompileThroughNativeProgram, true)]
    public void ProgramDataReadsWithItsModeAndSettings(string json, Mode mode, bool settings)
    {
        // Fields are included and enums read by name; an empty object leaves Mode at OnlyConvert
        // and the settings null.
        var data = JsonSerializer.Deserialize<IL2CPPExeBuildProgramData>(json, new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
        Assert.Equal(mode, data.Mode);
        Assert.Equal(settings, data.SettingsForConversionAndCompilation != null);
    }

    [Theory]
    [InlineData("armv7", "21.3.1", OptimizationLevel.O1, true)]
    [InlineData("armv7", "22.0.1", OptimizationLevel.O1, true)]
    [InlineData("armv7", "20.1.1", OptimizationLevel.O3, false)]
    [InlineData("arm64", "21.3.1", OptimizationLevel.O3, false)]
    public void SizeOptimizationRuleHoldsForArmv7WithNdk21OrLater(string arch, string revision, OptimizationLevel release, bool masterLto)
    {
        // ARMv7 with NDK 21 or 22 gets O1 in Release and LTO in Master. ARMv7 with NDK 20, and
        // ARM64, keep O3 without LTO.
        var program = new NativeProgram();
        Android().ApplySettingsValidForAllPrograms(program);
        var tc = Tc(Ndk("n", revision), Arch(arch));
        Assert.Equal(release, program.CompilerSettings().For(new NativeProgramConfiguration(CodeGen.Release, tc), new Compiler()).Optimization);
        Assert.Equal(masterLto, program.CompilerSettings().For(new NativeProgramConfiguration(CodeGen.Master, tc), new Compiler()).LinkTimeOptimization);
    }

    [Theory]
    [InlineData("21.3.6528147", true)]
    [InlineData("21.3.0", true)]
    [InlineData("21.4.7075529", false)]
    [InlineData("22.3.0", false)]
    public void NdkVersionMatchesOnMajorAndMinorOnly(string revision, bool chosen)
    {
        // Only major and minor are compared with 21.3, so 21.3.0 and 21.3.6528147 are chosen, and
        // 21.4 and 22.3 throw.
        Installs(Ndk("n", revision));
        var choose = () => Android().UserAvailableToolchainFor(Architecture.ARM64, null, null);
        if (chosen)
            Assert.Equal(new Version(revision), choose().Sdk.Version);
        else
            Assert.Throws<ToolchainNotFoundException>(choose);
    }
}
