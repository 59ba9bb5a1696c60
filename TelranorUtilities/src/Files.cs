using System;
using System.IO;

namespace Telranor.Utilities
{
    /// <summary>
    /// File and folder helpers that also handle read-only files.
    /// </summary>
    public static class Files
    {
        /// <summary>
        /// The extension may be given with or without its dot.
        /// </summary>
        public static string ChangeExtension(string path, string extension)
        {
            return Path.ChangeExtension(path, extension);
        }

        /// <summary>
        /// True when the folder exists afterwards.
        /// </summary>
        public static bool CreateDirectoryRecursively(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return Directory.Exists(path);
            }
        }

        public static void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Deletes the file even when it is read-only; a missing file is no error.
        /// </summary>
        public static void Delete(string path)
        {
            if (!File.Exists(path))
                return;
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        /// <summary>
        /// Deletes the files of the folder, and with recursive its sub-folders too. A file that
        /// cannot be deleted (in use) is left.
        /// </summary>
        public static void ClearDirectory(string path, bool recursive = false)
        {
            if (!Directory.Exists(path))
                return;
            foreach (var file in Directory.GetFiles(path))
            {
                try
                {
                    Delete(file);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            if (!recursive)
                return;
            foreach (var directory in Directory.GetDirectories(path))
            {
                try
                {
                    DirectoryHelper.DeleteDirectory(directory, true);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// Today's folder under the base folder, named yyyy-MM-dd (not created here).
        /// </summary>
        public static string GetDateDirectory(string baseDirectory)
        {
            return Path.Combine(baseDirectory, DateTime.Now.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// The path itself when no file stands there, else the first free "name (n).ext".
        /// </summary>
        public static string GetUniquePath(string path)
        {
            if (!File.Exists(path))
                return path;
            string directory = Path.GetDirectoryName(path) ?? "";
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(directory, name + " (" + i + ")" + extension);
                if (!File.Exists(candidate))
                    return candidate;
            }
        }
    }
}
