/*
 * Reads whole files, or a byte range of one, into MemoryStreams through a handle opened with the
 * Win32 CreateFile call. CreateFileStream wraps a valid handle in a FileStream and returns null
 * otherwise, and the public readers turn that null into an IOException naming the path. The ranged
 * reader treats a start past the end as a range that wraps around the end of the file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal static partial class AedIO
    {

        /// <summary>
        /// Imports kernel32 CreateFile
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        private static FileStream CreateFileStream(string path, AccessMethod accessMethod)
        {
            SafeFileHandle handle;

            if (accessMethod == AccessMethod.Read)
            {
                handle = CreateFile(path, 0x80000000, 0, IntPtr.Zero, 3, 0x20000000, IntPtr.Zero);
            }
            else
            {
                handle = CreateFile(path, 0x40000000, 0, IntPtr.Zero, 3, 0xA0000000, IntPtr.Zero);
            }

            // Failure to open is reported as null, not as an exception, so callers must check the
            // result.
            if (!handle.IsInvalid)
            {
                return new FileStream(handle, accessMethod == AccessMethod.Read ? FileAccess.Read : FileAccess.Write);
            }
            return null;
        }

        /// <summary>
        /// Reads a file to memory.
        /// </summary>
        /// <param name="file">Full path to file</param>
        public static MemoryStream ReadFromAEDToMemory(string file)
        {

            MemoryStream stream = new MemoryStream();
            using (FileStream fs = AedIO.CreateFileStream(file, AccessMethod.Read))
            {
                if (fs == null)
                    throw new IOException("Unable to open file: " + file);
                byte[] buffer = new byte[4096];// 4K
                int bytesRead = buffer.Length;
                // The loop ends on the first read shorter than 4096 bytes, including a zero-byte
                // read at end of file, and every byte read is copied.
                while (bytesRead == buffer.Length)
                {
                    bytesRead = fs.Read(buffer, 0, buffer.Length);
                    stream.Write(buffer, 0, bytesRead);
                }
            }

            stream.Position = 0;
            return stream;
        }
        public static MemoryStream ReadFromAEDToMemory(string file, long start1, long end1)
        {


            // bytes_used is negative when start1 > end1; that case takes the wrap branch, where
            // the range runs from start1 to the end of the file and then from 0 to end1.
            long bytes_used = end1 - start1;
            long bytesRead = 0;
            long starta = start1;
            long endb = bytes_used;

            long endPosition = endb;
            MemoryStream stream = new MemoryStream();
            using (FileStream fs = AedIO.CreateFileStream(file, AccessMethod.Read))
            {
                if (fs == null)
                    throw new IOException("Unable to open file: " + file);
                fs.Seek(starta, SeekOrigin.Begin);

                byte[] buffer = new byte[4096];// 4K
                int rdRet = buffer.Length;
                if (start1 > end1)
                {
                    // Example: file length 10000, start1 8000 and end1 2000 give endPosition 4000;
                    // 2000 bytes are read from 8000 to the end, then one 4096-byte block from 0,
                    // because reading stops only once end1 is reached or a block comes back short.
                    endPosition = fs.Length - start1 + end1;

                    for (long totalLen = fs.Length; rdRet == buffer.Length && bytesRead < totalLen; bytesRead += rdRet)
                    {
                        rdRet = fs.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, rdRet);
                    }
                    bytesRead = 0;
                    rdRet = buffer.Length;
                    fs.Seek(0, SeekOrigin.Begin);
                    while (rdRet == buffer.Length && bytesRead < end1)
                    {
                        rdRet = fs.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, rdRet);
                        bytesRead += rdRet;
                    }
                }
                else
                {
                    // Whole 4K blocks are copied, so the stream can run up to 4095 bytes past
                    // bytes_used; a range of 0 to 5000 yields 8192 bytes when the file is that
                    // long.
                    while (rdRet == buffer.Length && bytesRead < bytes_used)
                    {
                        rdRet = fs.Read(buffer, 0, buffer.Length);
                        stream.Write(buffer, 0, rdRet);
                        bytesRead += rdRet;
                    }
                }
            }

            // The stream is left at endPosition, the end of the requested range, and not at its
            // start; start1 equal to end1 gives position 0.
            if (endPosition > 0)
                stream.Position = endPosition;
            else
                stream.Position = 0;
            return stream;

        }
    }
}
