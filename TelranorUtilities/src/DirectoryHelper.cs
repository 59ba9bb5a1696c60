using System.IO;

namespace Telranor.Utilities
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Like Directory.Delete, but read-only files inside do not stop it.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            if (!Directory.Exists(path))
                return;
            if (recursive)
            {
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(path, recursive);
        }
    }
}
