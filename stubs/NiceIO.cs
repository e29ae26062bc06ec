// Replacement for NiceIO, which no package registry serves: only the NPath members that the
// library and its example call, each doing the real work with System.IO.
using System.IO;
using System.Linq;

namespace NiceIO
{
    public class NPath
    {
        private readonly string _path;

        /// <summary>
        /// Keeps the string exactly as given, while the NiceIO NPath parses it into elements and
        /// normalizes it, dropping "." parts, folding ".." and unifying separators.
        /// </summary>
        public NPath(string path) => _path = path;

        public static implicit operator NPath(string path) => new NPath(path);

        public override string ToString() => _path;

        public string InQuotes() => "\"" + _path + "\"";

        public string FileName => Path.GetFileName(_path);

        /// <summary>Without the dot.</summary>
        public string Extension => Path.GetExtension(_path).TrimStart('.');

        public string[] ReadAllLines() => File.ReadAllLines(_path);

        public void WriteAllLines(string[] lines) => File.WriteAllLines(_path, lines);

        public bool DirectoryExists() => Directory.Exists(_path);

        public NPath[] Files(bool recurse) => Files("*", recurse);

        public NPath[] FilesIfExists(string filter, bool recurse) => DirectoryExists() ? Files(filter, recurse) : new NPath[0];

        private NPath[] Files(string filter, bool recurse) => Directory
            .GetFiles(_path, filter, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
            .Select(file => new NPath(file))
            .ToArray();

        public NPath RelativeTo(NPath basePath) => Path.GetRelativePath(basePath._path, _path);
    }

    public static class Extensions
    {
        public static NPath ToNPath(this string path) => new NPath(path);
    }
}
