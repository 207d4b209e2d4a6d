// Stands in for the build system's backend and small tools: the backend that registers actions
// (Bee.Core), KnuthHash, the host platform, the copy tool (Bee.Tools) and objcopy (Bee.Toolchain.GNU).
// Actions are recorded, never run, so a caller can read them back.
using System;
using System.Collections.Generic;
using Bee.NativeProgramSupport;
using NiceIO;

namespace Bee.Core
{
    public record BackendAction(string Name, NPath[] Targets, NPath[] Inputs, string Command, string[] Arguments);

    public class Backend
    {
        public static Backend Current { get; set; } = new Backend();

        public NPath ArtifactsPath { get; set; } = "artifacts";
        public List<BackendAction> Actions { get; } = new List<BackendAction>();

        public void AddAction(string actionName, NPath[] targetFiles, NPath[] inputs, string executableStringFor, string[] commandLineArguments) =>
            Actions.Add(new BackendAction(actionName, targetFiles, inputs, executableStringFor, commandLineArguments));
    }

    // Knuth's multiplicative string hash over 64 bits.
    public class KnuthHash
    {
        ulong m_Value = 3074457345618258791ul;

        public static KnuthHash Create() => new KnuthHash();

        public void Add(string value)
        {
            foreach (var c in value)
            {
                m_Value += c;
                m_Value *= 3074457345618258799ul;
            }
        }

        public void Add(IEnumerable<NPath> paths)
        {
            foreach (var path in paths)
                Add(path.ToString());
        }

        public string GetStringValue(int length) => m_Value.ToString("x16").Substring(0, length);
    }

    public static class HostPlatform
    {
        public static string Exe => OperatingSystem.IsWindows() ? ".exe" : "";
    }
}

namespace Bee.Tools
{
    using Bee.Core;

    public class CopyTool
    {
        static readonly CopyTool s_Instance = new CopyTool();

        public static CopyTool Instance() => s_Instance;

        public NPath Setup(NPath target, NPath source)
        {
            Backend.Current.AddAction("Copy", new[] { target }, new[] { source }, "cp", new[] { source.InQuotes(SlashMode.Forward), target.InQuotes(SlashMode.Forward) });
            return target;
        }
    }
}

namespace Bee.Toolchain.GNU
{
    using Bee.Core;

    public enum StripOptions
    {
        KeepSymbols,
        StripAll,
        OnlyKeepDebug,
    }

    public static class ObjCopy
    {
        public static string FlagForOptions(StripOptions options) => options switch
        {
            StripOptions.KeepSymbols => "--strip-debug",
            StripOptions.StripAll => "--strip-all",
            _ => "--only-keep-debug",
        };

        // Registers objcopy from the toolchain's SDK bin folder.
        public static NPath Setup(ToolChain toolchain, NPath inputFile, NPath targetFile, StripOptions options)
        {
            Backend.Current.AddAction("ObjCopy", new[] { targetFile }, new[] { inputFile }, $"{toolchain.Sdk.BinPath}/objcopy".InQuotes(),
                new[] { FlagForOptions(options), inputFile.InQuotes(SlashMode.Forward), targetFile.InQuotes(SlashMode.Forward) });
            return targetFile;
        }
    }
}
