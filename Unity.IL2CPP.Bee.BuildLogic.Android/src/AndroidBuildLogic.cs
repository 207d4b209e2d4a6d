/*
 * Configures how converted managed code is built into native Android libraries and executables
 * with the Clang-based NDK toolchain. The class adds extra runtime sources, and sets compiler
 * flags for every program and precompiled headers and linker options for the generated code. After
 * a build, PostProcessBuiltNativeProgram uses the two private objcopy helpers to split each binary
 * into a stripped copy, a debug copy and a symbol file. UserAvailableToolchainFor picks an
 * installed NDK whose major and minor version match NdkSupportedVersion, and otherwise throws with
 * a report of every candidate it rejected.
 */
using Bee.Core;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using Bee.NativeProgramSupport.Core;
using Bee.Toolchain.Android;
using Bee.Toolchain.GNU;
using Bee.Toolchain.LLVM;
using Bee.Tools;
using NiceIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.BuildLogic.Android
{
    public class AndroidBuildLogic : ClangBasedPlatformBuildLogic
    {
        private const string SystemRequirements =
@"IL2CPP C++ code builder is unable to build C++ code. In order to build C++ code for Android, you must have the following NDK version installed:
 * Android NDK v21d

";
        /// <summary>
        /// Only Major and Minor are compared during NDK selection, so any 21.3.x build matches
        /// while 21.4 or 22.3 is rejected.
        /// </summary>
        private static readonly Version NdkSupportedVersion = Version.Parse("21.3");

        /// <summary>
        /// True only for ARMv7 builds with NDK major version 21 or later; both optimization
        /// settings in ApplySettingsValidForAllPrograms depend on it.
        /// </summary>
        private bool IsCompilerSizeOptimizationBuggy(NativeProgramConfiguration npc)
        {
            return npc.ToolChain.Architecture.IsArmv7 && npc.ToolChain.Sdk.Version.Major >= 21;
        }

        public override Platform Platform => new AndroidPlatform();

        public AndroidBuildLogic(EnvironmentData data) : base(data)
        {
        }

        public override void ConfigureReusableNativePrograms(ReusableNativePrograms reusableNativePrograms)
        {
            reusableNativePrograms.MonoRuntimeDebugger.Sources.Add(ForMyPlatform, $"{MonoSourcesDirectory}/utils/mono-log-android.c");
            reusableNativePrograms.BigLibIL2CPP.Sources.Add(Il2CppDistributionDirectory.Combine("external/xamarin-android").Files(new[] { "c", "cpp" }));
        }

        public override void ApplySettingsValidForAllPrograms(NativeProgram program)
        {
            base.ApplySettingsValidForAllPrograms(program);

            var compilerSettings = program.CompilerSettingsForClang();
            // Applies to every non-Debug build: the ARMv7/NDK 21+ case gets O1, all others get O3.
            compilerSettings.Add(ForMyPlatform, settings => settings.CodeGen != CodeGen.Debug, (configuration, compiler) => compiler.WithOptimizationLevel(IsCompilerSizeOptimizationBuggy(configuration) ? OptimizationLevel.O1 : OptimizationLevel.O3));
            // Only Master builds reach this, and link-time optimization is turned on only when the
            // ARMv7/NDK 21+ predicate holds.
            compilerSettings.Add(ForMyPlatform, settings => settings.CodeGen == CodeGen.Master, (configuration, compiler) => compiler.WithLinkTimeOptimization(IsCompilerSizeOptimizationBuggy(configuration)));

            var androidCompilerSettings = program.CompilerSettingsForAndroid();
            androidCompilerSettings.Add(ForMyPlatform, compiler => compiler.WithThumb(false));
            androidCompilerSettings.Add(ForMyPlatform, compiler => compiler.WithThumb(true),
                BdwgcDirectory.Combine("extra/krait_signal_handler.c") // because this C file needs to be compiled in thumb mode, we need to hook in here after calling WithThumb(false)
                );

            // SSE4.2 is enabled for x64 targets only; other architectures get no SIMD setting
            // here.
            program.CompilerSettings().Add(ForMyPlatform, npc => npc.ToolChain.Architecture.IsX64, compiler => compiler.WithSSE(SIMD.SSE42));
        }

        public override void ConfigureGeneratedCodeProgram(NativeProgram generatedCodeProgram)
        {
            // Gathers the program's sources into a local collection so they can be split by
            // extension; ForAny takes them regardless of their conditions.
            var sources = new CollectionWithConditions<NPath, NativeProgramConfiguration>();
            generatedCodeProgram.Sources.CopyTo(sources);

            var cSources = sources.ForAny().Where(f => f.HasExtension(".c")).ToArray();
            var cppSources = sources.ForAny().Where(f => f.HasExtension(".cpp")).ToArray();

            // Each source gets the precompiled header of its language, and the BigLib or TinyLib
            // condition picks which runtime's pch directory is used.
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfBigLibIl2Cpp, $"{BigLibIl2CppDirectory}/pch/pch-c.h", cSources);
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfBigLibIl2Cpp, $"{BigLibIl2CppDirectory}/pch/pch-cpp.hpp", cppSources);
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfTinyLibIl2Cpp, $"{TinyLibIl2CppDirectory}/pch/pch-c.h", cSources);
            generatedCodeProgram.PerFilePchs.Add(ForMyPlatform, IfTinyLibIl2Cpp, $"{TinyLibIl2CppDirectory}/pch/pch-cpp.hpp", cppSources);

            var ndkRuntimeSettings = generatedCodeProgram.DynamicLinkerSettingsForAndroid();
            ndkRuntimeSettings.Add(ForMyPlatform, settings => settings.WithExportAllDynamicSymbols(true));
            // Calls to sigaction are routed through the linker's symbol-wrapping option.
            ndkRuntimeSettings.Add(ForMyPlatform, s => s.WithWrappedSymbol("sigaction"));

            generatedCodeProgram.Libraries.Add(ForMyPlatform, new SystemLibrary("log"));
            // libatomic is linked only for x86; every architecture gets the log library.
            generatedCodeProgram.Libraries.Add(ForMyPlatform, npc => npc.ToolChain.Architecture.IsX86, new SystemLibrary("atomic"));
        }


        public override BuiltNativeProgram PostProcessBuiltNativeProgram(BuiltNativeProgram builtNativeProgram, CompilationRequestConfiguration config)
        {
            // Hashing the program's paths together with the configuration identifier gives each
            // program and configuration its own objcopy output directory.
            var inputDigest = KnuthHash.Create();
            inputDigest.Add(builtNativeProgram.Paths);
            inputDigest.Add(config.Identifier);
            var outputDir = $"{Backend.Current.ArtifactsPath}/objcopy_{inputDigest.GetStringValue(4)}";

            // Only a DynamicLibrary gets the .so suffix on its debug and symbol files; anything
            // else is treated as an executable.
            var unstrippedTarget = builtNativeProgram is DynamicLibrary;
            // For libfoo.so the debug copy is objcopy_<hash>/libfoo.dbg.so, the symbol file
            // libfoo.sym.so, the stripped binary stripped/libfoo.so and the final binary
            // libfoo.so; an executable named game gives game.dbg and game.sym.
            var debugTarget = CopyTool.Instance().Setup(outputDir + "/" + builtNativeProgram.Path.FileNameWithoutExtension + (unstrippedTarget ? ".dbg.so" : ".dbg"), builtNativeProgram.Path);
            NPath strippedProgram = outputDir + "/stripped/" + builtNativeProgram.Path.FileName;
            // The stripped binary is made from the debug copy: Debug builds keep their symbols,
            // all other code generation modes strip everything.
            strippedProgram = ObjCopy.Setup(config.ToolChain, debugTarget, strippedProgram,
                config.CodeGen == CodeGen.Debug ? StripOptions.KeepSymbols : StripOptions.StripAll);

            NPath symbolTarget = outputDir + "/" + builtNativeProgram.Path.FileNameWithoutExtension + (unstrippedTarget ? ".sym.so" : ".sym");
            // The symbol file is also made from the debug copy, using OnlyKeepDebug and passing
            // --remove-section=.debug_* to objcopy.
            symbolTarget = ObjCopySetupWithRemoveSection(config.ToolChain, debugTarget, symbolTarget, StripOptions.OnlyKeepDebug, ".debug_*");

            NPath wrappedProgram = outputDir + "/" + builtNativeProgram.Path.FileName;
            // Writes the final binary from the stripped one with a GNU debug link to the symbol
            // file; the stripped output goes to its own subdirectory so it does not collide with
            // this file of the same name.
            wrappedProgram = ObjCopySetupWithAddDebugLink(config.ToolChain, strippedProgram, wrappedProgram, symbolTarget);

            BuiltNativeProgram nativeProgram;
            // The result keeps the input's kind and symbol files but points at the debug-linked
            // binary.
            if (unstrippedTarget)
                nativeProgram = new DynamicLibrary(wrappedProgram, symbolFiles: builtNativeProgram.SymbolFiles);
            else
                nativeProgram = new Executable(wrappedProgram, symbolFiles: builtNativeProgram.SymbolFiles);

            // The debug copy and the symbol file are added to the original deployables so they
            // ship next to the binary.
            return nativeProgram
                .WithDeployables(
                    builtNativeProgram.Deployables.Concat(new IDeployable[]
                    {
                        new DeployableFile(debugTarget),
                        new DeployableFile(symbolTarget)
                    }).ToArray());
        }

        public override ToolChain UserAvailableToolchainFor(Architecture architecture, NPath toolChainPath, NPath sysRootPath)
        {
            var locator = AndroidNdk.Locator(architecture);
            AndroidNdk ndk = null;
            if (toolChainPath != null)
            {
                ndk = locator.UseSpecific(toolChainPath);
            }

            // Candidates in order: the locator's user default, then the explicitly given toolchain
            // path, then installed NDKs newest first; nulls and duplicates are dropped, so the
            // earliest entry wins.
            var ndks = locator.SystemInstalledSdks.OrderByDescending(s => s).Prepend(ndk).Where(s => s != null).Prepend(locator.UserDefault).Where(s => s != null).Distinct().ToArray();
            // The first candidate that can build on this host and matches the required major and
            // minor version is chosen.
            var toolchain = ndks.FirstOrDefault(s => s.CanBuild && s.Version.Major == NdkSupportedVersion.Major && s.Version.Minor == NdkSupportedVersion.Minor);

            if (toolchain == null)
            {
                var msg = new StringBuilder(SystemRequirements);
                msg.AppendLine("Unable to detect any compatible Android NDK installation!");
                // Each listed NDK failed either the version check or the host check; no candidate
                // can pass both, or a toolchain would have been found.
                foreach (var installedNdk in ndks)
                {
                    if (installedNdk.Version.Major != NdkSupportedVersion.Major || installedNdk.Version.Minor != NdkSupportedVersion.Minor)
                    {
                        msg.AppendLine($" * Found Android NDK installation at \"{installedNdk.Path}\" (version {installedNdk.Version}) which doesn't match the requirement of version {NdkSupportedVersion}");
                    }
                    else if (!installedNdk.CanBuild)
                    {
                        msg.AppendLine($" * Found Android NDK installation at \"{installedNdk.Path}\" but building is not supported on this host");
                    }
                }
                msg.AppendLine();
                msg.AppendLine("The correct Android NDK can be installed through Unity Hub.");
                msg.AppendLine();

                // The message starts with SystemRequirements, then lists each rejected NDK and
                // ends with an install hint; with no candidates at all, only the general lines
                // remain.
                throw new ToolchainNotFoundException(msg.ToString());
            }

            return new AndroidNdkToolchain(toolchain);
        }

        /// <summary>
        /// Registers an objcopy build action rather than running it. The cast requires the
        /// toolchain's SDK to be an AndroidNdk, and a null sectionName leaves out --remove-section.
        /// </summary>
        private static NPath ObjCopySetupWithRemoveSection(ToolChain toolchain, NPath inputFile, NPath targetFile,
            StripOptions options, string sectionName)
        {
            var ndk = (AndroidNdk)toolchain.Sdk;
            var command = $"{ndk.GNUTools}/objcopy";
            var allinputfiles = new List<NPath>() { inputFile };
            // Arguments follow the order flag, input, output, then the optional section removal,
            // with paths quoted using forward slashes.
            var allActionArguments = new List<string>() { ObjCopy.FlagForOptions(options), inputFile.InQuotes(SlashMode.Forward), targetFile.InQuotes(SlashMode.Forward)};
            if (sectionName != null)
            {
                allActionArguments.Add("--remove-section="+ sectionName );
            }

            Backend.Current.AddAction("NdkObjCopy", new[] { targetFile }, allinputfiles.ToArray(), command.InQuotes(), allActionArguments.ToArray());

            return targetFile;
        }

        /// <summary>
        /// Also registers an objcopy action; the debug file is listed as an input so the debug link
        /// is rebuilt when the symbol file changes.
        /// </summary>
        private static NPath ObjCopySetupWithAddDebugLink(ToolChain toolchain, NPath inputFile, NPath targetFile, NPath debugFile)
        {
            var ndk = (AndroidNdk)toolchain.Sdk;
            var command = $"{ndk.GNUTools}/objcopy";
            var allinputfiles = new List<NPath>() { inputFile, debugFile };
            var allActionArguments = new List<string>() { inputFile.InQuotes(SlashMode.Forward), targetFile.InQuotes(SlashMode.Forward), "--add-gnu-debuglink=" + debugFile.InQuotes(SlashMode.Forward) };

            Backend.Current.AddAction("NdkObjCopy", new[] { targetFile }, allinputfiles.ToArray(), command.InQuotes(), allActionArguments.ToArray());

            return targetFile;
        }
    }
}
