// Stands in for the converter's API (Unity.IL2CPP.Api): the data its build program is handed.
// Only EnvironmentData carries a field the build logic reads (the converter's distribution folder);
// the requests and settings hold nothing that parts 002 to 008 read.
using Bee.NativeProgramSupport;
using Bee.NativeProgramSupport.Core;

namespace Unity.IL2CPP.Api
{
    public class EnvironmentData
    {
        public string DistributionDirectory;
    }

    public class CompilationRequest
    {
    }

    public class ConversionRequest
    {
    }

    public class SettingsForConversionAndCompilation
    {
    }

    public class CompilationRequestConfiguration : NativeProgramConfiguration
    {
        public CompilationRequestConfiguration(CodeGen codeGen, ToolChain toolChain, bool tinyLib = false) : base(codeGen, toolChain, tinyLib)
        {
        }

        public string Identifier => $"{ToolChain.Architecture}_{CodeGen}{(TinyLib ? "_tiny" : "")}".ToLowerInvariant();
    }
}
