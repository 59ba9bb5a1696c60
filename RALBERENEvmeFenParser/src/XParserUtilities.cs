/*
 * Scans a full-disclosure JSON stream in two passes. The first pass reads it as text to find the
 * positions of its last two ']' characters. The second rewinds and parses records, collecting a
 * length for each vital-signs entry of type 552. The result pairs the position of the second-last
 * ']' (or -1) with those lengths in record order. The stream must be seekable, and the
 * StreamReader closes it when its using block ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

// ReSharper disable CheckNamespace
// ReSharper disable InconsistentNaming


namespace RALBEREN.EvmeFen.Parser
{
    public static partial class XParserUtilities
    {
        public static Tuple<long, long[]> AnalyzeAudioDetails(this Stream fullDisclosureJsonStream, Encoding encoding = null)
        {
            // Holds a character count rather than a byte offset, because the counter advances once
            // per char the StreamReader reads. A two-byte UTF-8 letter therefore counts as one.
            var addendum = -1L;
            var audioLengths = new List<long>();
            // These two values track the last two ']' positions. Example: for "[1],[2]" the
            // brackets sit at positions 2 and 6, so addendum becomes 2.
            var previousBracket = -1L;
            var currentBracket = -1L;

            
            using (var textStream = new StreamReader(fullDisclosureJsonStream, encoding ?? Encoding.UTF8))
            {
                int counter = 0; bool exitLoop = false;
                while (!exitLoop)
                {
                    int data = textStream.Peek();
                    
                    if (data == -1) { exitLoop = true; continue; }

                    // Every ']' counts, including any that appear inside JSON string values.
                    if (data == ']')
                    {
                        previousBracket = currentBracket;
                        currentBracket = counter;
                    }

                    textStream.Read(); counter++;
                }
                // With fewer than two ']' characters in the text, addendum stays -1.
                addendum = previousBracket;

                // Seek throws NotSupportedException on a stream that cannot seek. The first
                // StreamReader is not used after this point.
                fullDisclosureJsonStream.Seek(0, SeekOrigin.Begin);

                using (var reader = Reader.Create(fullDisclosureJsonStream, false))
                {
                    // The root check runs before the JSON check, so a stream with the wrong root
                    // reports the root error first.
                    if (reader.Root != FULLDISCLOSURE_PROPERTY)
                    {
                        throw new ArgumentException("Unrecognized root node", "fullDisclosureJsonStream");
                    }
                    else if (!(reader is JsonReader))
                    {
                        throw new ArgumentException("Only JSON Streams are supported", "fullDisclosureJsonStream");
                    }

                    exitLoop = false;
                    while (!exitLoop)
                    {
                        // Each Read call yields one record. A null result, or any result that is
                        // not a ReaderObject, ends the loop.
                        var record = reader.Read() as ReaderObject;

                        if (record == null)
                        {
                            exitLoop = true;
                            continue;
                        }

                        // Only the first key of each record is examined, and records with other
                        // first keys are skipped.
                        var name = record.First().Key;

                        switch (name)
                        {
                            case TYPE_PROPERTY:
                                {
                                    // A record keyed by TYPE_PROPERTY aborts the whole scan, and
                                    // any lengths collected so far are discarded.
                                    throw new ArgumentException("Returned data is for a line-segment and not full-disclosure", "fullDisclosureJsonStream");
                                }

                            case VITALSIGNS_PROPERTY:
                                {

                                    var vitalSignsObject = record.First().Value as ReaderObject;

                                    if (vitalSignsObject != null)
                                    {
                                        if (vitalSignsObject.Value<int>(TYPEID_PROPERTY, true) == 552)
                                        {
                                            ReaderObject readerObject = vitalSignsObject.ValueObject(PROPERTIES_PROPERTY);

                                            int seconds = readerObject.Value<int>(SECONDS_PROPERTY, false);
                                            int milliSeconds = readerObject.Value<int>(MILLI_SECONDS_PROPERTY, false);
                                            // The result is in milliseconds. Example: 12 seconds
                                            // and 345 ms give 12345, and a millisecond value of
                                            // 1500 contributes only 500.
                                            int overallSeconds = (seconds*1000) + (milliSeconds%1000);

                                            audioLengths.Add(overallSeconds);
                                        }
                                    }

                                    break;
                                }
                        }
                    }

                }
            }
            // With no type-552 entries, the bracket position is reported as -1 even when brackets
            // were found.
            if (audioLengths.Count == 0)
            {
                addendum = -1;
            }
            return Tuple.Create(addendum, audioLengths.ToArray());
        }

    }
}   
