using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// Helper class used to make the content of the RALBEREN file anonymous.
    /// </summary>
    public class Anonymize
    {
        /// <summary>
        /// Nodes whose values are cleared for all participants,
        /// so participants can stay anonymous.
        /// </summary>
        private readonly List<string> m_lstAnonymizingNodes = new List<string>
        {
            Name.EvmeFen.XmlNodeMLSEntryUUID,
            Name.EvmeFen.XmlNodeMLSRecordUUID,
            Name.EvmeFen.XmlNodeMLSExternalEventID,
            Name.EvmeFen.XmlNodePatientUUID,
            Name.EvmeFen.XmlNodePatientDOB,
            Name.EvmeFen.XmlNodePatientMedicalRecordNumber,
            Name.EvmeFen.XmlNodePatientEndCareID,
            Name.EvmeFen.XmlNodePatientLastName,
            Name.EvmeFen.XmlNodePatientFirstName,
            Name.EvmeFen.XmlNodePatientMiddleName,
        };

        /// <summary>
        /// Reads <paramref name="inputStream"/> from input stream,
        /// makes all participants anonymous and writes the output file to
        /// <paramref name="outputStream"/>.
        /// </summary>
        /// <param name="inputStream">This stream contains the input zol file which should be anymized.</param>
        /// <param name="outputStream">This stream contains the anonymized zol filedata.</param>
        public void AnonymizeZolFile(Stream inputStream, Stream outputStream)
        {
            // Two temporary files: the first receives the anonymized result, the second holds the
            // input so the path-based overload can read it.
            string zolFilePath = SafeFileOperations.GetTempFileNameWithExtension(Name.ZolParser.ZoleFileExtension);
            string tempZolFile = SafeFileOperations.GetTempFileNameWithExtension(Name.ZolParser.ZoleFileExtension);
            // FileMode.Open requires the file to exist already, which relies on the helper
            // creating it.
            using (var anonymizeOutStream = new FileStream(tempZolFile, FileMode.Open))
            {
                inputStream.CopyTo(anonymizeOutStream);
            }

            AnonymizeZolFile(tempZolFile, zolFilePath);
            using (var anonymizeOutStream = new FileStream(zolFilePath, FileMode.Open))
            {
                anonymizeOutStream.CopyTo(outputStream);
            }

            // Both temporary files go, the copy of the original data among them.
            SafeFileOperations.SilentDelete(tempZolFile);
            SafeFileOperations.SilentDelete(zolFilePath);
        }

        /// <summary>
        /// Reads <paramref name="zolFilePath"/>, makes all participants anonymous and writes the output file to
        /// <paramref name="outputFile"/>.
        /// </summary>
        /// <param name="zolFilePath">This path contains the input zol file which should be anymized.</param>
        /// <param name="outputFile">This path contains the anonymized zol file.</param>
        public void AnonymizeZolFile(string zolFilePath, string outputFile)
        {
            var zolParser = new ZolParser(zolFilePath);
            // The output file is produced from the input database first, then opened with its own
            // parser so its info and defibrillator data can be replaced.
            zolParser.SwitchDatabase(outputFile);

            var anonymectomizedZolParser = new ZolParser(outputFile);
            XElement doc = XElement.Parse(zolParser.Info);
            // Only the info XML is rewritten through the anonymizing filter; the original document
            // is left unchanged.
            anonymectomizedZolParser.Info = AnonymizeXmlInformation(doc).ToString();
            int version = 0;
            int size = 0;
            // The version filled in here picks the parser that understands this defibrillator data
            // format.
            zolParser.GetDefibData(ref version, ref size);
            var data = zolParser.GetDefibData();
            // The cast throws if the factory returns a parser without the extended interface;
            // AnonymizeDefibFile further needs it to implement IAnonymize.
            var parser = (IDefibParserExtended)new ParserFactory().CreateParser(zolFilePath, version);
            string defibFile = AnonymizeDefibFile(data, parser);
            anonymectomizedZolParser.AddDefibData(defibFile);
            // The anonymized device data has been added to the output by now, so its temporary
            // file can go.
            SafeFileOperations.SilentDelete(defibFile);
        }

        /// <summary>
        /// Reads defib data and makes all participants anonymous and writes the output file to
        /// a temporary path, and returns the temporary path.
        /// </summary>
        private string AnonymizeDefibFile(byte[] defibData, IDefibParserExtended parser)
        {
            string filePath = SafeFileOperations.GetTempFileName();
            // File.OpenWrite does not truncate, but a newly obtained temporary file is expected to
            // be empty, so no earlier bytes remain after the written data.
            using (var ms = new MemoryStream(defibData))
            using (var fs = File.OpenWrite(filePath))
            {
                ((IAnonymize)parser).Anonymize(ms, fs);
            }

            return filePath;
        }

        /// <summary>
        /// Filters all nodes in <paramref name="xmlDocument"/> using  m_lstAnonymizingNodes.
        /// </summary>
        private XElement AnonymizeXmlInformation(XElement xmlDocument)
        {
            using (var msIn = new MemoryStream())
            {
                // The tree is saved to a stream and read back node by node so values can be
                // swapped while the structure is copied.
                xmlDocument.Save(msIn);
                msIn.Seek(0, SeekOrigin.Begin);
                using (XmlReader reader = new XmlTextReader(msIn))
                using (var ms = new MemoryStream())
                using (var sw = new StreamWriter(ms))
                using (var writer = new XmlTextWriter(sw))
                {
                    string nodeName = string.Empty;
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            // The name of the last opened element is remembered so the text that
                            // follows can be matched against the anonymizing list.
                            case XmlNodeType.Element: // The node is an element.
                                {
                                    nodeName = reader.LocalName;
                                    writer.WriteStartElement(nodeName);
                                    if (reader.HasAttributes)
                                    {
                                        writer.WriteAttributes(reader, true);
                                    }

                                    // Self-closing elements produce no EndElement node, so they
                                    // must be closed here or the output nesting breaks.
                                    if (reader.IsEmptyElement)
                                    {
                                        writer.WriteEndElement();
                                    }

                                    break;
                                }

                            case XmlNodeType.EndElement:
                                {
                                    writer.WriteEndElement();
                                    break;
                                }

                            case XmlNodeType.Text:
                                {
                                    bool isAnonimizingNode =
                                        m_lstAnonymizingNodes.Contains(nodeName);
                                    // This identifier gets a fresh random GUID rather than an
                                    // empty value, so the field keeps a valid GUID form while no
                                    // longer matching the source.
                                    if (nodeName == Name.EvmeFen.XmlNodeMedicationEventEKUUID)
                                    {
                                        writer.WriteValue(Guid.NewGuid().ToString("D"));
                                    }
                                    else
                                    {
                                        // Listed nodes keep their element but lose their text;
                                        // other text is copied unchanged.
                                        writer.WriteString(isAnonimizingNode ? string.Empty : reader.Value);
                                    }

                                    break;
                                }

                            // Node types not handled here, such as comments, CDATA and processing
                            // instructions, are dropped from the output.
                            case XmlNodeType.Whitespace:
                                {
                                    writer.WriteWhitespace(reader.Value);
                                    break;
                                }
                        }
                    }

                    // Flushing pushes buffered writer output into the memory stream before
                    // rewinding it to be parsed.
                    writer.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    return XElement.Load(ms);
                }
            }
        }
    }
}
