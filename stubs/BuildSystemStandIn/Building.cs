// Stands in for the build system's built programs and deployables (Bee.NativeProgramSupport.Building).
using System.Linq;
using NiceIO;

namespace Bee.NativeProgramSupport.Building
{
    public interface IDeployable
    {
        NPath Path { get; }
    }

    public class DeployableFile : IDeployable
    {
        public DeployableFile(NPath path)
        {
            Path = path;
        }

        public NPath Path { get; }
    }

    public abstract class BuiltNativeProgram
    {
        protected BuiltNativeProgram(NPath path, NPath[] symbolFiles)
        {
            Path = path;
            SymbolFiles = symbolFiles ?? new NPath[0];
        }

        public NPath Path { get; }
        public NPath[] SymbolFiles { get; }
        public IDeployable[] Deployables { get; private set; } = new IDeployable[0];
        public NPath[] Paths => SymbolFiles.Prepend(Path).ToArray();

        public BuiltNativeProgram WithDeployables(IDeployable[] deployables)
        {
            var copy = (BuiltNativeProgram)MemberwiseClone();
            copy.Deployables = deployables;
            return copy;
        }
    }

    public class DynamicLibrary : BuiltNativeProgram
    {
        public DynamicLibrary(NPath path, NPath[] symbolFiles = null) : base(path, symbolFiles)
        {
        }
    }

    public class Executable : BuiltNativeProgram
    {
        public Executable(NPath path, NPath[] symbolFiles = null) : base(path, symbolFiles)
        {
        }
    }
}
