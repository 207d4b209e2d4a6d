// Stands in for the path library's NPath (namespace NiceIO): only the members that parts 004, 006
// and 008 call, over plain System.IO.
using System;
using System.IO;
using System.Linq;

namespace NiceIO
{
    public enum SlashMode
    {
        Forward,
    }

    public class NPath
    {
        readonly string m_Path;

        public NPath(string path)
        {
            m_Path = path.Replace('\\', '/');
        }

        public static implicit operator NPath(string path) => path == null ? null : new NPath(path);

        public string FileName => Path.GetFileName(m_Path);
        public string FileNameWithoutExtension => Path.GetFileNameWithoutExtension(m_Path);

        public NPath Combine(string relative) => new NPath(m_Path.TrimEnd('/') + "/" + relative);

        public bool HasExtension(string extension) => Path.GetExtension(m_Path).TrimStart('.') == extension.TrimStart('.');

        // The files directly in this directory with one of the extensions; none when it does not exist.
        public NPath[] Files(string[] extensions)
        {
            if (!Directory.Exists(m_Path))
                return new NPath[0];
            return Directory.GetFiles(m_Path).Select(f => new NPath(f)).Where(f => extensions.Any(f.HasExtension)).OrderBy(f => f.m_Path, StringComparer.Ordinal).ToArray();
        }

        public string InQuotes(SlashMode slashMode) => m_Path.InQuotes();

        public override string ToString() => m_Path;
        public override bool Equals(object obj) => obj is NPath other && other.m_Path == m_Path;
        public override int GetHashCode() => m_Path.GetHashCode();
    }

    public static class Extensions
    {
        public static string InQuotes(this string s) => "\"" + s + "\"";
    }
}
