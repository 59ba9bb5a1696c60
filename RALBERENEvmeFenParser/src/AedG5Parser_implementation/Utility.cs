/*
 * Provides bit-mask helpers for 16-bit words and zip helpers built on Ionic.Zip. UnzipFile
 * extracts into a temp subfolder named after the archive and rejects entries that would land
 * outside it. ZipFolder writes a folder into a sibling .zip file.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal static class Utility
    {
        // Applies mask and shifts result so that masks only resulting from right bit shift
        public static int ApplyMask(UInt16 num, int mask)
        {
            // Remove unecessary bits and then shift bits our until mask's least significant bit = 1
            int ret = num & mask;

            // This counts the mask's trailing zero bits, stopping at 16. For example, num 0xABCD
            // with mask 0x0F0 keeps 0x0C0, the counter reaches 4, and the result is 0xC. A zero
            // mask gives a counter of 16 and a result of 0.
            int counter = 0;
            for (; counter < 16; counter++)
            {
                if ((mask & 0x01) == 1)
                {
                    break;
                }
                mask = mask >> 1;
            }

            return ret >> counter;
        }

        // Finds the number of digits in a mask
        public static int FindMaskDigits(int mask)
        {
            int counter = 0;
            // This counts consecutive 1 bits starting at bit 0, up to 16. For example, 0x07 gives
            // 3, and 0x0C gives 0 because bit 0 is clear.
            for (; counter < 16; counter++)
            {
                if ((mask & 0x01) != 1)
                {
                    break;
                }
                mask = mask >> 1;
            }

            return counter;
        }

        public static string UnzipFile(string zipPath)
        {
            string destFolder = Path.Combine(SafeFileOperations.DefaultTempFolder, Path.GetFileNameWithoutExtension(zipPath));
            // The trailing separator makes the prefix test match whole folder names, so a sibling
            // folder such as dest2 is not taken as inside dest.
            string destRoot = Path.GetFullPath(destFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(zipPath))
            {
                foreach (Ionic.Zip.ZipEntry e in zip)
                {
                    string targetPath = Path.GetFullPath(Path.Combine(destFolder, e.FileName));
                    // A name whose .. segments resolve outside the folder throws. Entries before
                    // it are already extracted by then, and the case-insensitive comparison
                    // matches Windows paths.
                    if (!targetPath.StartsWith(destRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("Zip entry '" + e.FileName + "' extracts outside the destination folder.");
                    }
                    e.Extract(destFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }
            }
            return destFolder;
        }

        public static string ZipFolder(string folderPath)
        {
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.AddDirectory(folderPath);
                zip.Save(folderPath + ".zip");
                // The archive is written beside the folder, at folderPath plus ".zip", and its
                // Name is read after saving.
                return zip.Name;
            }
        }
    }
}
