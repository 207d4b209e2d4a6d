// Stands in for the build system's native program (Bee.NativeProgramSupport): its sources,
// libraries, per-file precompiled headers and settings lists. Each list keeps what it is asked,
// with its conditions, so a caller can read back what applies to a configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using NiceIO;

namespace Bee.NativeProgramSupport
{
    public enum OptimizationLevel
    {
        O1,
        O3,
    }

    public enum SIMD
    {
        SSE42,
    }

    // The one compiler this stand-in knows; every With* returns a changed copy.
    public record Compiler(OptimizationLevel? Optimization = null, bool LinkTimeOptimization = false, bool? Thumb = null, SIMD? Sse = null)
    {
        public Compiler WithOptimizationLevel(OptimizationLevel level) => this with { Optimization = level };
        public Compiler WithLinkTimeOptimization(bool enabled) => this with { LinkTimeOptimization = enabled };
        public Compiler WithThumb(bool enabled) => this with { Thumb = enabled };
        public Compiler WithSSE(SIMD sse) => this with { Sse = sse };
    }

    public record DynamicLinker
    {
        public bool ExportAllDynamicSymbols { get; init; }
        public IReadOnlyList<string> WrappedSymbols { get; init; } = new string[0];
        public DynamicLinker WithExportAllDynamicSymbols(bool enabled) => this with { ExportAllDynamicSymbols = enabled };
        public DynamicLinker WithWrappedSymbol(string symbol) => this with { WrappedSymbols = WrappedSymbols.Append(symbol).ToArray() };
    }

    public class SystemLibrary
    {
        public SystemLibrary(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public override string ToString() => Name;
    }

    public class CollectionWithConditions<T, TConfig>
    {
        public List<(Func<TConfig, bool>[] Conditions, T Value)> Entries { get; } = new List<(Func<TConfig, bool>[], T)>();

        public void Add(params T[] values) => AddAll(new Func<TConfig, bool>[0], values);
        public void Add(Func<TConfig, bool> condition, params T[] values) => AddAll(new[] { condition }, values);
        public void Add(Func<TConfig, bool> condition1, Func<TConfig, bool> condition2, params T[] values) => AddAll(new[] { condition1, condition2 }, values);

        void AddAll(Func<TConfig, bool>[] conditions, T[] values)
        {
            foreach (var value in values)
                Entries.Add((conditions, value));
        }

        public IEnumerable<T> ForAny() => Entries.Select(e => e.Value).Distinct();
        public IEnumerable<T> For(TConfig config) => Entries.Where(e => e.Conditions.All(c => c(config))).Select(e => e.Value);
        public void CopyTo(CollectionWithConditions<T, TConfig> other) => other.Entries.AddRange(Entries);
    }

    // A setting applies to a configuration when all its conditions hold, and to a file when it
    // names no files or names that file; For applies them in the order they were added.
    public class NativeProgramSettings<T>
    {
        public List<(Func<NativeProgramConfiguration, bool>[] Conditions, Func<NativeProgramConfiguration, T, T> Setting, NPath[] Files)> Entries { get; } =
            new List<(Func<NativeProgramConfiguration, bool>[], Func<NativeProgramConfiguration, T, T>, NPath[])>();

        public void Add(Func<NativeProgramConfiguration, bool> condition, Func<T, T> setting, params NPath[] files) =>
            Entries.Add((new[] { condition }, (_, t) => setting(t), files));

        public void Add(Func<NativeProgramConfiguration, bool> condition1, Func<NativeProgramConfiguration, bool> condition2, Func<T, T> setting) =>
            Entries.Add((new[] { condition1, condition2 }, (_, t) => setting(t), new NPath[0]));

        public void Add(Func<NativeProgramConfiguration, bool> condition1, Func<NativeProgramConfiguration, bool> condition2, Func<NativeProgramConfiguration, T, T> setting) =>
            Entries.Add((new[] { condition1, condition2 }, setting, new NPath[0]));

        public T For(NativeProgramConfiguration config, T start, NPath file = null) =>
            Entries.Where(e => e.Conditions.All(c => c(config)) && (e.Files.Length == 0 || e.Files.Contains(file)))
                .Aggregate(start, (value, e) => e.Setting(config, value));
    }

    public class PerFilePchCollection
    {
        public List<(Func<NativeProgramConfiguration, bool>[] Conditions, NPath Pch, NPath[] Files)> Entries { get; } =
            new List<(Func<NativeProgramConfiguration, bool>[], NPath, NPath[])>();

        public void Add(Func<NativeProgramConfiguration, bool> condition1, Func<NativeProgramConfiguration, bool> condition2, NPath pch, params NPath[] files) =>
            Entries.Add((new[] { condition1, condition2 }, pch, files));

        // The header of the last entry that applies to the configuration and names the file.
        public NPath For(NativeProgramConfiguration config, NPath file) =>
            Entries.LastOrDefault(e => e.Conditions.All(c => c(config)) && e.Files.Contains(file)).Pch;
    }

    public class NativeProgram
    {
        readonly NativeProgramSettings<Compiler> m_CompilerSettings = new NativeProgramSettings<Compiler>();

        public CollectionWithConditions<NPath, NativeProgramConfiguration> Sources { get; } = new CollectionWithConditions<NPath, NativeProgramConfiguration>();
        public CollectionWithConditions<SystemLibrary, NativeProgramConfiguration> Libraries { get; } = new CollectionWithConditions<SystemLibrary, NativeProgramConfiguration>();
        public PerFilePchCollection PerFilePchs { get; } = new PerFilePchCollection();
        public NativeProgramSettings<DynamicLinker> DynamicLinkerSettings { get; } = new NativeProgramSettings<DynamicLinker>();

        public NativeProgramSettings<Compiler> CompilerSettings() => m_CompilerSettings;
    }
}
