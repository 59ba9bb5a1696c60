// Stand-in for the Delimon.Win32.IO long-path library, which no registry serves: the file, folder
// and path members that the program calls, handed on to System.IO.
using System.IO;

namespace Delimon.Win32.IO
{
    /// <summary>
    /// Each member hands its arguments straight to the matching System.IO call, so paths here
    /// follow System.IO's length and format rules rather than the long-path handling that the
    /// library is used for.
    /// </summary>
    public static class Path
    {
        public static string Combine(string path1, string path2) => System.IO.Path.Combine(path1, path2);
        public static string Combine(params string[] paths) => System.IO.Path.Combine(paths);
        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);
        public static string GetExtension(string path) => System.IO.Path.GetExtension(path);
        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);
    }

    public static class File
    {
        public static bool Exists(string path) => System.IO.File.Exists(path);
        public static void Delete(string path) => System.IO.File.Delete(path);
        public static void Copy(string sourceFileName, string destFileName) => System.IO.File.Copy(sourceFileName, destFileName);
        public static void Copy(string sourceFileName, string destFileName, bool overwrite) => System.IO.File.Copy(sourceFileName, destFileName, overwrite);
        public static void Move(string sourceFileName, string destFileName) => System.IO.File.Move(sourceFileName, destFileName);
        public static FileStream Create(string path) => System.IO.File.Create(path);
    }

    public static class Directory
    {
        public static void Delete(string path, bool recursive) => System.IO.Directory.Delete(path, recursive);
        public static DirectoryInfo GetParent(string path)
        {
            var parent = System.IO.Directory.GetParent(path);
            return parent == null ? null : new DirectoryInfo(parent.FullName);
        }
    }

    public class DirectoryInfo
    {
        private readonly System.IO.DirectoryInfo _directoryInfo;
        public DirectoryInfo(string path) { _directoryInfo = new System.IO.DirectoryInfo(path); }
        public string FullName => _directoryInfo.FullName;
        public bool Exists => _directoryInfo.Exists;
    }

    public class FileInfo
    {
        private readonly System.IO.FileInfo _fileInfo;
        public FileInfo(string fileName) { _fileInfo = new System.IO.FileInfo(fileName); }
        public long Length => _fileInfo.Length;
    }
}
