/*
 * Chooses a defibrillator data parser for a file on disk, first by its extension and, when the
 * extension gives no answer, by examining the leading bytes from a given offset.
 * IdentifyDefibrillatorByBytePattern maps those bytes to a DefibType or throws ParserException for
 * blank or unrecognised data, and CreateParser turns that type into a concrete IDefibParser. For
 * XML-style content, ComputeFileHashCode copies the data to a temporary file and reads its records
 * to decide between M2Parser and VersatileXParser. Constructing the factory runs license
 * validation, while the static identification method needs no instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Parser factory
    /// </summary>
    [ProgId("RALBEREN.EvmeFen.Parser.ParserFactory")]
    [GuidAttribute("E98C1894-D638-41f6-8957-1FB897153954")]
    public class ParserFactory : IParserFactory
    {
        #region - CTors -

        /// <summary>
        /// Each new factory calls ValidateLicense before any parser can be created through it;
        /// nothing is cached, so every construction validates again.
        /// </summary>
        public ParserFactory()
        {
            var licenseHandler = new License.License();
            licenseHandler.ValidateLicense();
        }

        #endregion

        #region - Public Methods -

        /// <summary>
        /// Identifies defibrillator by byte pattern
        /// </summary>
        /// <param name="input"></param>
        /// <returns>identified defibrillator</returns>
        public static DefibType IdentifyDefibrillatorByBytePattern(Stream input)
        {
            // Reads up to 256 bytes from the stream's current position and tests the patterns in a
            // fixed order, so earlier, shorter patterns win: any data whose first byte equals
            // isoUtf8RalberenPattern or isoGzipRalberenPattern is taken as XSeries before any
            // other check. The caller positions the stream, and this method only advances it.
            DefibType result = DefibType.Unknown;

            var isoFirstBytes = new byte[] { 0x01, 0x1A, 0x01, 0x00 };
            var isoUtf8RalberenPattern = new byte[] { 0x3C };
            var isoUtf16ZolllPattern = new byte[] { 0xFF, 0xFE, 0x3C };
            var isoUtf8RalberenBomPattern = new byte[] { 0xEF, 0xBB, 0xBF, 0x3C };
            var isoGzipRalberenPattern = new byte[] { 0x7B };
            var isoUtf16PieContPattern = new byte[] { 0xFF, 0xFE, 0x7B };
            var isoUtf8PieContBomPattern = new byte[] { 0xEF, 0xBB, 0xBF, 0x7B };
            var versatileHeader = new byte[] { 0x13, 0x03, 0x43, 0x49, 0x53, 0x40, 0x16, 0x00 };
            var versatileRalberenPattern = new byte[] { 0x5A, 0x4F, 0x4C, 0x4C };
            var versatileZipPattern = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
            // The buffer always has 256 elements, and bytes the stream does not supply stay zero,
            // so the later checks at offsets 16, 21 to 27 and 255 read them as ordinary data.
            byte[] firstBytes = new byte[256];

            input.Read(firstBytes, 0, 256);

            if (firstBytes.Length >= isoUtf16ZolllPattern.Length && (firstBytes.Take(isoUtf8RalberenPattern.Length).SequenceEqual(isoUtf8RalberenPattern)
                || firstBytes.Take(isoUtf16ZolllPattern.Length).SequenceEqual(isoUtf16ZolllPattern) || firstBytes.Take(isoUtf8RalberenBomPattern.Length).SequenceEqual(isoUtf8RalberenBomPattern)
                || firstBytes.Take(isoGzipRalberenPattern.Length).SequenceEqual(isoGzipRalberenPattern) || firstBytes.Take(isoUtf16PieContPattern.Length).SequenceEqual(isoUtf16PieContPattern)
                || firstBytes.Take(isoUtf8PieContBomPattern.Length).SequenceEqual(isoUtf8PieContBomPattern)))
            {
                result = DefibType.XSeries;
            }
            else
            {
                // Reached only when no XSeries pattern matched; for example a stream starting 0x01
                // 0x1A 0x01 0x00 fails every XSeries test because its first byte is 0x01, then
                // matches here as RSeries.
                if (firstBytes.Length >= isoFirstBytes.Length &&
                    firstBytes.Take(isoFirstBytes.Length).SequenceEqual(isoFirstBytes))
                {
                    result = DefibType.RSeries;
                }
                else
                {
                    // A leading versatileZipPattern selects AedG5 before the versatile header is
                    // examined.
                    if (firstBytes.Length >= versatileZipPattern.Length &&
                        firstBytes.Take(versatileZipPattern.Length).SequenceEqual(versatileZipPattern))
                    {
                        result = DefibType.AedG5;
                    }
                    else
                    {
                        // Copying the input's first two bytes into the template means the 8-byte
                        // comparison below only constrains bytes 2 to 7; the first two bytes may
                        // take any value.
                        versatileHeader[0] = firstBytes[0];
                        versatileHeader[1] = firstBytes[1];

                        // Both sides of each comparison go through BitConverter with the same byte
                        // order, so the checks amount to byte-for-byte equality: input bytes 0 to
                        // 7 against the adjusted header and bytes 16 to 19 against
                        // versatileRalberenPattern.
                        var versatileIndentifier = BitConverter.ToInt64(versatileHeader, 0);
                        var versatileContentLength = BitConverter.ToInt32(versatileRalberenPattern, 0);

                        if (versatileIndentifier != BitConverter.ToInt64(firstBytes, 0) ||
                            versatileContentLength != BitConverter.ToInt32(firstBytes, 16))
                        {
                            // When the first eight bytes are all 0xFF, ToInt64 yields -1 and the
                            // data is reported as a blank card rather than an unknown format.
                            if (-1 == BitConverter.ToInt64(firstBytes, 0))
                            {
                                throw new ParserException(Resources.BlankCard, ExceptionCode.BlankCard);
                            }

                            throw new ParserException(Resources.UnknownDataFormat, ExceptionCode.UnknownDataFormat);
                        }

                        // With the header accepted, the seven bytes at offsets 21 to 27 hold a tag
                        // compared character by character; each branch tests one literal tag and
                        // the first match decides the type.
                        if (firstBytes[21] == 'P' && firstBytes[22] == 'D' && firstBytes[23] == ' ' &&
                            firstBytes[24] == '1' && firstBytes[25] == '6' && firstBytes[26] == '0' && firstBytes[27] == '0')
                        {
                            result = DefibType.Pd1600;
                        }
                        else if (firstBytes[21] == 'R' && firstBytes[22] == 'E' && firstBytes[23] == 'V' && firstBytes[24] == 'I' && firstBytes[25] == 'V' && firstBytes[26] == 'E' && firstBytes[27] == 'R')
                        {
                            result = DefibType.MSeries;
                        }
                        else if (firstBytes[21] == 'A' && firstBytes[22] == 'E' && firstBytes[23] == 'D' && firstBytes[24] == 'P' && firstBytes[25] == 'L' && firstBytes[26] == 'U' && firstBytes[27] == 'S')
                        {
                            result = DefibType.AedPlus;
                        }
                        else if (firstBytes[21] == 'A' && firstBytes[22] == 'E' && firstBytes[23] == 'D' && firstBytes[24] == ' ' && firstBytes[25] == 'P' && firstBytes[26] == 'R' && firstBytes[27] == 'O')
                        {
                            result = DefibType.AedPro;
                        }
                        else if (firstBytes[21] == 'A' && firstBytes[22] == 'E' && firstBytes[23] == 'D' && firstBytes[24] == 'S' && firstBytes[25] == 'T' && firstBytes[26] == 'A' && firstBytes[27] == 'R')
                        {
                            result = DefibType.Aed3;
                        }
                        else if (firstBytes[21] == 'E' && firstBytes[22] == 'S' && firstBytes[23] == 'E' && firstBytes[24] == 'R' && firstBytes[25] == 'I' && firstBytes[26] == 'E' && firstBytes[27] == 'S')
                        {
                            result = DefibType.ESeries;
                        }
                        else
                        {
                            // No tag matched, so byte 255 decides: 0xFF means a blank card, any
                            // value other than 0x01 means non-incident data, and 0x01 leaves the
                            // result Unknown, which CreateParser turns into an
                            // UnknownDefibrillator exception.
                            if (firstBytes[255] != 0x01)
                            {
                                if (firstBytes[255] == 0xFF)
                                {
                                    throw new ParserException(Resources.BlankCard, ExceptionCode.BlankCard);
                                }

                                throw new ParserException(Resources.NotIncidentData, ExceptionCode.NotIncidentData);
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        public IDefibParser CreateParser(string imagePath)
        {
            // Rejects null here, then delegates with a data offset of zero so the file is examined
            // from its first byte.
            if (imagePath == null)
            {
                throw new ArgumentNullException(nameof(imagePath));
            }

            return CreateParser(imagePath, 0);
        }

        public IDefibParser CreateParser(string imagePath, int dataStart)
        {
            // Extension-based selection runs first; result stays null for any other extension,
            // including files without one, which sends them to byte inspection below.
            VerifyPath.File(imagePath, nameof(imagePath));

            IDefibParser result = null;

            // A null extension is mapped to an empty string, and ToLower makes the match
            // case-insensitive, so ".LIF" and ".lif" both pick RParser.
            switch ((Path.GetExtension(imagePath) ?? string.Empty).ToLower())
            {
                case ".lif":
                    result = new RParser();
                    break;

                // Both extensions share one rule: a file name starting with "FIL" (case-sensitive)
                // gets EParser, any other name MParser.
                case ".mdtx":
                case ".mac":
                    // may throw exception
                    result = Path.GetFileName(imagePath)?.StartsWith("FIL") == true ? (IDefibParser)new EParser() : new MParser();
                    break;

                case ".xml":
                    // Passing false means a failure to copy or open the file yields Unknown, so an
                    // unreadable .xml file ends in an UnknownDefibrillator exception instead of
                    // falling back to VersatileXParser.
                    var underlying = ComputeFileHashCode(imagePath, dataStart, false);
                    if (underlying == DefibType.Unknown)
                    {
                        throw new ParserException(Resources.UnknownDefibrillator, ExceptionCode.UnknownDefibrillator);
                    }

                    result = underlying == DefibType.M2 ? (IDefibParser)new M2Parser() : new VersatileXParser();
                    break;

                case ".aed-ecg":
                    result = new AedG5Parser();
                    break;
            }

            if (result == null)
            {
                using (var input = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                {
                    // Inspection starts at dataStart, so bytes before the data block are skipped;
                    // the same offset is passed on to ComputeFileHashCode.
                    input.Seek(dataStart, SeekOrigin.Begin);

                    var id = IdentifyDefibrillatorByBytePattern(input);

                    if (id == DefibType.Unknown)
                    {
                        throw new ParserException(Resources.UnknownDefibrillator, ExceptionCode.UnknownDefibrillator);
                    }

                    // Every non-Unknown value IdentifyDefibrillatorByBytePattern can return has a
                    // case here, so result is set whenever no exception was thrown.
                    switch (id)
                    {
                        case DefibType.Pd1600:
                            result = new PdParser();
                            break;

                        case DefibType.MSeries:
                            result = new MParser();
                            break;

                        case DefibType.AedPlus:
                            result = new AedPlusParser();
                            break;

                        case DefibType.AedPro:
                            result = new AedProParser();
                            break;

                        case DefibType.Aed3:
                            result = new Aed3Parser();
                            break;

                        case DefibType.ESeries:
                            result = new EParser();
                            break;

                        case DefibType.RSeries:
                            result = new RParser();
                            break;

                        case DefibType.XSeries:
                        case DefibType.PropaqMd:
                        case DefibType.PropaqM:
                        case DefibType.PropaqLt:
                            // Passing true makes any failure to copy or open the file fall back to
                            // XSeries, so byte-identified XSeries data still gets
                            // VersatileXParser; only an underlying value of 3 yields M2Parser. The
                            // file is reopened by path while this stream is still open.
                            var underlying = ComputeFileHashCode(imagePath, dataStart, true);
                            if (underlying == DefibType.M2)
                            {
                                result = new M2Parser();
                            }
                            else
                            {
                                result = new VersatileXParser();
                            }
                            break;

                        case DefibType.AedG5:
                            result = new AedG5Parser();
                            break;
                    }

                    input.Close();
                }
            }
            
            return result;
        }

        /// <summary>
        /// The getter always returns true and the setter discards its value, so this property has
        /// no effect on which parser CreateParser chooses.
        /// </summary>
        [Obsolete]
        public static bool UseVersatileParser
        {
            get => true;
            set { }
        }

        #region - Versatile parser -

        /// <summary>
        /// Decides which versatile parser fits by scanning the file's records for a "complex-data"
        /// entry and reading its "underlying-System" value: 3 yields M2, any other value or no such
        /// entry yields XSeries. Failures before reading begins yield XSeries or Unknown depending
        /// on bytestreamHasXmlHeader, and failures while reading always yield XSeries.
        /// </summary>
        private static DefibType ComputeFileHashCode(string filePath, int dataStart, bool bytestreamHasXmlHeader)
        {
            DefibType result = DefibType.Unknown;
            int underlyingXsys = -1;
            string tempFilePath = filePath;
            var tempFiles = new System.Collections.Generic.List<string>();

            try
            {
                int imageLength = (int)(new FileInfo(filePath)).Length;

                // A zero or negative dataStart becomes 0, so the copy then begins at the file's
                // first byte.
                var bytestreamStart = dataStart > 0 ? dataStart : 0;

                // Works on a temporary copy starting at bytestreamStart; the path is recorded only
                // after the copy returns, so the finally block deletes exactly the copies that
                // were made.
                tempFilePath = SafeFileOperations.SafeCopyPartial(
                    filePath,
                    Path.GetFileName(filePath),
                    SafeFileOperations.DefaultTempFolder,
                    bytestreamStart,
                    imageLength);
                tempFiles.Add(tempFilePath);

                using (var reader = Reader.Create(tempFilePath, false))
                {
                    try
                    {
                        var ioQueue = new System.Collections.Generic.Queue<object>();
                        _ = reader.Input;

                        var item = reader.Read();

                        // Scanning proceeds if the first read produced an item, or if it produced
                        // none but the reader's Root equals the expected root marker; otherwise
                        // result stays Unknown.
                        if (item != null || reader.Root == "!ZOLLmedical")
                        {
                            ioQueue.Enqueue(item);
                            // The queue never holds more than one item: each pass dequeues the
                            // current item and reads at most one more, so this is a sequential
                            // scan that ends at the first "complex-data" record or when Read
                            // returns null.
                            while (ioQueue.Any())
                            {
                                var record = ioQueue.Dequeue() as ReaderObject;
                                if (record != null)
                                {
                                    // Only the first key of each record is inspected; records
                                    // whose first key differs are skipped.
                                    var name = record.First().Key;
                                    var content = record.First().Value as ReaderObject;
                                    if (name == "complex-data")
                                    {
                                        underlyingXsys = content.Value<int>("underlying-System", false);
                                        break;
                                    }
                                }

                                item = reader.Read();
                                if (item != null)
                                {
                                    ioQueue.Enqueue(item);
                                }
                            }

                            // underlyingXsys keeps its initial -1 when no "complex-data" record
                            // was found, which falls into the XSeries branch.
                            if (underlyingXsys == 3)
                            {
                                result = DefibType.M2;
                            }
                            else
                            {
                                result = DefibType.XSeries;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        result = DefibType.XSeries;
                    }
                }
            }
            catch (Exception)
            {
                result = bytestreamHasXmlHeader ? DefibType.XSeries : DefibType.Unknown;
            }
            finally
            {
                // Runs whether or not reading succeeded, removing the temporary copy made in
                // DefaultTempFolder so repeated calls do not leave copies behind.
                tempFiles.ForEach(SafeFileOperations.SilentDelete);
            }

            return result;
        }

        #endregion
    }
}
