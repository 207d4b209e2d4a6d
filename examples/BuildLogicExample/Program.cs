// Does the build system's part for parts 002, 004, 006 and 008 and no more: reads the build
// program data from a JSON file (data.json beside the program, or the first argument), hands its
// EnvironmentData to the Android and tvOS build logic, calls their overrides on stand-in programs
// and configurations, names the Mac Xcode project's main target, and prints what came back.
// Android NDKs are found in the folders that ANDROID_NDK_INSTALLS lists (see the README).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using Bee.NativeProgramSupport.Core;
using Bee.Toolchain.TvOS;
using MacStandalonePlayerBuildProgram;
using Unity.IL2CPP.Api;
using Unity.IL2CPP.Bee.BuildLogic;
using Unity.IL2CPP.Bee.BuildLogic.Android;
using Unity.IL2CPP.Bee.BuildLogic.iOS;
using Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.Data;

// With no argument the data file is looked for beside the built program, not in the working
// directory.
var file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data.json");
// IncludeFields lets public fields of the data classes be filled as well as properties, and the
// converter lets enums appear in the JSON by name.
var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
var data = JsonSerializer.Deserialize<IL2CPPExeBuildProgramData>(File.ReadAllText(file), options);
Console.WriteLine($"Data: mode {data.Mode}, distribution {data.EnvironmentData.DistributionDirectory}, " +
    $"conversion/compilation settings {(data.SettingsForConversionAndCompilation != null ? "present" : "absent")}");

var android = new AndroidBuildLogic(data.EnvironmentData);
var reusable = new ReusableNativePrograms();
// The Android logic fills the reusable programs it configures; only the MonoRuntimeDebugger and
// BigLibIL2CPP sources are printed.
android.ConfigureReusableNativePrograms(reusable);
Console.WriteLine($"Android debugger sources: {string.Join(", ", reusable.MonoRuntimeDebugger.Sources.ForAny())}");
Console.WriteLine($"Android runtime sources: {string.Join(", ", reusable.BigLibIL2CPP.Sources.ForAny())}");

var program = new NativeProgram();
program.Sources.Add("generated/code.c", "generated/code.cpp");
android.ApplySettingsValidForAllPrograms(program);
android.ConfigureGeneratedCodeProgram(program);
// Collects every file that some compiler settings entry targets, once each, so the per-file
// settings below are printed once per file and code generation.
var perFile = program.CompilerSettings().Entries.SelectMany(e => e.Files).Distinct().ToArray();

// A ToolchainNotFoundException anywhere in the Android part ends that part at once, skipping the
// remaining architectures and the post-processing, while the tvOS part still runs.
try
{
    foreach (var arch in new[] { Architecture.ARMv7, Architecture.ARM64, Architecture.X86, Architecture.X64 })
    {
        // With no toolchain or sysroot path given, the build logic has to find an NDK itself; the
        // catch below handles the case where none is found.
        var toolchain = android.UserAvailableToolchainFor(arch, null, null);
        Console.WriteLine($"Android {arch}: NDK {toolchain.Sdk.Path} version {toolchain.Sdk.Version}");
        // Four architectures times three code generations gives twelve whole-program lines, each
        // followed by one line per file in perFile.
        foreach (var codeGen in new[] { CodeGen.Debug, CodeGen.Release, CodeGen.Master })
        {
            var config = new NativeProgramConfiguration(codeGen, toolchain);
            Console.WriteLine($"  {codeGen}: {program.CompilerSettings().For(config, new Compiler())}");
            foreach (var f in perFile)
                Console.WriteLine($"  {codeGen} {f.FileName}: {program.CompilerSettings().For(config, new Compiler(), f)}");
        }
        var release = new NativeProgramConfiguration(CodeGen.Release, toolchain);
        // The same Release configuration with tinyLib set, so each source's precompiled header can
        // be compared between the full and the tiny runtime.
        var tiny = new NativeProgramConfiguration(CodeGen.Release, toolchain, tinyLib: true);
        // Linker settings and libraries are shown for Release only.
        var linker = program.DynamicLinkerSettings.For(release, new DynamicLinker());
        Console.WriteLine($"  linker: export all symbols {linker.ExportAllDynamicSymbols}, wrapped {string.Join(", ", linker.WrappedSymbols)}; libraries {string.Join(", ", program.Libraries.For(release))}");
        foreach (var source in program.Sources.ForAny())
            Console.WriteLine($"  pch for {source}: {program.PerFilePchs.For(release, source)} (tiny runtime: {program.PerFilePchs.For(tiny, source)})");
    }

    var arm64 = android.UserAvailableToolchainFor(Architecture.ARM64, null, null);
    // Two cases: a dynamic library in Debug and an executable in Master, both with the ARM64
    // toolchain.
    foreach (var (built, codeGen) in new (BuiltNativeProgram, CodeGen)[] { (new DynamicLibrary("build/libgame.so"), CodeGen.Debug), (new Executable("build/game"), CodeGen.Master) })
    {
        // A fresh Backend before each call, so the actions printed below hold nothing from the
        // previous case.
        Backend.Current = new Backend();
        var result = android.PostProcessBuiltNativeProgram(built, new CompilationRequestConfiguration(codeGen, arm64));
        Console.WriteLine($"Post-processed {built.Path} ({codeGen}) into {result.GetType().Name} {result.Path}");
        foreach (var action in Backend.Current.Actions)
            Console.WriteLine($"  {action.Name}: {action.Command} {string.Join(" ", action.Arguments)}");
        Console.WriteLine($"  deployables: {string.Join(", ", result.Deployables.Select(d => d.Path))}");
    }
}
catch (ToolchainNotFoundException e)
{
    Console.WriteLine($"Android NDK not chosen: {e.Message}");
}

var tv = new AppleTVBuildLogic(data.EnvironmentData);
// Explicit toolchain and sysroot paths; the casts assume the tvOS logic returns an
// AppleTvToolchain with an AppleTvSdk and throw InvalidCastException otherwise.
var custom = (AppleTvToolchain)tv.UserAvailableToolchainFor(Architecture.ARM64, "/opt/tvos/toolchain", "/opt/tvos/sysroot");
var sdk = (AppleTvSdk)custom.Sdk;
Console.WriteLine($"tvOS ({tv.Platform.GetType().Name}) with given toolchain: compiler {sdk.CppCompilerPath}, static linker {sdk.StaticLinkerPath}, " +
    $"dynamic linker {sdk.DynamicLinkerPath}, sysroot {sdk.SysRoot}, platform {sdk.Platform.GetType().Name}, version {custom.TargetVersion}");
try
{
    // Without paths the tvOS logic must find an installed Xcode itself; failing that, the catch
    // below reports it.
    var found = (AppleTvSdk)tv.UserAvailableToolchainFor(Architecture.ARM64, null, null).Sdk;
    Console.WriteLine($"tvOS found: Xcode {found.Xcode.Path}, SDK {found.SysRoot} {found.Version}");
}
catch (ToolchainNotFoundException e)
{
    Console.WriteLine($"tvOS without a toolchain: {e.Message}");
}

var project = new MacPBXProject();
project.SetMainTargetName("Player");
Console.WriteLine($"Mac Xcode project main target: {project.MainTargetName}");
