// Stands in for the converter's common base of Clang-based platform build logic
// (Unity.IL2CPP.Bee.BuildLogic) and its reusable runtime programs. The folders it hands to a
// platform are laid out under EnvironmentData.DistributionDirectory; the steps a platform does not
// override do nothing.
using System;
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Building;
using NiceIO;
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.BuildLogic
{
    public class ReusableNativePrograms
    {
        public NativeProgram MonoRuntimeDebugger { get; } = new NativeProgram();
        public NativeProgram BigLibIL2CPP { get; } = new NativeProgram();
    }

    public abstract class ClangBasedPlatformBuildLogic
    {
        readonly NPath m_Root;

        protected ClangBasedPlatformBuildLogic(EnvironmentData data)
        {
            m_Root = data.DistributionDirectory;
        }

        public abstract Platform Platform { get; }

        protected Func<NativeProgramConfiguration, bool> ForMyPlatform => c => c.ToolChain.Platform.GetType() == Platform.GetType();
        protected Func<NativeProgramConfiguration, bool> IfBigLibIl2Cpp => c => !c.TinyLib;
        protected Func<NativeProgramConfiguration, bool> IfTinyLibIl2Cpp => c => c.TinyLib;

        protected NPath Il2CppDistributionDirectory => m_Root;
        protected NPath MonoSourcesDirectory => m_Root.Combine("external/mono");
        protected NPath BdwgcDirectory => m_Root.Combine("external/bdwgc");
        protected NPath BigLibIl2CppDirectory => m_Root.Combine("runtime");
        protected NPath TinyLibIl2CppDirectory => m_Root.Combine("runtime-tiny");

        public virtual void ConfigureReusableNativePrograms(ReusableNativePrograms reusableNativePrograms)
        {
        }

        public virtual void ApplySettingsValidForAllPrograms(NativeProgram program)
        {
        }

        public virtual void ConfigureGeneratedCodeProgram(NativeProgram generatedCodeProgram)
        {
        }

        public virtual BuiltNativeProgram PostProcessBuiltNativeProgram(BuiltNativeProgram builtNativeProgram, CompilationRequestConfiguration config) => builtNativeProgram;

        public abstract ToolChain UserAvailableToolchainFor(Architecture architecture, NPath toolChainPath, NPath sysRootPath);
    }
}
