// Stands in for the build system's toolchain model (Bee.NativeProgramSupport): architectures,
// platforms, SDKs, toolchains, native program configurations and the code generation modes.
using System;
using NiceIO;

namespace Bee.NativeProgramSupport.Core
{
    public enum CodeGen
    {
        Debug,
        Release,
        Master,
    }
}

namespace Bee.NativeProgramSupport
{
    using Bee.NativeProgramSupport.Core;

    public abstract class Platform
    {
    }

    public sealed class Architecture
    {
        public static readonly Architecture ARMv7 = new Architecture("armv7");
        public static readonly Architecture ARM64 = new Architecture("arm64");
        public static readonly Architecture X86 = new Architecture("x86");
        public static readonly Architecture X64 = new Architecture("x64");

        Architecture(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool IsArmv7 => this == ARMv7;
        public bool IsX86 => this == X86;
        public bool IsX64 => this == X64;
        public override string ToString() => Name;
    }

    public abstract class Sdk
    {
        public abstract NPath Path { get; }
        public abstract Version Version { get; }
        public abstract Platform Platform { get; }
        public abstract NPath BinPath { get; }
    }

    public class ToolChain
    {
        public ToolChain(Sdk sdk, Architecture architecture)
        {
            Sdk = sdk;
            Architecture = architecture;
        }

        public Sdk Sdk { get; }
        public Architecture Architecture { get; }
        public Platform Platform => Sdk.Platform;
    }

    public class ToolchainNotFoundException : Exception
    {
        public ToolchainNotFoundException(string message) : base(message)
        {
        }
    }

    // One configuration a program is built in; TinyLib says whether it links the small runtime.
    public class NativeProgramConfiguration
    {
        public NativeProgramConfiguration(CodeGen codeGen, ToolChain toolChain, bool tinyLib = false)
        {
            CodeGen = codeGen;
            ToolChain = toolChain;
            TinyLib = tinyLib;
        }

        public CodeGen CodeGen { get; }
        public ToolChain ToolChain { get; }
        public bool TinyLib { get; }
    }
}
