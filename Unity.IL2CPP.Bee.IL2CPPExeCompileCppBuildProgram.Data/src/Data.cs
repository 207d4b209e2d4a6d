/*
 * A class with only fields groups a run mode with four settings objects; nothing here sets or
 * checks them, so each object field stays null until assigned.
 */
using Unity.IL2CPP.Api;

namespace Unity.IL2CPP.Bee.IL2CPPExeCompileCppBuildProgram.Data
{
    public class IL2CPPExeBuildProgramData
    {
        /// <summary>
        /// Left unset, this holds the enum's zero value, OnlyConvert, because that is the first
        /// member.
        /// </summary>
        public Mode Mode;
        public EnvironmentData EnvironmentData;
        public CompilationRequest CompilationRequest;
        public ConversionRequest ConversionRequest;
        public SettingsForConversionAndCompilation SettingsForConversionAndCompilation;
    }

    public enum Mode
    {
        OnlyConvert,
        ConvertAndCompileThroughOldBuildcode,
        ConvertAndCompileThroughNativeProgram,
        OnlyCompileThroughNativeProgram,
    }
}
