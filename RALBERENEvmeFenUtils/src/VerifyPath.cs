using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Utils
{
    /// <summary>
    /// Static checks that turn a raw path into a full path or throw; ArgumentNullException for
    /// null, not-found exceptions for missing targets.
    /// </summary>
    public class VerifyPath
    {

        /// <summary>
        /// Execution behind all of the Methods in this class.
        /// Takes a path as a string.
        /// Null checks and checks to make sure something has been entered into the string.
        /// Gets the full path, uses String.Empty for the parameter if a parameter isn't entered
        /// </summary>
        /// 
        /// <param name="path"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static string File(string path, string paramName = null)
        {
            // Check for null first
            if (path == null)
            {
                // The parameter name is only passed when the caller supplied one.
                if (paramName == null)
                    throw new ArgumentNullException();
                else
                    throw new ArgumentNullException(paramName);
            }

            // Legit empty path file not found exception
            if (path.Length == 0)
                throw new FileNotFoundException(Resources.FileNotFound);

            // Get the full path.
            string verifiedPath = Path.GetFullPath(path);

            // Check for file existance.
            if (!System.IO.File.Exists(verifiedPath))
                throw new FileNotFoundException(Resources.FileNotFound, verifiedPath);

            // Returned path is absolute, e.g. "data.xml" with current directory C:\app gives
            // C:\app\data.xml.
            return verifiedPath;
        }

        /// <summary>
        /// Execution behind all of the Methods in this class.
        /// Takes a directory as a string.
        /// Null checks and checks to make sure something has been entered into the string.
        /// Uses current directory if the path is empty.
        /// </summary>
        /// 
        /// <param name="path"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string Directory(string path, string parameter = null)
        {
            // Check for null first
            if (path == null)
            {
                // Null is an argument error, unlike the empty string, which means the current
                // directory.
                if (parameter == null)
                    throw new ArgumentNullException();
                else
                    throw new ArgumentNullException(parameter);
            }

            // Allow current working directory
            if (path.Length == 0)
                path = System.IO.Directory.GetCurrentDirectory();

            // Relative input resolves against the current working directory, so results change if
            // that directory changes.
            var verifiedPath = Path.GetFullPath(path);

            // A path naming an existing file fails here, since only directories count.
            if (!System.IO.Directory.Exists(verifiedPath))
                throw new DirectoryNotFoundException(verifiedPath);

            // Always an absolute, existing directory.
            return verifiedPath;
        }

        /// <summary>
        /// Execution behind all of the Methods in this class.
        /// Gets a directory as a string.
        /// Null checks and checks to make sure something has been entered into the string.
        /// Returns current working directory if the path is empty.
        /// </summary>
        /// 
        /// <param name="path"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string ParentDirectory(string path, string parameter = null)
        {
            // Check for null first
            if (path == null)
            {
                // Null throws, while an empty path returns the current directory without an
                // existence check.
                if (parameter == null)
                    throw new ArgumentNullException();
                else
                    throw new ArgumentNullException(parameter);
            }

            // Legit empty path, uses current directory
            if (path.Length == 0)
                return System.IO.Directory.GetCurrentDirectory();

            // Get the full path then the parent. If we aren't following a file path the last subdirectory will be cut.
            var parent = Path.GetDirectoryName(Path.GetFullPath(path));

            // GetDirectoryName returns null for a root such as C:\, and Directory.Exists(null) is
            // false, so a root path throws here with a null name.
            if (!System.IO.Directory.Exists(parent))
                throw new DirectoryNotFoundException(parent);

            // For C:\a\b.txt this gives C:\a; for C:\a\b it also gives C:\a, whether or not b is a
            // folder.
            return parent; 
        }

        /// <summary>
        /// Execution behind all of the Methods in this class.
        /// Gets a file path as a string.
        /// The file path is passed from File
        /// Extension is what will be grabbed.
        /// Gets the full file path, uses String.Empty for the parameter if a parameter isn't entered
        /// </summary>
        /// 
        /// <param name="path"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string Extension(string path, string parameter = null)
        {
            // Null and file existance checks
            File(path, parameter);

            // Gets the extension from it, converting to lower case in case the file in question has not been converted to lower
            string ext = Path.GetExtension(path);
            // A file with no extension yields the empty string, never null. The dot is kept, e.g.
            // "Report.XML" gives ".xml", so lists to compare with must hold lower-case dotted
            // values.
            return !string.IsNullOrEmpty(ext) ? ext.ToLower() : string.Empty;
        }


        /// <summary>
        /// Execution behind all of the Methods in this class.
        /// Gets a file path as a string.
        /// The file path is passed from File
        /// Extension is what will be grabbed.
        /// Verifies the path returned is supported from the list of supportedExtensions passed in
        /// Gets the full file path, uses String.Empty for the parameter if a parameter isn't entered
        /// </summary>
        /// 
        /// <param name="path"></param>
        /// <param name="supportedExtensions"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string Extension(string path, IEnumerable<string> supportedExtensions, string parameter = null)
        {
            // Throws first if the file is missing, before the extension is tested.
            var extension = Extension(path, parameter);
            // A null list throws ArgumentNullException from All; an empty list rejects every
            // extension, since All over nothing is true. Matching is exact and case-sensitive
            // against the lower-cased extension.
            if (string.IsNullOrEmpty(extension) || supportedExtensions.All(ex => ex != extension))
                throw new NotSupportedException(Resources.FileNotSupported);

            return extension;
        }


        /// <summary>
        /// Execution behind all of the Methods in this class.
        /// Gets a file path as a string.
        /// The file path is passed from File
        /// Extension is what will be grabbed.
        /// Verifies the path returned is supported from the list of supportedExtensions passed in
        /// Gets the full file path, uses String.Empty for the parameter if a parameter isn't entered
        /// This is the overload that takes unsupportedExtensions
        /// </summary>
        /// 
        /// <param name="path"></param>
        /// <param name="supportedExtensions"></param>
        /// <param name="unsupportedExtensions"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static string Extension(string path, IEnumerable<string> supportedExtensions, IEnumerable<string> unsupportedExtensions, string parameter = null)
        {
            // The file must exist; no extension check runs before that.
            string extension = Extension(path, parameter);

            // This overload always applies the test for an empty string, the other overloads of extension or if the extension is supported
            if (string.IsNullOrEmpty(extension))
            {
                // A file with no extension is accepted only when no supported list is given; the
                // unsupported list is not consulted for it.
                if(supportedExtensions != null)
                    throw new NotSupportedException(Resources.FileNotSupported);
            }
            else
            {
                // A null supported list allows any extension, unlike the two-argument overload.
                // The supported test runs before the unsupported one, so an extension in both
                // lists is rejected.
                if (supportedExtensions != null && supportedExtensions.All(ex => ex != extension))
                    throw new NotSupportedException(Resources.FileNotSupported);

                // If the extension is in the unsupported list then throw
                if(unsupportedExtensions != null && unsupportedExtensions.Any(ex => ex == extension))
                    throw new NotSupportedException(Resources.FileNotSupported);
            }

            // Lower-cased with the dot, or empty when there is none and supportedExtensions is
            // null.
            return extension;
        }
    }
}
