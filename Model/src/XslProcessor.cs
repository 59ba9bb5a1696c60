/*
 * Batch conversion: ProcessBatch saves four process-wide TdrProperties values and calls
 * transformFile for each .tdp file in BatchFolder. In one-file mode it first opens the combined
 * output and writes the header file into it, then writes the footer after the last file.
 * transformFile loads each input into its own FormattedDataModel and transforms it with XsltFile
 * and the three log flags. It then either appends the result to the shared writer or saves a
 * separate output named after the input. A failure in one file is caught inside transformFile, so
 * the loop moves on to the next file. The finally block closes the writer, restores the saved
 * properties and raises the completion handler on every path.
 */
using System;
using System.IO;

using DataTransfer;
using Domain;
using Model;

namespace DataSource
{
    /// <summary>
    /// Runs an XSLT over every .tdp file of a folder: one output file per input, or all outputs
    /// in one file between a header and a footer file. Each step is reported through the
    /// handlers given to the constructor; a null handler is skipped.
    /// </summary>
    public class XslProcessor
    {
        /// <summary>
        /// Each callback may be null, and every call site checks for that before invoking it.
        /// </summary>
        private readonly Action<string> mFileStart;
        private readonly Action<string, int> mFileTransformed;
        private readonly Action<string> mMessage;
        private readonly Action<string, DtoDataRecord> mTransformError;
        private readonly Action mComplete;
        private readonly Action<string, Exception> mException;

        public XslProcessor(Action<string> fileStart, Action<string, int> fileTransformed, Action<string> message,
            Action<string, DtoDataRecord> transformError, Action complete, Action<string, Exception> exception)
        {
            mFileStart = fileStart;
            mFileTransformed = fileTransformed;
            mMessage = message;
            mTransformError = transformError;
            mComplete = complete;
            mException = exception;
        }

        /// <summary>
        /// BatchFolder, BatchOutFolder and XsltFile must be set before ProcessBatch runs, plus
        /// OutputFile in one-file mode or OutputExt otherwise. The header and footer may be left
        /// empty.
        /// </summary>
        public string BatchFolder { get; set; }
        public string BatchOutFolder { get; set; }
        public string OutputExt { get; set; }
        public string OutputFile { get; set; }
        public bool OneFile { get; set; }
        public string OneFileHeader { get; set; }
        public string OneFileFooter { get; set; }
        public string XsltFile { get; set; }
        public bool IncludeMaintenanceLog { get; set; }
        public bool IncludeSystemLog { get; set; }
        public bool IncludeTraceLog { get; set; }

        public void ProcessBatch()
        {
            // Each file's model sets the process-wide TdrProperties of the viewer's file; they are
            // restored when the batch ends.
            TdrProperties.ProcessingModeEnum processingMode = TdrProperties.ProcessingMode;
            TdrProperties.TdrSourceType sourceType = TdrProperties.CurrentSourceType;
            string currentFile = TdrProperties.CurrentFile;
            EventTable eventTable = TdrProperties.EventTable;
            // Stays null in per-file mode. transformFile tests it to choose between appending and
            // saving a file per input.
            StreamWriter oneFileWriter = null;
            try
            {
                if (OneFile)
                {
                    // StreamWriter creates the file or overwrites an existing one. If this throws,
                    // no file is processed, but the finally block still restores the properties
                    // and calls the completion handler.
                    oneFileWriter = new StreamWriter(Path.Combine(BatchOutFolder, OutputFile));
                    appendFile(oneFileWriter, OneFileHeader);
                }

                // Only the top folder is searched, and the files come in whatever order the file
                // system returns them. On Windows a three-letter extension pattern also matches
                // longer extensions that begin with .tdp.
                foreach (string fileName in Directory.GetFiles(BatchFolder, "*.tdp", SearchOption.TopDirectoryOnly))
                {
                    // transformFile catches its own exceptions, so one bad file does not end the
                    // loop.
                    transformFile(fileName, oneFileWriter);
                }

                if (OneFile)
                {
                    // Reached after the loop has visited every file. The loop is cut short only if
                    // an exception escapes transformFile, for example one thrown by a handler
                    // inside its catch block.
                    appendFile(oneFileWriter, OneFileFooter);
                }
            }
            finally
            {
                if (oneFileWriter != null)
                {
                    // Close flushes buffered text to the file. Without it, the combined output
                    // could be left incomplete.
                    oneFileWriter.Close();
                }
                // Restored on every path, even after an exception, so the viewer's file settings
                // survive the batch.
                TdrProperties.ProcessingMode = processingMode;
                TdrProperties.CurrentSourceType = sourceType;
                TdrProperties.CurrentFile = currentFile;
                TdrProperties.EventTable = eventTable;
                if (mComplete != null)
                {
                    // Raised last, after the properties have been put back.
                    mComplete();
                }
            }
        }

        /// <summary>
        /// Loads the file into a model of its own, so the viewer's shared model is left as it is;
        /// ProcessBatch restores the TdrProperties that this model changes.
        /// </summary>
        private void transformFile(string fileName, StreamWriter oneFileWriter)
        {
            try
            {
                if (mFileStart != null)
                {
                    mFileStart(fileName);
                }

                FormattedDataModel model = new FormattedDataModel(false);
                if (mMessage != null)
                {
                    // "obj as string" passes null to the handler when the payload is not a string.
                    model.SubscribeXslTransformEvent(obj => mMessage(obj as string));
                    // The payload is taken as string[] and joined with ": ", so { "Header", "bad
                    // size" } becomes "Header: bad size".
                    model.SubscribeDisplayErrorEvent(obj => mMessage(String.Join(": ", (string[])obj)));
                }

                int errorCount = model.OpenTdpFile(fileName);
                // A negative count marks a file that could not be opened. The exception below is
                // caught at the end of this method and goes to mException, so mFileTransformed is
                // not called for that file.
                if (errorCount < 0)
                {
                    throw new ApplicationException("The file is not a valid TDP file");
                }

                if (oneFileWriter != null)
                {
                    // Outputs of consecutive files are written back to back with nothing between
                    // them.
                    oneFileWriter.Write(model.GetTransformString(XsltFile, IncludeMaintenanceLog, IncludeSystemLog, IncludeTraceLog));
                }
                else
                {
                    // Accepts the extension with or without its dot: "html" and ".html" both give
                    // ".html".
                    string extension = OutputExt.StartsWith(".") ? OutputExt : "." + OutputExt;
                    // The output takes the input's base name, so in.tdp with extension ".html"
                    // becomes in.html inside BatchOutFolder.
                    string outputFile = Path.Combine(BatchOutFolder, Path.GetFileNameWithoutExtension(fileName) + extension);
                    model.SaveTransformFile(outputFile, XsltFile, IncludeMaintenanceLog, IncludeSystemLog, IncludeTraceLog);
                }

                if (mTransformError != null)
                {
                    // Error events are reported only after the output has been written.
                    foreach (DtoDataRecord ddr in model.GetErrorEvents())
                    {
                        mTransformError(fileName, ddr);
                    }
                }
                if (mFileTransformed != null)
                {
                    // errorCount is 0 or more here, because a negative count has already been
                    // turned into an exception.
                    mFileTransformed(fileName, errorCount);
                }
            }
            catch (Exception ex)
            {
                // With no handler set, the exception is dropped and the batch goes on to the next
                // file.
                if (mException != null)
                {
                    mException(fileName, ex);
                }
            }
        }

        private static void appendFile(StreamWriter writer, string fileName)
        {
            // A null or empty file name writes nothing, so the header and footer are optional.
            if (!String.IsNullOrEmpty(fileName))
            {
                // The whole file is read into memory and written out as text.
                writer.Write(File.ReadAllText(fileName));
            }
        }
    }
}
