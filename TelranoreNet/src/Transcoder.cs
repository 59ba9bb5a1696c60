/*
 * Runs an ffmpeg executable, found at the path given to the constructor, to convert one file into
 * another, and reports success as a bool. Convert blocks the calling thread until the process
 * exits, with no timeout, and counts only exit code 0 as success. Any exception while starting or
 * waiting is logged and returned as false.
 */
using System;
using System.Diagnostics;
using Delimon.Win32.IO;
using NLog;

namespace Telranor.eNet
{
    class Transcoder
    {
        public delegate void ConversionCompletedHandler(int processId, bool success);

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private string _ffMpegPath;

        public Transcoder(string ffMpegPath)
        {
            _ffMpegPath = ffMpegPath;
        }

        public bool Convert(string inputPath, string outputPath, out int processId, string optionalParameters = "")
        {
            processId = -1;

            // A null or empty path returns false before any process is started.
            if (String.IsNullOrEmpty(inputPath) || String.IsNullOrEmpty(outputPath))
            {
                return false;
            }

            // The extension test ignores case, so ".MP3" qualifies too; an -ar setting already
            // present in the options is left alone.
            if (String.Compare(Path.GetExtension(outputPath), ".mp3", true) == 0 &&
                !optionalParameters.Contains("-ar"))
            {
                optionalParameters += " -ar 22050";
            }

            try
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo(_ffMpegPath);
                // Example: input a.wav, output b.mp3 and no options give: -y -i "a.wav"  -ar 22050
                // "b.mp3". The -y flag lets ffmpeg overwrite an existing output file without
                // asking.
                startInfo.Arguments = String.Format("-y -i \"{0}\" {1} \"{2}\"", inputPath, optionalParameters, outputPath);
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo = startInfo;
                _logger.Log(LogLevel.Info, "Transcode command: {0}", startInfo.Arguments);
                if (process.Start())
                {
                    _logger.Log(LogLevel.Info, "Transcode process started (process id = {0})", process.Id);

                    process.WaitForExit();

                    if (process.ExitCode == 0)
                    {
                        _logger.Log(LogLevel.Info, "Transcode operation successful.");
                        return true;
                    }
                    else
                    {
                        _logger.Log(LogLevel.Error, "Transcode operation error ({0}).", process.ExitCode.ToString());
                        return false;
                    }
                }
                else
                {
                    _logger.Log(LogLevel.Error, "Error starting transcode process");
                    return false;
                }
            }
            catch (Exception exception)
            {
                _logger.Log(LogLevel.Error, "Transcode operation exception ({0}).", exception.Message);
                return false;
            }
        }
    }
}
