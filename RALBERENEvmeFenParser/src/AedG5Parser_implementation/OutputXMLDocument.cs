/*
 * Reads a signed XML export into memory and turns its summary, configuration and rescue index into
 * model objects, decoding each rescue's samples, events and annotation blocks from a raw file in
 * the same folder. ToAEDData, ToAEDConfig and ToRescues2 each register a schema prefix in the
 * shared namespace manager and set schemaPrefix before they query. ToRescues2 walks the rescue
 * index from the highest record number down, and ReadRescueNODE loads each rescue's byte slice and
 * picks the format 3 or format 4 decoder. Each decoder reads sample and control words first, then
 * pairs 64-byte annotation blocks with markers and fills config and summary from them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Linq;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    /// <summary>
    /// Wraps one signed XML export file and turns its summary, configuration and rescue index into
    /// model objects. Rescue records are decoded from the raw binary file that sits in the same
    /// folder.
    /// </summary>
    internal class OutputXMLDocument
    {
        /// <summary>
        /// Loaded once in the constructor. Every To... method reads from this same document.
        /// </summary>
        public XmlDocument Doc;
        /// <summary>
        /// One namespace manager is shared by all readers. Each To... call adds its own schema
        /// prefix to it, so the prefixes build up over the object's life.
        /// </summary>
        private XmlNamespaceManager nsmgr;
        /// <summary>
        /// Prefix for the signed-XML wrapper namespace. It is set once and used to unwrap the
        /// payload in every To... method.
        /// </summary>
        string prefix;
        /// <summary>
        /// Set by whichever To... method ran last. Every XPath query in the rescue helpers uses it,
        /// so ToRescues2 must set it before any rescue node is read.
        /// </summary>
        string schemaPrefix;
        /// <summary>
        /// Kept so the rescue raw file can be found in the same folder as this XML.
        /// </summary>
        FileInfo dataFile;
        /// <summary>
        /// Cleared for each rescue in ReadRescueNODE and set by CheckLastWord when a continuation
        /// word lacks its top bit. Once set, the decode loops stop and the annotation pass is
        /// skipped for that rescue.
        /// </summary>
        bool missing = false;

        /// <summary>
        /// loads xml doc
        /// </summary>
        /// <param name="xmlFile">xml file to be imported</param>
        public OutputXMLDocument(string xmlFile)
        {
            // FileInfo only records the path here. The file is actually read through AedIO on the
            // next line.
            dataFile = new FileInfo(xmlFile);
            // The whole file is read into memory first, so the XmlReader parses a stream and never
            // holds the file open.
            using (System.IO.MemoryStream ms = AedIO.ReadFromAEDToMemory(xmlFile))
            {
                // The reader is disposed before the memory stream because of how the using blocks
                // nest. Load builds the whole node tree inside Doc, so neither the reader nor the
                // stream is needed once Load returns.
                using (System.Xml.XmlReader xread = System.Xml.XmlReader.Create(ms))
                {
                    // Doc is only assigned here, so a failure inside Load or ReadFromAEDToMemory
                    // leaves the object unbuilt, and none of the To... methods can run.
                    this.Doc = new XmlDocument();
                    // load the specified xml data file
                    this.Doc.Load(xread);
                    // The manager must be built on this document's NameTable, or prefixed XPath
                    // lookups against Doc will not match.
                    this.nsmgr = new XmlNamespaceManager(this.Doc.NameTable);
                    // prefix and its namespace are bound once, and every later UnWrapSignedXML2
                    // call passes this same pair with the shared manager. Both must stay set for
                    // the life of the object.
                    this.prefix = Key.REF;
                    this.nsmgr.AddNamespace(this.prefix, Resource_EN.XmlG5Schema);
                }
            }
        }

        /// <summary>
        /// Every payload word inside a generic sub-annotation must have bit 15 set. A word without
        /// it means the packet is cut short. For example, 0x8012 passes and 0x0012 fails.
        /// </summary>
        private bool CheckLastWord(UInt16 word)
        {
            // Shifting right by 15 leaves only the top bit of the 16-bit word, so the test passes
            // for 0x8000 to 0xFFFF and fails for 0x0000 to 0x7FFF.
            if (((word >> 15) & 1) == 1)
            {
                return true;
            }
            else
            {
                // This is a side effect, not only a result. A single bad word marks the whole
                // rescue as unreadable once the current word finishes.
                missing = true;
                return false;
            }
        }

        /// <summary>
        /// Matches a four-digit hex data id against a data sub-annotation definition. The leading
        /// hex digit must match first. Then the id's digits, with the widest mask's digit count
        /// removed from the end, must equal the same leading part of HexId after its "0x".
        /// </summary>
        private bool CheckDataEyeCatcher(String str, ResFormatECG_DataSubAnn eyeCatcher)
        {

            // HexId carries a "0x" prefix, so index 2 is its first hex digit. The id string has no
            // prefix, so index 0 is its first digit.
            if (eyeCatcher.HexId.Substring(2, 1) == str.Substring(0, 1))
            {
                // temp ends as the digit count of the widest mask, with "0x" not counted.
                int temp = 0;
                // A mask's length minus 2 is taken as its hex digit count. A mask such as "0x0FFF"
                // therefore counts as 4 digits, even though its leading digit is zero.
                foreach (String msk in eyeCatcher.MaskValue)
                {
                    // Only a wider mask can raise temp, so the order of MaskValue entries does not
                    // matter.
                    if (temp < msk.Count() - 2)
                    {
                        // Substring(2, Count - 2) has the same length as the figure tested just
                        // above, so temp becomes exactly that digit count.
                        temp = msk.Substring(2, msk.Count() - 2).Count();
                    }
                }
                // Example: HexId "0x3A00", mask "0xFF", id "3A12". temp is 2, so "3A" is compared
                // with "3A" and the id matches whatever its low byte holds.
                if (str.Substring(0, str.Count() - temp) == eyeCatcher.HexId.Substring(2, eyeCatcher.HexId.Count() - temp - 2))
                {
                    // A mask as wide as the id leaves two empty strings to compare. In that case
                    // only the leading digit decides the match.
                    return true;
                }
            }
            // Reached when the leading digit differs or the trimmed prefixes differ. The caller
            // then moves on to the next definition.
            return false;
        }

        /// <summary>
        /// Copies snapshot values onto the configuration fields in the order of
        /// Globals.ConfigKeysList. A null list leaves every field as it was.
        /// </summary>
        private static void PopulateConfigData(XMLFieldData configData, List<String> configList)
        {
            // index counts the values already taken from configList. A list shorter than the
            // number of keys found in configData makes configList[index] throw.
            int index = 0;
            if (configList != null)
            {
                // Positions in configList line up with the keys that exist in configData, not with
                // all keys. index only advances when a field was found, so a missing key does not
                // shift the later values.
                foreach (String configKey in Globals.ConfigKeysList)
                {
                    // A null result skips this key without using up a value from configList.
                    XMLField field = configData.Get(configKey);
                    if (field != null)
                    {
                        // Value is written before the time-zone check, so the conversion below
                        // reads the raw snapshot text straight back from the field.
                        field.Value = configList[index];
                        // Only the time-zone key is converted. Every other key keeps the snapshot
                        // text exactly as it came from the list.
                        if (field.Key == NonTranslatedResources.ConfigTimeZone)
                        {
                            // The time-zone value is stored in an encoded form and is converted to
                            // hours before it is stored. A value that is not an integer throws
                            // here, and the caller's catch ends config loading.
                            field.Value = Calculatetimezone(int.Parse(field.Value).ToString());
                        }
                        // OrigValue is set equal to Value so the freshly loaded field starts out
                        // unchanged.
                        field.OrigValue = field.Value;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Decoder for data format 4. It walks 16-bit words from dataStart up to endOfData. Words
        /// with bit 15 clear carry waveform samples. Words with bit 15 set are control words for
        /// markers, sub-annotations and generic packets. A second pass then reads the 64-byte
        /// annotation blocks that lie before dataStart.
        /// </summary>
        private void ReadRescueData(System.IO.MemoryStream myBlockXMLStream, System.IO.BinaryReader myReader, AEDRescueData rescue, Int64 dataStart, Int64 endOfData, int attrLength, List<int> disArray, ResFormatXmlData rfdata, AED aedData)
        {
            // The locals declared here are reassigned word by word. Only those given an initial
            // value, together with the lists and dictionary, carry state from one word to the
            // next.
            GenericSubAnn_SubInfo myGenericSubAnn_SubInfo;
            List<GenericSubAnn_SubInfo> myGenericSubAnn_SubInfoList;
            GenericSubAnnDataType myDataType;
            UInt16 myRead;
            // A pending timestamp for events logged before ECG capture starts. It is in the same
            // units as lastEcgOffset, four per sample. It is used by the next event and is then
            // cleared in most branches.
            int timeStampValue = 0;
            // Waveform length expressed in timestamp units, four per sample at 250 samples per
            // second. The ECG-start packet uses it to work out how much padding to add.
            int lastEcgOffset = 0;
            // Milliseconds since the first epoch-seconds packet. It is added to every later
            // timestamp so that times stay on one time base across epochs.
            int epochOffset = 0;
            // Zero means no epoch packet has been seen yet. The first epoch value becomes the base
            // that later ones are measured from.
            long firstEpochSeconds = 0;
            int myValue;
            int packetValue;
            // packetLength is only used by the generic packet branch to find the footer word and
            // check it against the header.
            int packetLength;
            // Both masks are reset to 0 at the start of each sub-annotation word and at the start
            // of several generic types, so a value from one word never labels the next.
            int calDataByteMask;
            int calDataByteMask2;
            // Every record goes into this list in decode order. The annotation pass later appends
            // RescueAnnotationRecord entries to it and filters the same list for epochs, config
            // and device info.
            List<RescueMetaData> eventsInRescues = new List<RescueMetaData>();
            // Each entry is one 12-bit ECG value or a -1 padding value. Its Count is the sample
            // index given to events that are not placed by a pending timestamp.
            List<short> waveformData = new List<short>();
            // Only width 33 samples and ECG-start padding add to this list, so with width 32 it
            // holds nothing but padding.
            List<short> puckWaveform = new List<short>();
            // A later marker with the same index replaces the stored entry, while disArray still
            // lists both arrivals, so both pairings then read the newer marker.
            Dictionary<int, AnnotationMarker> annotationMarkers = new Dictionary<int, AnnotationMarker>();
            ResFormatECG_DataSubAnn myResFormatECG_DataSubAnn;
            DataDefinition myDataDefinition;
            ResFormatECG_refSubAnn myEcgRefSubAnn;
            List<GenericSubAnn_SubInfo> myGsaList;
            GenericSubAnn_SubInfo myGsa;
            string myDisplayName;
            string modifiedName;
            RescueSubAnnotation myRescueSubAnnotation;
            RescueHVStateRecord myRescueHVStateRecord;
            RescuePacePulseDetectRecord myRescuePacePulseDetectRecord;
            StringBuilder myStrBuilder;
            // Becomes true at the first ECG-start packet. From then on, events are placed at the
            // current sample count rather than at a pending timestamp.
            bool ecgEvent = false;
            // Set true before each payload loop and false at the first word that fails
            // CheckLastWord. A false value stops the type from adding any record.
            bool packetsValid;
            ushort dataId;
            BitReader br;
            // Both objects get their arrays and scale settings only after the decode loop, so an
            // early break still produces them with whatever was decoded.
            ECGData myEcgData = new ECGData();
            PuckData puckData = new PuckData();

            // Samples and control words only start at dataStart. The bytes before it are
            // annotation blocks, which the second pass reads.
            myBlockXMLStream.Position = dataStart;
            // Decoding runs from dataStart up to endOfData, unless a confirmed end marker or the
            // missing flag stops it first.
            while (myBlockXMLStream.Position < endOfData)
            {
                // The empty catch below swallows any exception from this word. The loop then goes
                // on from wherever the stream position was left when the exception was thrown.
                try
                {
                    // Each loop step consumes at least this one word. Branches that read further
                    // words move the stream on themselves.
                    dataId = myReader.ReadUInt16();
                    br = new BitReader(dataId);
                    // 4 units per sample. For example, 300 samples give 1200, so an ECG start at
                    // 2000 needs (2000 - 1200) / 4 = 200 padding samples.
                    lastEcgOffset = waveformData.Count * 4;
                    // The end-of-disclosures word only ends the data when a run of 0xFFFF words
                    // follows it. Otherwise it is decoded like any other word.
                    if (dataId.ToString("X4") == Resource_EN.EndOfDisclosures && CheckEndOfData(myBlockXMLStream, myReader))
                    {
                        // Leaving here means the 0xFFFF filler words that CheckEndOfData consumed
                        // are never decoded, and the missing check at the bottom is skipped.
                        break;
                    }

                    // Bit 15 clear marks a sample word. A width other than 32 or 33 adds no sample
                    // and uses up only the id word.
                    if (br.BitAt(15) == false)
                    {
                        // Width 32: each sample word is followed by one extra word, which is read
                        // and thrown away so that the next step lands on a word boundary.
                        if (attrLength == 32)
                        {
                            // The results of these two calls are not used. The stored sample comes
                            // only from the mask on the next line.
                            br.BitAt(13);
                            br.BitAt(12);
                            // The sample is the low 12 bits, 0 to 4095. ZeroPointOffset -2048
                            // below puts 2048 at the baseline.
                            short preWave = (short)(dataId & 0xfff);
                            // Width 32 stores no CPR value, so the CPR trace stays empty apart
                            // from ECG-start padding.
                            waveformData.Add(preWave);
                            myReader.ReadUInt16();
                        }
                        else if (attrLength == 33)
                        {
                            // Width 33: a sample is four words. The first holds the ECG sample,
                            // and bits 12 to 14 of all four together make one 12-bit CPR value.
                            short preWave = (short)(dataId & 0xfff);
                            // The three following words are read one at a time, so each can be
                            // checked for bit 15 before the next one is consumed.
                            ushort curWaveData = myReader.ReadUInt16();
                            // A lookahead word with bit 15 set is a control word, not part of the
                            // sample group. The stream steps back 2 bytes so the next loop step
                            // decodes it, and the partial group is dropped.
                            if (BitReader.BitAt(15, curWaveData))
                            {
                                myBlockXMLStream.Position -= 2;
                                continue;
                            }
                            ushort newWaveData = myReader.ReadUInt16();
                            if (BitReader.BitAt(15, newWaveData))
                            {
                                myBlockXMLStream.Position -= 2;
                                continue;
                            }
                            ushort lastWaveData = myReader.ReadUInt16();
                            if (BitReader.BitAt(15, lastWaveData))
                            {
                                myBlockXMLStream.Position -= 2;
                                continue;
                            }
                            // The ECG sample is only kept once all four words are known to be
                            // sample words, so the ECG and CPR lists stay the same length.
                            waveformData.Add(preWave);
                            // The & 7 keeps just three bits after the shift, so the ECG sample in
                            // bits 0 to 11 never leaks into the CPR value.
                            ushort preWaveData = (ushort)((dataId >> 12) & 7);
                            ushort curData = (ushort)((curWaveData >> 12) & 7);
                            ushort nextData = (ushort)((newWaveData >> 12) & 7);
                            ushort CpcrData = (ushort)((lastWaveData >> 12) & 7);
                            // The 3-bit fields are packed first word highest. For fields 1, 2, 3
                            // and 4 the result is (1<<9)|(2<<6)|(3<<3)|4 = 668.
                            int CPR_window = ((nextData << 3) | CpcrData);
                            CPR_window |= (curData << 6);
                            CPR_window |= (preWaveData << 9);
                            // Four 3-bit fields give at most 4095, so the cast to short cannot
                            // overflow.
                            puckWaveform.Add((short)CPR_window);
                        }
                    }
                    else
                    {
                        // Bits 12 to 14 of a control word select the record family. Section 0
                        // carries nothing and is skipped.
                        byte dataIdEnumSection = (byte)((dataId >> 12) & 7);
                        switch (dataIdEnumSection)
                        {
                            case 0x0:
                                break;
                            case 0x1:
                                // Bit 11 is kept with the marker, but the annotation pass further
                                // down reads only the marker's Offset.
                                bool flag = br.BitAt(11);
                                // The low 11 bits are the annotation index and bit 11 is a flag.
                                // The marker stores the sample count at this point, so the
                                // annotation lands where it sat in the sample stream.
                                int annotationIndex = dataId & 2047;
                                // disArray keeps the order in which markers arrived. The
                                // annotation pass pairs annotation blocks with markers in that
                                // same order.
                                disArray.Add(annotationIndex);
                                // Offset is the number of samples decoded so far, so a marker that
                                // arrives before any sample gets 0.
                                annotationMarkers[annotationIndex] = new AnnotationMarker(waveformData.Count, flag);
                                break;
                            // Sections 2 to 5 are single-word sub-annotations. All their data sits
                            // in the id word itself, and no further words are read for them.
                            case 0x2:
                            case 0x3:
                            case 0x4:
                            case 0x5:
                                // The high byte of the id. 0x29 selects the high-voltage state
                                // record further down.
                                int strEnum = dataId >> 8;
                                // These are reset for every word so that no value from an earlier
                                // sub-annotation leaks into this one.
                                myResFormatECG_DataSubAnn = null;
                                myDataDefinition = null;
                                myDisplayName = string.Empty;
                                calDataByteMask = 0;
                                calDataByteMask2 = 0;
                                // The three record variables start default-constructed for every
                                // word. This lets the AnnotationType test below tell which record
                                // the reference branch filled in.
                                myRescueSubAnnotation = new RescueSubAnnotation();
                                myRescueHVStateRecord = new RescueHVStateRecord();
                                myRescuePacePulseDetectRecord = new RescuePacePulseDetectRecord();
                                myGsaList = new List<GenericSubAnn_SubInfo>();
                                myGsa = new GenericSubAnn_SubInfo();
                                // The id is formatted as four uppercase hex digits with a "0x"
                                // prefix to match the keys of EcgBlock_refSubAnn. For example,
                                // 0x0A05 becomes "0x0A05", so its leading zero is kept.
                                modifiedName = "0x" + dataId.ToString("X4");
                                // Reference sub-annotations are matched on the exact four-digit
                                // id. They are tried before the masked data sub-annotations.
                                if (rfdata.EcgBlock_refSubAnn.ContainsKey(modifiedName))
                                {
                                    myEcgRefSubAnn = rfdata.EcgBlock_refSubAnn[modifiedName];
                                    myGsa.Name = myEcgRefSubAnn.Name;
                                    // This dictionary key is the string shaped with an uppercase
                                    // X4 format, so the literals here are written in uppercase
                                    // to match it.
                                    if (modifiedName == "0x3E87")
                                    {
                                        // The counter goes up on every occurrence of this id,
                                        // whether the record is then placed by timestamp or by
                                        // sample count.
                                        rescue.NumOFShocks++;
                                    }
                                    // Reference sub-annotations carry no value. Only their name is
                                    // shown.
                                    myGsa.Value = string.Empty;
                                    myGsaList.Add(myGsa);
                                    // Before ECG start, a pending timestamp gives the event's
                                    // position and is then used up. Otherwise the event goes at
                                    // the current waveform end.
                                    if (ecgEvent == false && timeStampValue != 0)
                                    {
                                        if (modifiedName == "0x3E86")
                                        {
                                            // Dividing by 4 turns the timestamp into a sample
                                            // index. For example, a timestamp of 1000 lands at
                                            // sample 250.
                                            myRescuePacePulseDetectRecord = new RescuePacePulseDetectRecord(timeStampValue / 4, rescue, myEcgRefSubAnn.Name, myGsaList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myEcgRefSubAnn.Name, myGsaList);
                                            timeStampValue = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (modifiedName == "0x3E86")
                                        {
                                            myRescuePacePulseDetectRecord = new RescuePacePulseDetectRecord(waveformData.Count, rescue, myEcgRefSubAnn.Name, myGsaList);
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myEcgRefSubAnn.Name, myGsaList);
                                        }
                                    }

                                    // Exactly one of the two records was filled in above. The
                                    // default-constructed one is told apart by its AnnotationType.
                                    if (myRescueSubAnnotation.AnnotationType != null)
                                    {
                                        eventsInRescues.Add(myRescueSubAnnotation);
                                    }
                                    else
                                    {
                                        eventsInRescues.Add(myRescuePacePulseDetectRecord);
                                    }
                                    // This leaves the switch, so the data sub-annotation
                                    // definitions are never tried for an id that matched a
                                    // reference entry.
                                    break;
                                }
                                // Each data sub-annotation definition is tried against the id in
                                // turn. The first match produces the record and leaves the loop.
                                foreach (ResFormatECG_DataSubAnn res in rfdata.EcgBlock_dataSubAnn.Values)
                                {
                                    // The id goes in without "0x" because CheckDataEyeCatcher
                                    // reads it from index 0 and reads HexId from index 2.
                                    if (CheckDataEyeCatcher(dataId.ToString("X4"), res))
                                    {
                                        myGsa = new GenericSubAnn_SubInfo();
                                        myResFormatECG_DataSubAnn = res;
                                        // MaskName[0] and MaskValue[0] are read without a guard,
                                        // so every definition that can match needs at least one
                                        // mask. Otherwise the exception drops the word.
                                        if (rfdata.DataDefinations.ContainsKey(myResFormatECG_DataSubAnn.MaskName[0]))
                                        {
                                            myDataDefinition = rfdata.DataDefinations[myResFormatECG_DataSubAnn.MaskName[0]];
                                        }
                                        // A definition named after the sub-annotation itself
                                        // replaces the one found by mask name.
                                        if (myResFormatECG_DataSubAnn.Name != null && rfdata.DataDefinations.ContainsKey(myResFormatECG_DataSubAnn.Name))
                                        {
                                            myDataDefinition = rfdata.DataDefinations[myResFormatECG_DataSubAnn.Name];
                                        }
                                        // Mask strings carry a "0x" prefix, which is cut off
                                        // before hex parsing. A mask without the prefix would lose
                                        // two real digits.
                                        calDataByteMask = Utility.ApplyMask(dataId, Int32.Parse(myResFormatECG_DataSubAnn.MaskValue[0].Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        // The second mask is only applied when a second mask name
                                        // exists, so for single-field ids calDataByteMask2 stays
                                        // 0.
                                        if (myResFormatECG_DataSubAnn.MaskName.Count > 1)
                                        {
                                            calDataByteMask2 = Utility.ApplyMask(dataId, Int32.Parse(myResFormatECG_DataSubAnn.MaskValue[1].Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        }
                                        if (myDataDefinition != null)
                                        {
                                            // Every enum entry is tested against both fields. If a
                                            // field's value matches more than one entry, every
                                            // matching name is added to the display text.
                                            foreach (DataDefEnum definitionEnum in myDataDefinition.DefEnums.Values)
                                            {
                                                if (calDataByteMask == definitionEnum.Value)
                                                {
                                                    // The first mask's enum text goes at the front and
                                                    // the second mask's text is appended after it. For
                                                    // example, "A-On B-Off".
                                                    myDisplayName = myDisplayName.Insert(0, myResFormatECG_DataSubAnn.MaskName[0] + "-" + definitionEnum.Name);
                                                }
                                                // A second mask value of zero never matches an enum,
                                                // so value 0 in the second field is not shown.
                                                if (calDataByteMask2 != 0 && calDataByteMask2 == definitionEnum.Value)
                                                {
                                                    string enumsData = definitionEnum.Name;
                                                    myDisplayName = myDisplayName + " " + myResFormatECG_DataSubAnn.MaskName[1] + "-" + enumsData;
                                                }
                                            }
                                            myGsa.Name = myDisplayName;
                                            myGsaList.Add(myGsa);
                                            // High-voltage state ids become RescueHVStateRecord
                                            // instead of a plain sub-annotation.
                                            if (strEnum == 0x29)
                                            {
                                                if (ecgEvent == false && timeStampValue != 0)
                                                {
                                                    if (myResFormatECG_DataSubAnn.Name != null)
                                                    {
                                                        // Only the named branches clear the pending
                                                        // timestamp. When the display name is used instead,
                                                        // the timestamp stays pending for the next event.
                                                        myRescueHVStateRecord = new RescueHVStateRecord(timeStampValue / 4, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                        timeStampValue = 0;
                                                    }
                                                    else
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                                    }
                                                }
                                                else
                                                {
                                                    if (myResFormatECG_DataSubAnn.Name != null)
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(waveformData.Count, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                    }
                                                    else
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(waveformData.Count, rescue, myDisplayName, myGsaList);
                                                    }
                                                }
                                                eventsInRescues.Add(myRescueHVStateRecord);
                                                // This break leaves the definition loop, so the
                                                // unknown-type check further down is not reached for
                                                // this id.
                                                break;
                                            }

                                            if (ecgEvent == false && timeStampValue != 0)
                                            {
                                                if (myResFormatECG_DataSubAnn.Name != null)
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                    timeStampValue = 0;
                                                }
                                                else
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                                }
                                            }
                                            else
                                            {
                                                if (myResFormatECG_DataSubAnn.Name != null)
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                }
                                                else
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGsaList);
                                                }
                                            }
                                            eventsInRescues.Add(myRescueSubAnnotation);
                                            break;
                                        }
                                        else
                                        {
                                            if (myResFormatECG_DataSubAnn.Name != null)
                                            {
                                                myDisplayName = myResFormatECG_DataSubAnn.Name;
                                            }
                                            else
                                            {
                                                // Without a data definition the raw masked value is
                                                // shown. For example, mask name "Lvl" and value 5
                                                // give "Lvl-5".
                                                myDisplayName = myResFormatECG_DataSubAnn.MaskName[0] + "-" + calDataByteMask;
                                            }
                                            myGsa.Name = myDisplayName;
                                            myGsaList.Add(myGsa);

                                            if (ecgEvent == false && timeStampValue != 0)
                                            {
                                                myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                                timeStampValue = 0;
                                            }
                                            else
                                            {
                                                myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGsaList);
                                            }
                                            eventsInRescues.Add(myRescueSubAnnotation);
                                            break;
                                        }
                                    }
                                    // This is checked after each definition that did not match. It
                                    // fires only when the last definition in the dictionary is
                                    // reached without a match, and the record is labelled as an
                                    // unknown type with the raw id.
                                    if (res.HexId == Enumerable.Last(rfdata.EcgBlock_dataSubAnn.Keys))
                                    {
                                        // The record is named with myDisplayName, which no matched
                                        // definition has set on this path. It therefore keeps the
                                        // value it was given at the start of the word.
                                        myGsa.Name = Resource_EN.UnknownType;
                                        myGsa.Value = dataId.ToString("X4");
                                        myGsaList.Add(myGsa);
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGsaList);
                                        }
                                        eventsInRescues.Add(myRescueSubAnnotation);
                                    }
                                }
                                // When the dictionary of data definitions is empty, the loop never
                                // runs and the id produces no record at all.
                                break;
                            case 0x6:
                            case 0x7:
                                // Generic packet layout for format 4: a header word (this id), a
                                // word holding the data type and packet count, the payload words,
                                // and a footer word that repeats the packet length.
                                ResFormatGenericSubAnn myGenericSubAnn = rfdata.EcggenericSubAnn;
                                // This decoder uses the ChangedVerHeader and ChangedVerFooter
                                // layouts. The format 3 decoder reads Header instead and has no
                                // footer.
                                GenSubAnnVerChangeHeaderData myHeader = rfdata.EcggenericSubAnn.ChangedVerHeader;
                                GenSubAnnVerChangeFooterData myFooter = rfdata.EcggenericSubAnn.ChangedVerFooter;
                                string myDType = myHeader.HexType_msk;
                                string myNPacket = myHeader.HexNum_pckt_msk;
                                // The id's first two hex digits must equal the header eyecatcher
                                // after its "0x". Otherwise the word is skipped.
                                if (dataId.ToString("X4").Substring(0, 2) != myHeader.Eyecatcher.Substring(2, 2))
                                {
                                    // A rejected header uses up only its own word, so the next
                                    // loop step decodes the word right after it.
                                    break;
                                }
                                // packetLength counts words, including the header and footer.
                                packetLength = Utility.ApplyMask(dataId, Int32.Parse(myHeader.DmaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                // This jumps to the footer. For example, with a length of 5 and
                                // the header at byte 0, the reader sits at 2 and moves to 8, the
                                // fifth word.
                                myBlockXMLStream.Position += packetLength * 2 - 4;
                                // The footer is read into dataId, so from here on dataId no longer
                                // holds the header id. It is overwritten again with the type word
                                // two steps later.
                                dataId = myReader.ReadUInt16();
                                // If the footer does not repeat the length, the packet is treated
                                // as invalid. The stream stays just after the footer and decoding
                                // resumes there.
                                if (packetLength != Utility.ApplyMask(dataId, Int32.Parse(myFooter.DmaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber)))
                                {
                                    break;
                                }
                                // This goes back to the second word, which is the type and count
                                // word. For a length of 5, position 10 becomes 2.
                                myBlockXMLStream.Position -= packetLength * 2 - 2;
                                dataId = myReader.ReadUInt16();
                                // A new list is made for each packet, so entries from one packet
                                // never end up in another packet's record.
                                myGenericSubAnn_SubInfoList = new List<GenericSubAnn_SubInfo>();

                                // The masks may be written with or without "0x", so the prefix is
                                // only cut when present.
                                if (myDType.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                {
                                    myDType = myDType.Substring(2);
                                }
                                if (myNPacket.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                {
                                    myNPacket = myNPacket.Substring(2);
                                }
                                // The type code and the packet count both come from masked bits of
                                // the same type word.
                                myValue = Utility.ApplyMask(dataId, Int32.Parse(myDType, System.Globalization.NumberStyles.HexNumber));
                                Int32 myPacketCount = Utility.ApplyMask(dataId, Int32.Parse(myNPacket, System.Globalization.NumberStyles.HexNumber));
                                if (myGenericSubAnn.DataTypes.ContainsKey(myValue))
                                {
                                    // myDataType supplies the expected packet count and the mask
                                    // layout of every payload word read below.
                                    myDataType = myGenericSubAnn.DataTypes[myValue];
                                    // The packet count in the word must equal the number of
                                    // packets the type defines. Otherwise the packet is dropped
                                    // and decoding resumes after the type word.
                                    if (!myPacketCount.Equals(myDataType.Packets.Count))
                                    {
                                        break;
                                    }
                                    packetValue = 0;
                                    // Type 2 is a timestamp for events before ECG capture. Two
                                    // words are combined as (high << width of low mask) | low.
                                    if (myValue == 2)
                                    {
                                        myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                        myRead = myReader.ReadUInt16();
                                        // Each payload word is checked for bit 15. A failed check
                                        // sets missing, the break leaves the switch, and the check
                                        // after the switch then ends this rescue's decoding.
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[0].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise2 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        packetValue = ((bitwise << shiftCheck) | bitwise2);
                                        // The epoch offset is added so that timestamps from later
                                        // epochs land after earlier ones.
                                        timeStampValue = packetValue + epochOffset;
                                        myGenericSubAnn_SubInfo.Name = NonTranslatedResources.EventBeforeEcgTimeStamp;
                                        // OffSet keeps the raw timestamp with the epoch offset
                                        // added. It is not the sample index, which is a quarter of
                                        // this value.
                                        myGenericSubAnn_SubInfo.OffSet = packetValue + epochOffset;
                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        // The record goes at timestamp / 4, the sample index the
                                        // timestamp corresponds to.
                                        eventsInRescues.Add(new RescueTimeStampRecord((packetValue + epochOffset) / 4, rescue, NonTranslatedResources.EventBeforeEcgTS, myGenericSubAnn_SubInfoList));
                                        // This skips the footer word. Every fully decoded type
                                        // does the same so that the next step starts on the next
                                        // packet.
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 10 marks the start of ECG capture. It is built from
                                    // three words: first << (w2 + w3) | second << w3 | third,
                                    // where w2 and w3 are the digit widths of the second and third
                                    // masks.
                                    if (myValue == 10)
                                    {
                                        // The three payload words of an ECG-start packet are each
                                        // checked for bit 15 before their fields are used. A short
                                        // word leaves ecgEvent unchanged.
                                        myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[0].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise2 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise3 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck1 = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        // For example, if both widths were 8, the parts 1, 2 and 3
                                        // would give (1 << 16) | (2 << 8) | 3 = 66051.
                                        packetValue = (((bitwise2 << shiftCheck1) | bitwise3) | (bitwise << (shiftCheck1 + shiftCheck)));
                                        myGenericSubAnn_SubInfo.Name = NonTranslatedResources.EcgStart;
                                        myGenericSubAnn_SubInfo.OffSet = packetValue + epochOffset;
                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        // A start beyond this limit switches ECG mode on but adds
                                        // no record and no padding.
                                        if ((packetValue + epochOffset) > 5400000)
                                        {
                                            // ecgEvent is set in both branches. Later events are
                                            // therefore placed at the waveform end even when the
                                            // start lies beyond the limit.
                                            ecgEvent = true;
                                        }
                                        else
                                        {
                                            // The record index is the start timestamp divided by
                                            // 4, so a start of 2000 lands at sample 500.
                                            eventsInRescues.Add(new RescueTimeStampRecord((packetValue + epochOffset) / 4, rescue, NonTranslatedResources.EcgStart, myGenericSubAnn_SubInfoList));
                                            ecgEvent = true;
                                            // The gap between the current waveform end and the ECG
                                            // start is filled with -1 samples in both traces, so
                                            // sample indices line up with timestamps.
                                            for (int iter = 0; iter < ((packetValue + epochOffset - lastEcgOffset) / 4); iter++)
                                            {
                                                waveformData.Add(-1);
                                                puckWaveform.Add(-1);
                                            }
                                        }
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 12 carries epoch seconds, combined from three words in
                                    // the same way as type 10.
                                    if (myValue == 12)
                                    {
                                        myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[0].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise2 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise3 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck1 = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        packetValue = (((bitwise2 << shiftCheck1) | bitwise3) | (bitwise << (shiftCheck1 + shiftCheck)));
                                        myGenericSubAnn_SubInfo.Name = NonTranslatedResources.EpochSeconds;
                                        // OffSet here holds the raw epoch seconds value, not a
                                        // millisecond offset like the other timestamp types.
                                        myGenericSubAnn_SubInfo.OffSet = packetValue;
                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        // The first epoch seen is the base. If its value is 0, the
                                        // next epoch becomes the base instead.
                                        if (firstEpochSeconds == 0)
                                        {
                                            firstEpochSeconds = packetValue;
                                        }
                                        // Seconds are converted to the millisecond time base. For
                                        // example, a base of 1000 and a value of 1065 give 65000.
                                        long curOff = (packetValue - firstEpochSeconds) * 1000L;
                                        // A difference too large for Int32 throws here. The catch
                                        // below then drops this packet, and the stream resumes
                                        // from wherever it had read to.
                                        epochOffset = Int32.Parse(curOff.ToString());
                                        // The record sits at epochOffset / 4. The first epoch
                                        // lands at sample 0, and one 65 seconds later lands at
                                        // sample 16250.
                                        eventsInRescues.Add(new RescueTimeStampRecord(epochOffset / 4, rescue, NonTranslatedResources.EpochSeconds + " Epoch", myGenericSubAnn_SubInfoList));
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 1: each packet is one word scaled by its MultValue.
                                    // MultValue is parsed with the invariant culture, so a "."
                                    // decimal separator works under every locale.
                                    if (myValue == 1)
                                    {
                                        // packetsValid turns false at the first short word, and no
                                        // further payload words of this packet are read.
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue)) * Convert.ToDecimal(item.MultValue, System.Globalization.CultureInfo.InvariantCulture);
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            // decimal.ToString uses the current culture. The
                                            // decimal separator shown therefore follows the
                                            // machine's locale, even though MultValue was parsed
                                            // with the invariant culture.
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        // A short packet produces no record, and the footer is not
                                        // skipped. The next loop step reads on from where the read
                                        // stopped.
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueCapVoltsBatteryPcktRecord capVoltsRecord;
                                        // This type does not clear the pending timestamp, so
                                        // several records can share the same timestamp position
                                        // until a clearing branch uses it up. Types 3, 8, 4, 5, 6,
                                        // 7 and 9 behave the same way.
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            capVoltsRecord = new RescueCapVoltsBatteryPcktRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            capVoltsRecord = new RescueCapVoltsBatteryPcktRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(capVoltsRecord);
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 3 joins the "High" and "Low" mask values into one
                                    // number: (high << low mask width) | low. A High entry must
                                    // come before its Low entry.
                                    if (myValue == 3)
                                    {
                                        // bitMask1 lives outside the packet loop, so a High mask
                                        // in one packet can join a Low mask in a later packet.
                                        int bitMask1 = 0;
                                        int bitMask2 = 0;
                                        calDataByteMask = 0;
                                        packetsValid = true;
                                        // Each packet reads exactly one word, and all of that
                                        // packet's masks are applied to that same word.
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            foreach (MskNameValue item in myPacket.MaskNameValue)
                                            {
                                                myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                                int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                                // Masks whose names contain neither "High" nor
                                                // Key.LOW are ignored for this type and add no
                                                // entry.
                                                if (item.MaskName.Contains("High"))
                                                {
                                                    // The high part is only stored here. The joined
                                                    // value is produced when the matching Low entry is
                                                    // reached.
                                                    bitMask1 = Utility.ApplyMask(myRead, pckMaskValue);
                                                }
                                                else if (item.MaskName.Contains(Key.LOW))
                                                {
                                                    bitMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                    int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                    // For example, with a High part of 3, a shift of 8
                                                    // and a Low part of 5, the joined value is (3 << 8)
                                                    // | 5 = 773.
                                                    calDataByteMask = ((bitMask1 << bitShiftValue) | bitMask2);
                                                    // The Low marker in the name is replaced by "-". The
                                                    // entry is added once per High/Low pair, and the
                                                    // break skips any later masks in this packet.
                                                    myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                    myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                    myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                    break;
                                                }
                                            }
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueChangeBatteryVoltRecord batteryVoltRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            batteryVoltRecord = new RescueChangeBatteryVoltRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            batteryVoltRecord = new RescueChangeBatteryVoltRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(batteryVoltRecord);
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 8 gives one unscaled masked value per packet.
                                    if (myValue == 8)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            // The decimal cast only changes how ToString formats
                                            // the masked integer. No scaling is applied for this
                                            // type.
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue));
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueChangeImpedanceRecord impedanceRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            impedanceRecord = new RescueChangeImpedanceRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            impedanceRecord = new RescueChangeImpedanceRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(impedanceRecord);
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 4 works like type 3 but also keeps single values.
                                    // Values named as the electrode state go into a separate list
                                    // so they become their own record.
                                    if (myValue == 4)
                                    {
                                        List<GenericSubAnn_SubInfo> electrodeList = new List<GenericSubAnn_SubInfo>();
                                        int bitMask1 = 0;
                                        int bitMask2 = 0;
                                        calDataByteMask = 0;
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            foreach (MskNameValue item in myPacket.MaskNameValue)
                                            {
                                                myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                                int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                                if (item.MaskName.Contains("High"))
                                                {
                                                    bitMask1 = Utility.ApplyMask(myRead, pckMaskValue);
                                                }
                                                else
                                                {
                                                    if (item.MaskName.Contains(Key.LOW))
                                                    {
                                                        bitMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                        int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                        calDataByteMask = ((bitMask1 << bitShiftValue) | bitMask2);
                                                        myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                        myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                        break;
                                                    }
                                                    // The name gets a trailing "-" here, and the
                                                    // electrode test below compares against this dashed
                                                    // name.
                                                    myGenericSubAnn_SubInfo.Name = item.MaskName + "-";
                                                    calDataByteMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                    if (rfdata.DataDefinations.ContainsKey(item.MaskName))
                                                    {
                                                        myDataDefinition = rfdata.DataDefinations[item.MaskName];
                                                        // The enum lookup throws if the value has no entry.
                                                        // The catch then drops the whole packet.
                                                        myGenericSubAnn_SubInfo.Value = myDataDefinition.DefEnums[calDataByteMask2].Name.ToString();
                                                    }
                                                    else
                                                    {
                                                        myGenericSubAnn_SubInfo.Value = calDataByteMask2.ToString();
                                                    }
                                                    if (myGenericSubAnn_SubInfo.Name == NonTranslatedResources.ElectrodeState)
                                                    {
                                                        electrodeList.Add(myGenericSubAnn_SubInfo);
                                                    }
                                                    else
                                                    {
                                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                    }
                                                }
                                            }
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescuePadsStatusRecord padsStatusRecord;
                                        RescueSubAnnotation electrodeRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            // A record is only made for a list that holds entries,
                                            // so a packet holding only electrode state does not
                                            // produce an empty pads record.
                                            if (myGenericSubAnn_SubInfoList.Count > 0)
                                            {
                                                padsStatusRecord = new RescuePadsStatusRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                                eventsInRescues.Add(padsStatusRecord);
                                            }
                                            if (electrodeList.Count > 0)
                                            {
                                                electrodeRecord = new RescueSubAnnotation(timeStampValue / 4, rescue, myDataType.TypeName, electrodeList);
                                                eventsInRescues.Add(electrodeRecord);
                                            }
                                        }
                                        else
                                        {
                                            if (myGenericSubAnn_SubInfoList.Count > 0)
                                            {
                                                padsStatusRecord = new RescuePadsStatusRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                                eventsInRescues.Add(padsStatusRecord);
                                            }
                                            if (electrodeList.Count > 0)
                                            {
                                                electrodeRecord = new RescueSubAnnotation(waveformData.Count, rescue, myDataType.TypeName, electrodeList);
                                                eventsInRescues.Add(electrodeRecord);
                                            }
                                        }
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 5 has the same layout as type 4 without the electrode
                                    // split. It produces a QRS detection record.
                                    if (myValue == 5)
                                    {
                                        int bitMask1 = 0;
                                        int bitMask2 = 0;
                                        calDataByteMask = 0;
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            foreach (MskNameValue item in myPacket.MaskNameValue)
                                            {
                                                myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                                int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                                if (item.MaskName.Contains("High"))
                                                {
                                                    bitMask1 = Utility.ApplyMask(myRead, pckMaskValue);
                                                }
                                                else
                                                {
                                                    if (item.MaskName.Contains(Key.LOW))
                                                    {
                                                        bitMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                        int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                        calDataByteMask = ((bitMask1 << bitShiftValue) | bitMask2);
                                                        myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                        myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        myGenericSubAnn_SubInfo.Name = item.MaskName + "-";
                                                        calDataByteMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                        if (rfdata.DataDefinations.ContainsKey(item.MaskName))
                                                        {
                                                            myDataDefinition = rfdata.DataDefinations[item.MaskName];
                                                            // As in type 4, a value with no enum entry throws.
                                                            // The catch drops the whole packet and leaves the
                                                            // stream after the words read so far.
                                                            myGenericSubAnn_SubInfo.Value = myDataDefinition.DefEnums[calDataByteMask2].Name.ToString();
                                                        }
                                                        else
                                                        {
                                                            myGenericSubAnn_SubInfo.Value = calDataByteMask2.ToString();
                                                        }
                                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                    }
                                                }
                                            }
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueQRSDetectionRecord_New qrsRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            qrsRecord = new RescueQRSDetectionRecord_New(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            qrsRecord = new RescueQRSDetectionRecord_New(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(qrsRecord);
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Type 6 gives one unscaled value per packet. With no
                                    // TypeName, the first packet's mask name becomes the label.
                                    if (myValue == 6)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue));
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescuePromptStartedRecord promptStartedRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            if (myDataType.TypeName == null)
                                            {
                                                // The fallback label is the first packet's first
                                                // mask name. This branch is only reached after every
                                                // packet word passed CheckLastWord.
                                                promptStartedRecord = new RescuePromptStartedRecord(timeStampValue / 4, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                            }
                                            else
                                            {
                                                promptStartedRecord = new RescuePromptStartedRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                            }
                                        }
                                        else if (myDataType.TypeName == null)
                                        {
                                            promptStartedRecord = new RescuePromptStartedRecord(waveformData.Count, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            promptStartedRecord = new RescuePromptStartedRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(promptStartedRecord);
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }
                                    // Types 7 and 9 share the same decoding and both produce
                                    // prompts-done records.
                                    if (myValue == 7 || myValue == 9)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue));
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescuePromptsDoneRecord promptsDoneRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            if (myDataType.TypeName == null)
                                            {
                                                promptsDoneRecord = new RescuePromptsDoneRecord(timeStampValue / 4, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                            }
                                            else
                                            {
                                                promptsDoneRecord = new RescuePromptsDoneRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                            }
                                        }
                                        else if (myDataType.TypeName == null)
                                        {
                                            promptsDoneRecord = new RescuePromptsDoneRecord(waveformData.Count, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            promptsDoneRecord = new RescuePromptsDoneRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(promptsDoneRecord);
                                        myBlockXMLStream.Position += 2;
                                        break;
                                    }

                                    // Any other known type: High/Low pairs are joined, and single
                                    // values may be scaled or mapped to enum names.
                                    int highMask = 0;
                                    // highMask and lowMask live outside the packet loop, as in
                                    // type 3, so a High part is held until a later Low mask joins
                                    // it.
                                    int lowMask = 0;
                                    calDataByteMask = 0;
                                    packetsValid = true;
                                    // Each packet reads one word. Its masks are then walked in
                                    // order, and each High, Low or single mask contributes its
                                    // part to the record.
                                    foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                    {
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            packetsValid = false;
                                            break;
                                        }
                                        foreach (MskNameValue item in myPacket.MaskNameValue)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            if (item.MaskName.Contains("High"))
                                            {
                                                highMask = Utility.ApplyMask(myRead, pckMaskValue);
                                            }
                                            else
                                            {
                                                if (item.MaskName.Contains(Key.LOW))
                                                {
                                                    lowMask = Utility.ApplyMask(myRead, pckMaskValue);
                                                    int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                    // The joined value uses the most recent High part,
                                                    // which may have come from an earlier packet of the
                                                    // same type.
                                                    calDataByteMask = ((highMask << bitShiftValue) | lowMask);
                                                    myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                    myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                    myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                    break;
                                                }
                                                myGenericSubAnn_SubInfo.Name = item.MaskName + "-";
                                                int maskedValue = Utility.ApplyMask(myRead, pckMaskValue);
                                                myGenericSubAnn_SubInfo.Value = maskedValue.ToString();
                                                // Only type 16 scales this one named mask. The
                                                // scaled text replaces the raw value, and it would
                                                // then fail the int.Parse of a following enum lookup
                                                // if it has a fraction.
                                                if (myValue == 16 && item.MaskName.Equals(Key.MultValueMaskName))
                                                {
                                                    // The float product is formatted with the current
                                                    // culture, while MultValue itself is parsed with the
                                                    // invariant culture.
                                                    float scaledValue = Utility.ApplyMask(myRead, pckMaskValue) * float.Parse(item.MultValue, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture);
                                                    myGenericSubAnn_SubInfo.Value = scaledValue.ToString();
                                                }
                                                if (rfdata.DataDefinations.ContainsKey(item.MaskName))
                                                {
                                                    myDataDefinition = rfdata.DataDefinations[item.MaskName];
                                                    myGenericSubAnn_SubInfo.Value = myDataDefinition.DefEnums[int.Parse(myGenericSubAnn_SubInfo.Value)].Name.ToString();
                                                }
                                                myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                            }
                                        }
                                    }
                                    if (!packetsValid)
                                    {
                                        break;
                                    }
                                    RescueOthersRecord myRescueOthersRecord;
                                    // Unlike the typed records above, this record clears the
                                    // pending timestamp once it has been used.
                                    if (myDataType.TypeName != null)
                                    {
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            myRescueOthersRecord = new RescueOthersRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueOthersRecord = new RescueOthersRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(myRescueOthersRecord);
                                    }
                                    else
                                    {
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            // With no TypeName, the first sub-entry's name becomes
                                            // the label. First() throws if the type defines no
                                            // masks.
                                            myRescueOthersRecord = new RescueOthersRecord(timeStampValue / 4, rescue, myGenericSubAnn_SubInfoList.First().Name, myGenericSubAnn_SubInfoList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueOthersRecord = new RescueOthersRecord(waveformData.Count, rescue, myGenericSubAnn_SubInfoList.First().Name, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(myRescueOthersRecord);
                                    }
                                    // The footer skip runs for both naming branches, so decoding
                                    // resumes after the packet either way.
                                    myBlockXMLStream.Position += 2;
                                    break;
                                }
                                // A data type that is not in the definitions is kept as a raw
                                // "Data-0x...." entry rather than dropped.
                                myGsa = new GenericSubAnn_SubInfo();
                                // dataId now holds the type and count word read above, not the
                                // header id, so that word is what the label shows.
                                myDisplayName = "Data-0x" + dataId.ToString("X4");
                                myGsa.Name = myDisplayName;
                                myGenericSubAnn_SubInfoList.Add(myGsa);
                                if (ecgEvent == false && timeStampValue != 0)
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                else
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                eventsInRescues.Add(myRescueSubAnnotation);
                                break;

                            // Sections with no decoder are kept as a raw "Data-0x...." entry.
                            // Nothing beyond the id word is read for them.
                            default:
                                myGsa = new GenericSubAnn_SubInfo();
                                myGenericSubAnn_SubInfoList = new List<GenericSubAnn_SubInfo>();
                                myDisplayName = "Data-0x" + dataId.ToString("X4");
                                myGsa.Name = myDisplayName;
                                myGenericSubAnn_SubInfoList.Add(myGsa);
                                if (ecgEvent == false && timeStampValue != 0)
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                else
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                eventsInRescues.Add(myRescueSubAnnotation);
                                break;
                        }
                    }
                    // missing may have been set by any CheckLastWord above. The rescue is flagged
                    // and decoding stops after this word.
                    if (missing == true)
                    {
                        // The break leaves the decode loop. The annotation pass below also stops
                        // at once, because it checks missing before each block, so no annotation
                        // records are made for this rescue.
                        rescue.RescueReadError = true;
                        break;
                    }
                }
                catch
                {
                }
            }
            // 250 samples per second matches the factor of 4 used for every timestamp conversion
            // above.
            myEcgData.SamplesPerSecond = 250;
            myEcgData.MVPerValue = .003076172F;
            myEcgData.GPerValue = .003076172F;
            // This offset re-centres the 0 to 4095 samples around 2048. The -1 padding values are
            // stored as they are.
            myEcgData.ZeroPointOffset = -2048;
            // The CPR trace uses the same rate and offset, so with width 33 its indices line up
            // with the ECG trace.
            puckData.SamplesPerSecond = 250;
            puckData.ZeroPointOffset = -2048;
            // ToArray takes a copy at this point. The annotation pass that follows does not add to
            // either list.
            myEcgData.WaveformData = waveformData.ToArray();
            puckData.WaveformData = puckWaveform.ToArray();

            // Any failure in this second stage is swallowed and keeps whatever config and summary
            // were already set. Events, ECGData and PuckData are still assigned after the catch.
            try
            {
                // Annotation pass: 64-byte blocks from the start of the stream up to dataStart.
                // The first byte of each block selects its annotation layout.
                myBlockXMLStream.Position = 0;
                myStrBuilder = new StringBuilder();
                List<string> rescueET = new List<string>();
                string data2 = string.Empty;
                // markerIndex counts the markers already paired with an annotation block, walking
                // disArray in arrival order.
                int markerIndex = 0;
                // o is the segment index for the config and device-info grouping loops below. It
                // is reset to 0 between the two.
                int o = 0;
                // Epoch timestamp records split the rescue into time segments. The config and
                // device-info snapshots below are grouped by these segments.
                List<RescueMetaData> epochRecords = eventsInRescues.Where(d => d.GetType() == typeof(RescueTimeStampRecord) && d.GsaSubInfoList.First().Name == NonTranslatedResources.EpochSeconds).ToList();
                List<int> epochOffsets = new List<int>();
                foreach (RescueMetaData epochRecord in epochRecords)
                {
                    epochOffsets.Add(epochRecord.DataOffset);
                }

                // Block starts are normally 0, 64, 128 and so on, because each step ends by moving
                // to the next 64-byte boundary.
                while (myBlockXMLStream.Position < dataStart)
                {
                    if (missing == true)
                    {
                        break;
                    }
                    // position is the block start. Every field offset is added to it, so a field
                    // is read at the same place in the block whatever was read before.
                    long position = myBlockXMLStream.Position;
                    // Offsets past Int32 range would throw here. That ends the pass and skips
                    // config and summary loading.
                    int offset = int.Parse(position.ToString());
                    // The first byte of the block is its type code. A code missing from
                    // rfdata.Annotations leaves the block unread apart from this byte.
                    int benumber = myReader.ReadByte();
                    if (rfdata.Annotations.ContainsKey(benumber))
                    {
                        ResFormatAnn annData = rfdata.Annotations[benumber];
                        // Each field other than the timestamp adds exactly one line to rescueET,
                        // in the order the definition's fields are enumerated.
                        foreach (ResFormatAnnField item in annData.AnnFields.Values)
                        {
                            // The timestamp field is not read. The annotation's position comes
                            // from its marker instead.
                            if (item.AnnFldName != NonTranslatedResources.Timestamp)
                            {
                                // Fields are read at their offset from the start of the block, so
                                // field order in the definition does not matter.
                                myBlockXMLStream.Position = offset + item.AnnFldOffset;
                                // Name and value are written through two resource formats. The
                                // split on ':' further down takes the name from the text before
                                // the first colon.
                                myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationName, (item.AnnFldName));
                                switch (item.AnnFldType)
                                {
                                    case "Byte":
                                        byte binary = myReader.ReadByte();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binary);
                                        myStrBuilder.AppendLine();
                                        break;
                                    // BinaryReader reads multi-byte values in little-endian order.
                                    case "UInt16":
                                        UInt16 binaryValue = myReader.ReadUInt16();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryValue);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "UInt32":
                                        UInt32 binaryU4Value = myReader.ReadUInt32();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryU4Value);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "Array":
                                        byte[] byteArray = new byte[int.Parse(item.AnnFldSize)];
                                        byteArray = myReader.ReadBytes(int.Parse(item.AnnFldSize));
                                        // ASCII decoding turns bytes above 127 into '?'. NUL
                                        // padding is blanked out and trimmed when the line is
                                        // finished below.
                                        data2 = new System.Text.ASCIIEncoding().GetString(byteArray);
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, data2.Trim());
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "SByte":
                                        sbyte binaryValue1 = myReader.ReadSByte();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryValue1);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "Int16":
                                        Int16 binaryValue2 = myReader.ReadInt16();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryValue2);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "Int32":
                                        int myTempValue = myReader.ReadInt32();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, myTempValue);
                                        myStrBuilder.AppendLine();
                                        break;
                                    // An unknown field type still adds a line with the field's
                                    // name and no value.
                                    default:
                                        break;
                                }
                                // Each field becomes one line of text with line breaks and NUL
                                // padding removed, so that splitting on ':' later gives a name and
                                // a value.
                                myStrBuilder.Replace('\n', ' ');
                                myStrBuilder.Replace('\r', ' ');
                                myStrBuilder.Replace('\0', ' ');
                                rescueET.Add(myStrBuilder.ToString().Trim());
                                myStrBuilder.Remove(0, myStrBuilder.Length);
                                myStrBuilder = new StringBuilder();
                            }
                        }
                        // Once every marker has been paired, no more annotations are read.
                        if (markerIndex >= annotationMarkers.Count)
                        {
                            break;
                        }
                        if (disArray.Count > 0)
                        {
                            // The n-th known annotation block is paired with the n-th marker in
                            // arrival order. Unknown block types do not use up a marker.
                            AnnotationMarker marker = annotationMarkers[disArray[markerIndex]];
                            markerIndex++;
                            GenericSubAnn_SubInfo annInfo = new GenericSubAnn_SubInfo();
                            List<GenericSubAnn_SubInfo> gsaList = new List<GenericSubAnn_SubInfo>();
                            annInfo.Name = annData.AnnName;
                            // The annotation is placed at the marker's sample count, not at the
                            // block's byte position in the stream.
                            annInfo.OffSet = marker.Offset;
                            gsaList.Add(annInfo);
                            // Every gathered line becomes one entry. GsaSubInfoList index 0 is
                            // therefore the annotation name, and the field lines start at index 1.
                            foreach (string l in rescueET)
                            {
                                GenericSubAnn_SubInfo fieldInfo = new GenericSubAnn_SubInfo();
                                fieldInfo.Name = (l.ToString().Split(':')[0]);
                                // The value is the text after the last ':', so a value that itself
                                // contains ':' keeps only its final part.
                                fieldInfo.Value = (l.ToString().Split(':').LastOrDefault());
                                gsaList.Add(fieldInfo);
                            }
                            RescueAnnotationRecord rescueAnnotationRecord = new RescueAnnotationRecord(marker.Offset, rescue, annData.AnnName, gsaList);
                            eventsInRescues.Add(rescueAnnotationRecord);
                            rescueET = new List<string>();
                        }
                    }
                    // This moves to the next 64-byte boundary. Positions up to 64 go straight to
                    // 64. For example, 129 becomes 192, and 192 stays.
                    int posMod = 0;
                    if (myBlockXMLStream.Position > 64)
                    {
                        posMod = Convert.ToInt32(myBlockXMLStream.Position) % 64;
                        if (posMod != 0)
                        {
                            myBlockXMLStream.Position += 64 - posMod;
                        }
                    }
                    else
                    {
                        myBlockXMLStream.Position += (64 - myBlockXMLStream.Position);
                    }
                }

                List<string> configValues = new List<string>();
                // Only config annotations are used here. Field index 4 of each holds the
                // backslash-separated values.
                List<RescueMetaData> configRecords = eventsInRescues.Where(d => d.GetType() == typeof(RescueAnnotationRecord) && d.AnnotationName == NonTranslatedResources.Config).ToList();
                // One entry is added per epoch even when no config record falls in that segment,
                // in which case its list is empty.
                Dictionary<int, List<String>> configDictionary = new Dictionary<int, List<string>>();
                // Segment o covers records between epoch o and epoch o+1. The last epoch takes
                // every record after it. Dictionary keys start at 1.
                foreach (int epoch in epochOffsets)
                {
                    foreach (RescueAnnotationRecord record in configRecords)
                    {
                        // The last epoch takes only records strictly after it, and the other
                        // epochs take records strictly between two epochs. A record exactly at an
                        // epoch offset, or before the first epoch, belongs to no segment.
                        if (record.DataOffset > epochOffsets.Last() && epoch == epochOffsets.Last())
                        {
                            List<string> configParts = new List<string>();
                            // Index 4 is the fourth field line after the leading name entry. A
                            // config block with fewer lines throws here, and the catch ends this
                            // stage.
                            configParts.AddRange(record.GsaSubInfoList[4].Value.Split('\\'));
                            // The text ends with a backslash, so the final empty part is dropped.
                            configParts.RemoveAt(configParts.Count - 1);
                            configValues.AddRange(configParts);
                        }
                        else if (epoch != epochOffsets.Last() && record.DataOffset > epochOffsets[o] && record.DataOffset < epochOffsets[o + 1])
                        {
                            List<string> configParts = new List<string>();
                            configParts.AddRange(record.GsaSubInfoList[4].Value.Split('\\'));
                            configParts.RemoveAt(configParts.Count - 1);
                            configValues.AddRange(configParts);
                        }
                    }
                    o++;
                    configDictionary.Add(o, configValues);
                    configValues = new List<string>();
                }
                o = 0;
                // A blank config is set first, so ConfigData is not null when no segment matches.
                rescue.ConfigData = new AEDConfigurationData();
                int configArraySize;
                List<int> annDisArray;
                foreach (List<string> configList in configDictionary.Values)
                {
                    // When the known key list is not 51 long, snapshots with 50 or more values
                    // have set positions removed to fit it. Removing in descending order keeps the
                    // lower indices valid while removing.
                    configArraySize = Globals.ConfigKeysList.Count;
                    if (!configArraySize.Equals(51))
                    {
                        annDisArray = new List<int>();
                        if (configList.Count >= 50)
                        {
                            // For example, with 46 known keys and a 50-value snapshot, positions
                            // 48, 47, 45 and 44 are removed, leaving 46 values.
                            annDisArray = new List<int> { 44, 45, 47, 48 };
                            configArraySize = configList.Count;
                            if (configArraySize.Equals(51))
                            {
                                configArraySize = Globals.ConfigKeysList.Count;
                                if (configArraySize.Equals(46))
                                {
                                    // For example, a 51-value snapshot with 46 known keys loses
                                    // positions 49, 48, 47, 45 and 44 and also ends with 46
                                    // values.
                                    annDisArray = new List<int> { 44, 45, 47, 48, 49 };
                                }
                                else
                                {
                                    // With 51 values and a key count other than 46, position 47 is
                                    // kept and position 49 is removed instead.
                                    annDisArray = new List<int> { 44, 45, 48, 49 };
                                }
                            }

                            foreach (var d in annDisArray.OrderByDescending(s => s))
                            {
                                // RemoveAt works on the list stored in configDictionary itself, so
                                // the removal changes that stored list in place.
                                configList.RemoveAt(d);
                            }
                        }
                    }
                    // The first segment whose value count equals the key count wins. Any segment
                    // that fails before a match sets SnapShotDataError.
                    if (configList.Count == Globals.ConfigKeysList.Count)
                    {
                        AEDConfigurationData configData = DataConverter.GenerateEmptyConfig();
                        PopulateConfigData(configData, configList);
                        rescue.ConfigData = configData;
                        rescue.SnapShotDataError = false;
                        rescue.ConfigData.AcceptChanges();
                        int utcOffset;
                        // A time zone that cannot be parsed leaves the UTC offset at 0.
                        int.TryParse(rescue.ConfigData.TimeZoneFld.Value, out utcOffset);
                        rescue.SnapShotUTCOffset = utcOffset;
                        break;
                    }
                    // Whenever any segment matches, the flag ends false, because the match resets
                    // it and breaks. It ends true only when every segment fails, and it is left
                    // untouched when there are no segments.
                    rescue.SnapShotDataError = true;
                }

                // The summary is built only from a device-info list with exactly 16 entries. That
                // count is checked below.
                AEDSummaryData myAedSummaryData = new AEDSummaryData();
                myGsaList = new List<GenericSubAnn_SubInfo>();
                List<RescueMetaData> deviceInfoRecords = eventsInRescues.Where(d => d.GetType() == typeof(RescueAnnotationRecord) && d.AnnotationName == NonTranslatedResources.DeviceInfo).ToList();
                List<List<GenericSubAnn_SubInfo>> deviceInfoLists = new List<List<GenericSubAnn_SubInfo>>();
                // Grouping follows the same segment rule as the config loop above, but all matches
                // go into one flat list in segment order.
                foreach (int epoch in epochOffsets)
                {
                    foreach (RescueAnnotationRecord item in deviceInfoRecords)
                    {
                        if ((item.DataOffset > epochOffsets.Last()) && (epoch == epochOffsets.Last()))
                        {
                            deviceInfoLists.Add(item.GsaSubInfoList);
                        }
                        else if ((epoch != epochOffsets.Last()) && (item.DataOffset > epochOffsets[o]) && (item.DataOffset < epochOffsets[o + 1]))
                        {
                            deviceInfoLists.Add(item.GsaSubInfoList);
                        }
                    }
                    o++;
                }
                // The newest device-info list with exactly 16 entries is used. Without one,
                // AEDData is left null.
                for (int b = deviceInfoLists.Count - 1; b >= 0; b--)
                {
                    if (deviceInfoLists[b].Count == 16)
                    {
                        myGsaList = deviceInfoLists[b];
                        break;
                    }
                }
                // myGsaList was reset to an empty list above, so its Count stays 0 when no
                // 16-entry list was found.
                if (myGsaList.Count > 0)
                {
                    // The summary starts from the device's XML summary and is then overwritten
                    // with the device-info values.
                    myAedSummaryData.ImportValues(aedData.Data, true);
                    rescue.AEDData = PopulateSummaryData(myAedSummaryData, myGsaList);
                }
                else
                {
                    rescue.AEDData = null;
                }
            }
            catch
            {
            }
            // These assignments run even after a failure inside either try block, so the rescue
            // carries whatever events and waveforms were decoded before the failure.
            rescue.Events = eventsInRescues;
            rescue.ECGData = myEcgData;
            rescue.PuckData = puckData;
        }

        /// <summary>
        /// Confirms the end of data. It accepts the end of the stream or up to 63 words of 0xFFFF.
        /// If any other word appears, the stream steps back so that word is decoded normally.
        /// </summary>
        private bool CheckEndOfData(System.IO.MemoryStream myBlockXMLStream, System.IO.BinaryReader myReader)
        {
            // count runs from 1 to 63, so at most 63 filler words are read. If all of them are
            // 0xFFFF, the end is accepted and the stream is left after them.
            for (int count = 1; count < 64; count++)
            {
                if (myBlockXMLStream.Position >= myBlockXMLStream.Length)
                {
                    return true;
                }
                if (myReader.ReadUInt16() != 0xFFFF)
                {
                    // Only the last, non-filler word is stepped back. Any 0xFFFF words read before
                    // it stay consumed and are not decoded.
                    myBlockXMLStream.Position -= 2;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills the summary's firmware, serial and model from a device-info list. Every other
        /// summary field is cleared to null first.
        /// </summary>
        private AEDSummaryData PopulateSummaryData(AEDSummaryData summaryData, List<GenericSubAnn_SubInfo> deviceInfo)
        {
            // firmwareVersion holds the value imported from the XML summary, or the empty string
            // when there is none.
            string firmwareVersion = string.Empty;
            if (summaryData != null && summaryData.FirmwareVer != null)
            {
                firmwareVersion = summaryData.FirmwareVer;
            }
            // The imported firmware text was copied above, so clearing every field here does not
            // lose it.
            foreach (XMLFieldString field in summaryData.Fields)
            {
                field.Value = null;
            }
            // The firmware text is the version and the build joined by the separator. A missing
            // entry throws here.
            summaryData.FirmwareVer = deviceInfo.Where(d => d.Name == NonTranslatedResources.DeviceInfoFirmware).FirstOrDefault().Value.ToString();
            summaryData.FirmwareVer = summaryData.FirmwareVer + NonTranslatedResources.FirmwareSeparator + deviceInfo.Where(d => d.Name == NonTranslatedResources.DeviceInfoFirmwareBuild).FirstOrDefault().Value.ToString();
            // The value that came from the imported summary wins whenever the two differ. The
            // device-info text is kept only when it is equal.
            if (summaryData != null && !summaryData.FirmwareVer.Equals(firmwareVersion))
            {
                summaryData.FirmwareVer = firmwareVersion;
            }
            // Serial and model come only from the device-info list. A missing entry throws, and
            // the caller's catch leaves rescue.AEDData unassigned.
            summaryData.Serial = deviceInfo.Where(d => d.Name == NonTranslatedResources.DeviceInfoSerial).FirstOrDefault().Value.ToString();
            summaryData.Model = deviceInfo.Where(d => d.Name == NonTranslatedResources.DeviceInfoModel).FirstOrDefault().Value.ToString();
            return summaryData;
        }

        /// <summary>
        /// The highest record number among rescue-type records. Numbers that cannot be parsed count
        /// as 0.
        /// </summary>
        private int GetMaxRecordNumber(XmlNode rootNode)
        {
            // maxNumber starts at 0. With no rescue records the result is 0, and FindDataMaxRescue
            // then searches below 1, which finds nothing.
            int maxNumber = 0;
            // Node selection uses the current schemaPrefix, so the rescue schema prefix must be
            // registered before this runs, as ToRescues2 does.
            foreach (XmlNode node in rootNode.SelectNodes(schemaPrefix + ":" + Key.XmlRescueRecordValue, nsmgr))
            {
                if (IsRescueRecord(node))
                {
                    int number;
                    // A record with no number element makes InnerText throw, and nothing in this
                    // method catches it.
                    int.TryParse(node.SelectSingleNode(schemaPrefix + ":" + Key.RecordNumber, nsmgr).InnerText, out number);
                    if (number > maxNumber)
                    {
                        maxNumber = number;
                    }
                }
            }
            return maxNumber;
        }

        /// <summary>
        /// Reads the record-number child as an integer. Text that is not an integer gives 0.
        /// </summary>
        private int GetRecordNumber(XmlNode node)
        {
            int number;
            int.TryParse(node.SelectSingleNode(schemaPrefix + ":" + Key.RecordNumber, nsmgr).InnerText, out number);
            return number;
        }

        /// <summary>
        /// Only record types 4 and 5 count as rescues. A type field that is not an integer throws.
        /// </summary>
        private bool IsRescueRecord(XmlNode node)
        {
            // The cast accepts any integer. Only the two values listed in RescueRecordType pass
            // the test below.
            RescueRecordType recordType = (RescueRecordType)int.Parse(node.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueRecordTypeValue, nsmgr).InnerText);
            return recordType == RescueRecordType.Rescue || recordType == RescueRecordType.RescueContinued;
        }

        /// <summary>
        /// Returns the rescue record with the largest number below that of previousNode, or below
        /// max + 1 when previousNode is null. Calling it repeatedly walks the rescues from newest
        /// to oldest. For example, numbers 3, 7 and 5 are visited as 7, 5, 3.
        /// </summary>
        private XmlNode FindDataMaxRescue(XmlNode previousNode, XmlNode rootNode)
        {
            int maxNumber;
            int number;
            XmlNode foundNode = null;
            int foundNumber = 0;
            if (rootNode == null)
            {
                return null;
            }
            if (previousNode != null)
            {
                // The next search bound is the previous node's own number, so each call returns a
                // strictly lower number and the walk always ends.
                maxNumber = GetRecordNumber(previousNode);
            }
            else
            {
                maxNumber = GetMaxRecordNumber(rootNode);
                // Adding 1 lets the highest-numbered record itself pass the strict below-bound
                // test.
                maxNumber++;
            }
            foreach (XmlNode node in rootNode.SelectNodes(schemaPrefix + ":" + Key.XmlRescueRecordValue, nsmgr))
            {
                if (IsRescueRecord(node))
                {
                    number = GetRecordNumber(node);
                    // The comparison is strict, so of several records sharing a number only the
                    // first one in document order is returned. A record numbered 0 is never
                    // returned.
                    if (number < maxNumber && number > foundNumber)
                    {
                        // foundNumber starts at 0 and only rises, so the node returned has the
                        // largest number below the bound.
                        foundNumber = number;
                        foundNode = node;
                    }
                }
            }
            return foundNode;
        }

        /// <summary>
        /// extracts all rescue ecg data and information from rescue node passed in.  creates AEDECGData object for data fields
        /// </summary>
        /// <param name="rNode"></param>
        /// <param name="dataFile"></param>
        /// <param name="aedData"></param>
        /// <param name="rescData"></param>
        /// <returns>rescue records</returns>
        private AEDRescueData ReadRescueNODE(XmlNode rNode, FileInfo dataFile, AED aedData, ResFormatXmlData rescData)
        {
            // Builds one rescue from an index node. Any failure is swallowed, and the result is
            // null or partly filled.
            System.IO.MemoryStream stream;
            // rescue is only created once every index field has parsed and the slice has loaded. A
            // failure before that point returns null.
            AEDRescueData rescue = null;
            // MinValue remains the incident time when the node has neither a date element nor an
            // epoch element.
            DateTime epochTime = DateTime.MinValue;
            Int64 file2RescueStart;

            try
            {
                int rescNum = int.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.RecordNumber, nsmgr).InnerText);

                XmlNode dateTimeNode = rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlFileDataTimeSchemaNameSpaceValue, nsmgr);
                if (dateTimeNode != null)
                {
                    // The epoch-seconds node, if present, overrides this date text.
                    epochTime = DateTime.Parse(dateTimeNode.InnerText);
                }
                XmlNode eTimeNode = rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueSchemaNameSpaceEpochValue, nsmgr);
                if (eTimeNode != null)
                {
                    int eTime = int.Parse(eTimeNode.InnerText);
                    epochTime = Globals.EPOCH.AddSeconds(eTime);
                }
                int rescueInfo = int.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueSchemaNameSpaceRescueCountValue, nsmgr).InnerText);
                int dataSchemaVersion = int.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueSchemaNameSpaceVerValue, nsmgr).InnerText);
                // length is passed to the decoders as the sample width. Only 32 and 33 produce
                // samples there.
                int length = int.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlFileAttributeLengthSchemaNameSpaceValue, nsmgr).InnerText);
                // dataFormat picks the decoder further down. Values other than 3 and 4 run no
                // decoder.
                int dataFormat = int.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlFileDataSchemaValue, nsmgr).InnerText);
                // dataV and dataLength select the slice read below, and offSet minus dataV becomes
                // the sample start within that slice.
                long dataV = long.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueDataV1, nsmgr).InnerText);
                long offSet = long.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueDataV2, nsmgr).InnerText);
                long dataLength = long.Parse(rNode.SelectSingleNode(schemaPrefix + ":" + Key.XmlRescueDataV3, nsmgr).InnerText);

                // Only the rescue's slice of the raw file is loaded, starting at dataV. Offsets
                // below are therefore relative to dataV.
                stream = AedIO.ReadFromAEDToMemory(dataFile.FullName, dataV, dataLength);
                try
                {
                    // The stream's position just after loading is recorded here and passed to the
                    // decoders as endOfData.
                    file2RescueStart = stream.Position;

                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
                    {
                        rescue = new AEDRescueData() { RescueNum = rescNum };
                        // disArr starts empty for each rescue and is filled with marker indices by
                        // the decoder.
                        List<int> disArr = new List<int>();
                        IncidentData incident = new IncidentData();
                        incident.IncidentDateTime = epochTime;
                        // Each part keeps only its low digits. For example, record 1234, count
                        // 56789 and version 102 give "234-6789-2".
                        incident.IncidentID =
                            IncidentIdFormater(rescNum, 1000) + "-" +
                            IncidentIdFormater(rescueInfo, 10000) + "-" +
                            IncidentIdFormater(dataSchemaVersion, 100);
                        rescue.Incident = incident;
                        // The error flag is cleared per rescue so that one bad rescue does not
                        // stop the ones after it.
                        missing = false;

                        // Format 3 uses the older decoder and format 4 uses the newer one. Any
                        // other format returns a rescue with an incident but no decoded data.
                        if (dataFormat == 3)
                        {
                            // The format 3 decoder receives no AED argument and fills no summary.
                            // Its snapshot stage reads config only.
                            ReadRescueData(stream, br, rescue, offSet - dataV, file2RescueStart, length, disArr, rescData);
                        }
                        else if (dataFormat == 4)
                        {
                            ReadRescueData(stream, br, rescue, offSet - dataV, file2RescueStart, length, disArr, rescData, aedData);
                        }
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
            catch
            {
            }

            return rescue;
        }

        /// <summary>
        /// With a positive divisor, only the remainder is kept. For example, 12345 with 1000 gives
        /// "345". A divisor of 0 or less returns the full number.
        /// </summary>
        string IncidentIdFormater(int number, int divisor)
        {
            if (divisor <= 0)
            {
                return number.ToString();
            }
            else
            {
                // For a negative number, % keeps the sign, so -1234 with a divisor of 1000 gives
                // "-234".
                return ((number % divisor)).ToString();
            }
        }

        /// <summary>
        /// Decoder for data format 3. The data area may wrap around the end of the stream, and
        /// generic packets have no header or footer check.
        /// </summary>
        private void ReadRescueData(System.IO.MemoryStream myBlockXMLStream, System.IO.BinaryReader myReader, AEDRescueData rescue, Int64 dataStart, Int64 endOfData, int attrLength, List<int> disArray, ResFormatXmlData rfdata)
        {
            GenericSubAnn_SubInfo myGenericSubAnn_SubInfo;
            List<GenericSubAnn_SubInfo> myGenericSubAnn_SubInfoList;
            GenericSubAnnDataType myDataType;
            UInt16 myRead;
            // These locals have the same meaning as in the format 4 decoder. Here, though, the CPR
            // trace gets no padding and generic packets carry no footer.
            int timeStampValue = 0;
            int lastEcgOffset = 0;
            int epochOffset = 0;
            long firstEpochSeconds = 0;
            int myValue;
            int packetValue;
            int calDataByteMask;
            int calDataByteMask2;
            List<RescueMetaData> eventsInRescues = new List<RescueMetaData>();
            List<short> waveformData = new List<short>();
            List<short> puckWaveform = new List<short>();
            Dictionary<int, AnnotationMarker> annotationMarkers = new Dictionary<int, AnnotationMarker>();
            ResFormatECG_DataSubAnn myResFormatECG_DataSubAnn;
            DataDefinition myDataDefinition;
            ResFormatECG_refSubAnn myEcgRefSubAnn;
            List<GenericSubAnn_SubInfo> myGsaList;
            GenericSubAnn_SubInfo myGsa;
            string myDisplayName;
            string modifiedName;
            RescueSubAnnotation myRescueSubAnnotation;
            RescueHVStateRecord myRescueHVStateRecord;
            RescuePacePulseDetectRecord myRescuePacePulseDetectRecord;
            StringBuilder myStrBuilder;
            bool ecgEvent = false;
            bool packetsValid;
            ushort dataId;
            BitReader br;
            ECGData myEcgData = new ECGData();
            PuckData puckData = new PuckData();

            myBlockXMLStream.Position = dataStart;
            // streamLength is the slice length. It marks where a wrapped read turns back to
            // position 0.
            long streamLength = myReader.BaseStream.Length;
            long readEnd;
            // When the end lies before the start, the data wraps. Reading runs to the end of the
            // stream and then continues from 0 up to endOfData.
            if (endOfData < dataStart)
            {
                readEnd = streamLength;
            }
            else
            {
                readEnd = endOfData;
            }

            // While the data wraps, readEnd is first the stream length and becomes endOfData after
            // the jump to 0 at the bottom of the loop.
            while (myBlockXMLStream.Position < readEnd)
            {
                try
                {
                    dataId = myReader.ReadUInt16();
                    br = new BitReader(dataId);
                    lastEcgOffset = waveformData.Count * 4;
                    // In this format the end-of-disclosures word alone ends the data, with no
                    // check for a 0xFFFF run.
                    if (dataId.ToString("X4") == Resource_EN.EndOfDisclosures)
                    {
                        break;
                    }

                    if (br.BitAt(15) == false)
                    {
                        if (attrLength == 32)
                        {
                            br.BitAt(13);
                            br.BitAt(12);
                            short preWave = (short)(dataId & 0xfff);
                            waveformData.Add(preWave);
                            myReader.ReadUInt16();
                        }
                        else if (attrLength == 33)
                        {
                            // The sample is stored before the three following words are read. If
                            // the stream runs out, the ECG sample stays and its CPR value is lost,
                            // so the two traces can differ in length.
                            short preWave = (short)(dataId & 0xfff);
                            waveformData.Add(preWave);
                            // In this format the CPR bits sit at 8 to 10 and the next three words
                            // are taken as samples without checking bit 15.
                            ushort preWaveData = (ushort)((dataId >> 8) & 7);
                            ushort curData = (ushort)((myReader.ReadUInt16() >> 8) & 7);
                            ushort nextData = (ushort)((myReader.ReadUInt16() >> 8) & 7);
                            ushort CpcrData = (ushort)((myReader.ReadUInt16() >> 8) & 7);
                            // The packing order is the same as in width 33 of format 4: the first
                            // word's field is highest. Fields 1, 2, 3 and 4 give 668.
                            int CPR_window = ((nextData << 3) | CpcrData);
                            CPR_window |= (curData << 6);
                            CPR_window |= (preWaveData << 9);
                            puckWaveform.Add((short)CPR_window);
                        }
                    }
                    else
                    {
                        // Section 7 has no case in this switch, so it falls to default, where only
                        // the id word is consumed.
                        byte dataIdEnumSection = (byte)((dataId >> 12) & 7);
                        switch (dataIdEnumSection)
                        {
                            case 0x0:
                                break;
                            case 0x1:
                                bool flag = br.BitAt(11);
                                int annotationIndex = dataId & 2047;
                                disArray.Add(annotationIndex);
                                annotationMarkers[annotationIndex] = new AnnotationMarker(waveformData.Count, flag);
                                break;
                            case 0x2:
                            case 0x3:
                            case 0x4:
                            case 0x5:
                                int strEnum = dataId >> 8;
                                // Data sub-annotations are matched on the high byte as two hex
                                // digits against digits 3 and 4 of each key.
                                String hexid = strEnum.ToString("X2");
                                myResFormatECG_DataSubAnn = null;
                                myDataDefinition = null;
                                myDisplayName = string.Empty;
                                calDataByteMask = 0;
                                calDataByteMask2 = 0;
                                myRescueSubAnnotation = new RescueSubAnnotation();
                                myRescueHVStateRecord = new RescueHVStateRecord();
                                myRescuePacePulseDetectRecord = new RescuePacePulseDetectRecord();
                                myGsaList = new List<GenericSubAnn_SubInfo>();
                                myGsa = new GenericSubAnn_SubInfo();
                                modifiedName = "0x" + dataId.ToString("X4");
                                if (rfdata.EcgBlock_refSubAnn.ContainsKey(modifiedName))
                                {
                                    myEcgRefSubAnn = rfdata.EcgBlock_refSubAnn[modifiedName];
                                    myGsa.Name = myEcgRefSubAnn.Name;
                                    if (modifiedName == "0x3E87")
                                    {
                                        rescue.NumOFShocks++;
                                    }
                                    myGsa.Value = string.Empty;
                                    myGsaList.Add(myGsa);
                                    if (ecgEvent == false && timeStampValue != 0)
                                    {
                                        if (modifiedName == "0x3E86")
                                        {
                                            myRescuePacePulseDetectRecord = new RescuePacePulseDetectRecord(timeStampValue / 4, rescue, myEcgRefSubAnn.Name, myGsaList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myEcgRefSubAnn.Name, myGsaList);
                                            timeStampValue = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (modifiedName == "0x3E86")
                                        {
                                            myRescuePacePulseDetectRecord = new RescuePacePulseDetectRecord(waveformData.Count, rescue, myEcgRefSubAnn.Name, myGsaList);
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myEcgRefSubAnn.Name, myGsaList);
                                        }
                                    }

                                    if (myRescueSubAnnotation.AnnotationType != null)
                                    {
                                        eventsInRescues.Add(myRescueSubAnnotation);
                                    }
                                    else
                                    {
                                        eventsInRescues.Add(myRescuePacePulseDetectRecord);
                                    }
                                    break;
                                }
                                foreach (string hexKey in rfdata.EcgBlock_dataSubAnn.Keys)
                                {
                                    // A new entry is made for every key tried, so the unknown-type
                                    // entry below starts empty.
                                    myGsa = new GenericSubAnn_SubInfo();
                                    // For example, id 0x2914 gives hexid "29", which would match
                                    // both a key "0x2900" and a key "0x29FF". The first such key
                                    // in enumeration order is used.
                                    if (hexKey.Substring(2, 2) == hexid)
                                    {
                                        myResFormatECG_DataSubAnn = rfdata.EcgBlock_dataSubAnn[hexKey];
                                        if (rfdata.DataDefinations.ContainsKey(myResFormatECG_DataSubAnn.MaskName[0]))
                                        {
                                            myDataDefinition = rfdata.DataDefinations[myResFormatECG_DataSubAnn.MaskName[0]];
                                        }
                                        if (myResFormatECG_DataSubAnn.Name != null && rfdata.DataDefinations.ContainsKey(myResFormatECG_DataSubAnn.Name))
                                        {
                                            myDataDefinition = rfdata.DataDefinations[myResFormatECG_DataSubAnn.Name];
                                        }
                                        calDataByteMask = Utility.ApplyMask(dataId, Int32.Parse(myResFormatECG_DataSubAnn.MaskValue[0].Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        if (myResFormatECG_DataSubAnn.MaskName.Count > 1)
                                        {
                                            calDataByteMask2 = Utility.ApplyMask(dataId, Int32.Parse(myResFormatECG_DataSubAnn.MaskValue[1].Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        }
                                        if (myDataDefinition != null)
                                        {
                                            foreach (DataDefEnum definitionEnum in myDataDefinition.DefEnums.Values)
                                            {
                                                if (calDataByteMask == definitionEnum.Value)
                                                {
                                                    myDisplayName = myDisplayName.Insert(0, myResFormatECG_DataSubAnn.MaskName[0] + "-" + definitionEnum.Name);
                                                }
                                                if (calDataByteMask2 != 0 && calDataByteMask2 == definitionEnum.Value)
                                                {
                                                    string enumsData = definitionEnum.Name;
                                                    myDisplayName = myDisplayName + " " + myResFormatECG_DataSubAnn.MaskName[1] + "-" + enumsData;
                                                }
                                            }
                                            myGsa.Name = myDisplayName;
                                            myGsaList.Add(myGsa);
                                            if (strEnum == 0x29)
                                            {
                                                if (ecgEvent == false && timeStampValue != 0)
                                                {
                                                    if (myResFormatECG_DataSubAnn.Name != null)
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(timeStampValue / 4, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                        timeStampValue = 0;
                                                    }
                                                    else
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                                    }
                                                }
                                                else
                                                {
                                                    if (myResFormatECG_DataSubAnn.Name != null)
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(waveformData.Count, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                    }
                                                    else
                                                    {
                                                        myRescueHVStateRecord = new RescueHVStateRecord(waveformData.Count, rescue, myDisplayName, myGsaList);
                                                    }
                                                }
                                                eventsInRescues.Add(myRescueHVStateRecord);
                                                break;
                                            }

                                            if (ecgEvent == false && timeStampValue != 0)
                                            {
                                                if (myResFormatECG_DataSubAnn.Name != null)
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                    timeStampValue = 0;
                                                }
                                                else
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                                }
                                            }
                                            else
                                            {
                                                if (myResFormatECG_DataSubAnn.Name != null)
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myResFormatECG_DataSubAnn.Name, myGsaList);
                                                }
                                                else
                                                {
                                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGsaList);
                                                }
                                            }
                                            eventsInRescues.Add(myRescueSubAnnotation);
                                            break;
                                        }
                                        // Uses the sub-annotation's name, or otherwise the mask
                                        // name with the raw value, for example "Lvl-5".
                                        myDisplayName = myResFormatECG_DataSubAnn.Name ?? myResFormatECG_DataSubAnn.MaskName[0] + "-" + calDataByteMask;
                                        myGsa.Name = myDisplayName;
                                        myGsaList.Add(myGsa);
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGsaList);
                                        }
                                        eventsInRescues.Add(myRescueSubAnnotation);
                                        break;
                                    }
                                    // As in format 4, the unknown-type record is added only when
                                    // the last key is reached without a match. An empty dictionary
                                    // adds nothing.
                                    if (hexKey == Enumerable.Last(rfdata.EcgBlock_dataSubAnn.Keys))
                                    {
                                        myGsa.Name = Resource_EN.UnknownType;
                                        myGsa.Value = dataId.ToString("X4");
                                        myGsaList.Add(myGsa);
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGsaList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGsaList);
                                        }
                                        eventsInRescues.Add(myRescueSubAnnotation);
                                    }
                                }
                                break;
                            // Format 3 generic packets: the id word itself holds the type and the
                            // packet count, and the payload words follow directly. There is no
                            // footer to skip.
                            case 0x6:
                                ResFormatGenericSubAnn myGenericSubAnn = rfdata.EcggenericSubAnn;
                                // This format uses the Header masks and applies them to the id
                                // word itself. There is no separate type word.
                                string myDType = myGenericSubAnn.Header.HexType_msk;
                                string myNPacket = myGenericSubAnn.Header.HexNum_pckt_msk;
                                myGenericSubAnn_SubInfoList = new List<GenericSubAnn_SubInfo>();
                                if (myDType.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                {
                                    myDType = myDType.Substring(2);
                                }
                                if (myNPacket.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                                {
                                    myNPacket = myNPacket.Substring(2);
                                }
                                myValue = Utility.ApplyMask(dataId, Int32.Parse(myDType, System.Globalization.NumberStyles.HexNumber));
                                Int32 myPacketCount = Utility.ApplyMask(dataId, Int32.Parse(myNPacket, System.Globalization.NumberStyles.HexNumber));
                                if (myGenericSubAnn.DataTypes.ContainsKey(myValue))
                                {
                                    myDataType = myGenericSubAnn.DataTypes[myValue];
                                    // A count mismatch leaves the payload words unread, so the
                                    // next loop steps decode them as ordinary words.
                                    if (!myPacketCount.Equals(myDataType.Packets.Count))
                                    {
                                        break;
                                    }
                                    packetValue = 0;
                                    if (myValue == 2)
                                    {
                                        myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[0].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise2 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        packetValue = ((bitwise << shiftCheck) | bitwise2);
                                        timeStampValue = packetValue + epochOffset;
                                        myGenericSubAnn_SubInfo.Name = NonTranslatedResources.EventBeforeEcgTimeStamp;
                                        myGenericSubAnn_SubInfo.OffSet = packetValue + epochOffset;
                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        eventsInRescues.Add(new RescueTimeStampRecord((packetValue + epochOffset) / 4, rescue, NonTranslatedResources.EventBeforeEcgTS, myGenericSubAnn_SubInfoList));
                                        // No footer follows in this format, so the stream already
                                        // sits at the next word after the two payload words.
                                        break;
                                    }
                                    if (myValue == 10)
                                    {
                                        myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[0].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise2 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise3 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck1 = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        packetValue = (((bitwise2 << shiftCheck1) | bitwise3) | (bitwise << (shiftCheck1 + shiftCheck)));
                                        myGenericSubAnn_SubInfo.Name = NonTranslatedResources.EcgStart;
                                        myGenericSubAnn_SubInfo.OffSet = packetValue + epochOffset;
                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        // The ECG-start record here is named with an " Epoch"
                                        // suffix and is added whatever the start value.
                                        eventsInRescues.Add(new RescueTimeStampRecord((packetValue + epochOffset) / 4, rescue, NonTranslatedResources.EcgStart + " Epoch", myGenericSubAnn_SubInfoList));
                                        ecgEvent = true;
                                        // In this format the start record is always added, but
                                        // padding is only added at or below the limit.
                                        if ((packetValue + epochOffset) <= 5400000)
                                        {
                                            // Only the ECG trace is padded here. The CPR trace
                                            // gets no -1 values.
                                            for (int iter = 0; iter < ((packetValue + epochOffset - lastEcgOffset) / 4); iter++)
                                            {
                                                waveformData.Add(-1);
                                            }
                                        }
                                        break;
                                    }
                                    if (myValue == 12)
                                    {
                                        myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[0].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise2 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[1].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            break;
                                        }
                                        int bitwise3 = Utility.ApplyMask(myRead, Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        int shiftCheck1 = Utility.FindMaskDigits(Int32.Parse(myDataType.Packets[2].MaskNameValue[0].MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber));
                                        packetValue = (((bitwise2 << shiftCheck1) | bitwise3) | (bitwise << (shiftCheck1 + shiftCheck)));
                                        myGenericSubAnn_SubInfo.Name = NonTranslatedResources.EpochSeconds;
                                        myGenericSubAnn_SubInfo.OffSet = packetValue;
                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        if (firstEpochSeconds == 0)
                                        {
                                            firstEpochSeconds = packetValue;
                                        }
                                        long curOff = (packetValue - firstEpochSeconds) * 1000L;
                                        // For example, a base of 5000 and a value of 5002 give an
                                        // epochOffset of 2000 and a record at sample 500.
                                        epochOffset = Int32.Parse(curOff.ToString());
                                        eventsInRescues.Add(new RescueTimeStampRecord(epochOffset / 4, rescue, NonTranslatedResources.EpochSeconds + " Epoch", myGenericSubAnn_SubInfoList));
                                        break;
                                    }
                                    if (myValue == 1)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue)) * Convert.ToDecimal(item.MultValue, System.Globalization.CultureInfo.InvariantCulture);
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueCapVoltsBatteryPcktRecord capVoltsRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            capVoltsRecord = new RescueCapVoltsBatteryPcktRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            capVoltsRecord = new RescueCapVoltsBatteryPcktRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(capVoltsRecord);
                                        // No footer skip is needed here. The break goes straight
                                        // to the missing check after the switch.
                                        break;
                                    }
                                    if (myValue == 3)
                                    {
                                        int bitMask1 = 0;
                                        int bitMask2 = 0;
                                        calDataByteMask = 0;
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            foreach (MskNameValue item in myPacket.MaskNameValue)
                                            {
                                                myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                                int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                                if (item.MaskName.Contains("High"))
                                                {
                                                    bitMask1 = Utility.ApplyMask(myRead, pckMaskValue);
                                                }
                                                else if (item.MaskName.Contains(Key.LOW))
                                                {
                                                    bitMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                    int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                    calDataByteMask = ((bitMask1 << bitShiftValue) | bitMask2);
                                                    myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                    myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                    myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                    break;
                                                }
                                            }
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueChangeBatteryVoltRecord batteryVoltRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            batteryVoltRecord = new RescueChangeBatteryVoltRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            batteryVoltRecord = new RescueChangeBatteryVoltRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(batteryVoltRecord);
                                        break;
                                    }
                                    if (myValue == 8)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue));
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueChangeImpedanceRecord impedanceRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            impedanceRecord = new RescueChangeImpedanceRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            impedanceRecord = new RescueChangeImpedanceRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(impedanceRecord);
                                        break;
                                    }
                                    // There is no separate type 4 branch in this decoder, so type
                                    // 4 packets take the general path further down.
                                    if (myValue == 5)
                                    {
                                        int bitMask1 = 0;
                                        int bitMask2 = 0;
                                        calDataByteMask = 0;
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            foreach (MskNameValue item in myPacket.MaskNameValue)
                                            {
                                                myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                                int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                                if (item.MaskName.Contains("High"))
                                                {
                                                    bitMask1 = Utility.ApplyMask(myRead, pckMaskValue);
                                                }
                                                else
                                                {
                                                    if (item.MaskName.Contains(Key.LOW))
                                                    {
                                                        bitMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                        int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                        calDataByteMask = ((bitMask1 << bitShiftValue) | bitMask2);
                                                        myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                        myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                        myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                        break;
                                                    }
                                                    myGenericSubAnn_SubInfo.Name = item.MaskName + "-";
                                                    calDataByteMask2 = Utility.ApplyMask(myRead, pckMaskValue);
                                                    if (rfdata.DataDefinations.ContainsKey(item.MaskName))
                                                    {
                                                        myDataDefinition = rfdata.DataDefinations[item.MaskName];
                                                        myGenericSubAnn_SubInfo.Value = myDataDefinition.DefEnums[calDataByteMask2].Name.ToString();
                                                    }
                                                    else
                                                    {
                                                        myGenericSubAnn_SubInfo.Value = calDataByteMask2.ToString();
                                                    }
                                                    myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                }
                                            }
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescueQRSDetectionRecord_New qrsRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            qrsRecord = new RescueQRSDetectionRecord_New(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            qrsRecord = new RescueQRSDetectionRecord_New(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(qrsRecord);
                                        break;
                                    }
                                    if (myValue == 6)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue));
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescuePromptStartedRecord promptStartedRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            if (myDataType.TypeName == null)
                                            {
                                                promptStartedRecord = new RescuePromptStartedRecord(timeStampValue / 4, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                            }
                                            else
                                            {
                                                promptStartedRecord = new RescuePromptStartedRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                            }
                                        }
                                        else if (myDataType.TypeName == null)
                                        {
                                            promptStartedRecord = new RescuePromptStartedRecord(waveformData.Count, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            promptStartedRecord = new RescuePromptStartedRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(promptStartedRecord);
                                        break;
                                    }
                                    if (myValue == 7 || myValue == 9)
                                    {
                                        packetsValid = true;
                                        foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            MskNameValue item = myPacket.MaskNameValue[0];
                                            myRead = myReader.ReadUInt16();
                                            if (!CheckLastWord(myRead))
                                            {
                                                packetsValid = false;
                                                break;
                                            }
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            decimal value2 = ((decimal)Utility.ApplyMask(myRead, pckMaskValue));
                                            myGenericSubAnn_SubInfo.Name = item.MaskName;
                                            myGenericSubAnn_SubInfo.Value = value2.ToString();
                                            myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                        }
                                        if (!packetsValid)
                                        {
                                            break;
                                        }
                                        RescuePromptsDoneRecord promptsDoneRecord;
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            if (myDataType.TypeName == null)
                                            {
                                                promptsDoneRecord = new RescuePromptsDoneRecord(timeStampValue / 4, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                            }
                                            else
                                            {
                                                promptsDoneRecord = new RescuePromptsDoneRecord(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                            }
                                        }
                                        else if (myDataType.TypeName == null)
                                        {
                                            promptsDoneRecord = new RescuePromptsDoneRecord(waveformData.Count, rescue, myDataType.Packets[0].MaskNameValue[0].MaskName, myGenericSubAnn_SubInfoList);
                                        }
                                        else
                                        {
                                            promptsDoneRecord = new RescuePromptsDoneRecord(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(promptsDoneRecord);
                                        break;
                                    }

                                    // This general path does no type 16 scaling and no enum
                                    // lookup, and it builds a plain RescueSubAnnotation.
                                    int highMask = 0;
                                    int lowMask = 0;
                                    calDataByteMask = 0;
                                    packetsValid = true;
                                    foreach (GenericSubAnnPacket myPacket in myDataType.Packets)
                                    {
                                        myRead = myReader.ReadUInt16();
                                        if (!CheckLastWord(myRead))
                                        {
                                            packetsValid = false;
                                            break;
                                        }
                                        foreach (MskNameValue item in myPacket.MaskNameValue)
                                        {
                                            myGenericSubAnn_SubInfo = new GenericSubAnn_SubInfo();
                                            int pckMaskValue = Int32.Parse(item.MaskValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
                                            if (item.MaskName.Contains("High"))
                                            {
                                                highMask = Utility.ApplyMask(myRead, pckMaskValue);
                                            }
                                            else
                                            {
                                                if (item.MaskName.Contains(Key.LOW))
                                                {
                                                    lowMask = Utility.ApplyMask(myRead, pckMaskValue);
                                                    int bitShiftValue = Utility.FindMaskDigits(pckMaskValue);
                                                    calDataByteMask = ((highMask << bitShiftValue) | lowMask);
                                                    myGenericSubAnn_SubInfo.Name = item.MaskName.Replace(Key.LOW, "-");
                                                    myGenericSubAnn_SubInfo.Value = calDataByteMask.ToString();
                                                    myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                                    break;
                                                }
                                                myGenericSubAnn_SubInfo.Name = item.MaskName + "-";
                                                int maskedValue = Utility.ApplyMask(myRead, pckMaskValue);
                                                myGenericSubAnn_SubInfo.Value = maskedValue.ToString();
                                                myGenericSubAnn_SubInfoList.Add(myGenericSubAnn_SubInfo);
                                            }
                                        }
                                    }
                                    if (!packetsValid)
                                    {
                                        break;
                                    }
                                    RescueSubAnnotation otherRecord;
                                    if (myDataType.TypeName != null)
                                    {
                                        if (ecgEvent == false && timeStampValue != 0)
                                        {
                                            otherRecord = new RescueSubAnnotation(timeStampValue / 4, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                            timeStampValue = 0;
                                        }
                                        else
                                        {
                                            otherRecord = new RescueSubAnnotation(waveformData.Count, rescue, myDataType.TypeName, myGenericSubAnn_SubInfoList);
                                        }
                                        eventsInRescues.Add(otherRecord);
                                        break;
                                    }
                                    // With no TypeName, the first entry's name labels the record.
                                    // First() throws if the type added no entry, and the catch
                                    // then drops the packet.
                                    if (ecgEvent == false && timeStampValue != 0)
                                    {
                                        otherRecord = new RescueSubAnnotation(timeStampValue / 4, rescue, myGenericSubAnn_SubInfoList.First().Name, myGenericSubAnn_SubInfoList);
                                        timeStampValue = 0;
                                    }
                                    else
                                    {
                                        otherRecord = new RescueSubAnnotation(waveformData.Count, rescue, myGenericSubAnn_SubInfoList.First().Name, myGenericSubAnn_SubInfoList);
                                    }
                                    eventsInRescues.Add(otherRecord);
                                    break;
                                }
                                // Reached only for a type code missing from DataTypes. No payload
                                // word was read, so dataId is still the id word.
                                myGsa = new GenericSubAnn_SubInfo();
                                myDisplayName = "Data-0x" + dataId.ToString("X4");
                                myGsa.Name = myDisplayName;
                                myGenericSubAnn_SubInfoList.Add(myGsa);
                                if (ecgEvent == false && timeStampValue != 0)
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                else
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                eventsInRescues.Add(myRescueSubAnnotation);
                                break;

                            // Only section 7 can reach this default, since sections 0 to 6 all
                            // have cases.
                            default:
                                myGsa = new GenericSubAnn_SubInfo();
                                myGenericSubAnn_SubInfoList = new List<GenericSubAnn_SubInfo>();
                                myDisplayName = "Data-0x" + dataId.ToString("X4");
                                myGsa.Name = myDisplayName;
                                myGenericSubAnn_SubInfoList.Add(myGsa);
                                if (ecgEvent == false && timeStampValue != 0)
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(timeStampValue / 4, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                else
                                {
                                    myRescueSubAnnotation = new RescueSubAnnotation(waveformData.Count, rescue, myDisplayName, myGenericSubAnn_SubInfoList);
                                }
                                eventsInRescues.Add(myRescueSubAnnotation);
                                break;
                        }
                    }
                    if (missing == true)
                    {
                        rescue.RescueReadError = true;
                        break;
                    }
                }
                catch
                {
                }
                // When a read reaches the end of the stream, reading wraps to 0 and continues up
                // to the original end.
                if (myBlockXMLStream.Position == streamLength)
                {
                    // This runs after every word, including one that threw, so a read that stopped
                    // exactly at the stream end still wraps to 0.
                    myBlockXMLStream.Position = 0;
                    readEnd = endOfData;
                }
            }
            myEcgData.SamplesPerSecond = 250;
            myEcgData.MVPerValue = .003076172F;
            myEcgData.GPerValue = .003076172F;
            myEcgData.ZeroPointOffset = -2048;
            puckData.SamplesPerSecond = 250;
            puckData.ZeroPointOffset = -2048;
            myEcgData.WaveformData = waveformData.ToArray();
            puckData.WaveformData = puckWaveform.ToArray();

            try
            {
                myBlockXMLStream.Position = 0;
                myStrBuilder = new StringBuilder();
                List<string> rescueET = new List<string>();
                string data2 = string.Empty;
                int markerIndex = 0;
                int o = 0;
                long annotationEnd = 0;
                List<RescueMetaData> epochRecords = eventsInRescues.Where(d => d.GetType() == typeof(RescueTimeStampRecord) && d.GsaSubInfoList.First().Name == NonTranslatedResources.EpochSeconds).ToList();
                List<int> epochOffsets = new List<int>();
                foreach (RescueMetaData epochRecord in epochRecords)
                {
                    epochOffsets.Add(epochRecord.DataOffset);
                }
                // A negative start means the annotation blocks wrap too. They are read to the end
                // of the stream first, then from 0.
                if (dataStart < 0)
                {
                    annotationEnd = streamLength;
                }
                else
                {
                    annotationEnd = dataStart;
                }

                while (myBlockXMLStream.Position < annotationEnd)
                {
                    if (missing == true)
                    {
                        break;
                    }
                    long position = myBlockXMLStream.Position;
                    int offset = int.Parse(position.ToString());
                    int benumber = myReader.ReadByte();
                    if (rfdata.Annotations.ContainsKey(benumber))
                    {
                        ResFormatAnn annData = rfdata.Annotations[benumber];
                        foreach (ResFormatAnnField item in annData.AnnFields.Values)
                        {
                            if (item.AnnFldName != NonTranslatedResources.Timestamp)
                            {
                                myBlockXMLStream.Position = offset + item.AnnFldOffset;
                                myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationName, (item.AnnFldName));
                                switch (item.AnnFldType)
                                {
                                    case "Byte":
                                        byte binary = myReader.ReadByte();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binary);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "UInt16":
                                        UInt16 binaryValue = myReader.ReadUInt16();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryValue);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "UInt32":
                                        UInt32 binaryU4Value = myReader.ReadUInt32();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryU4Value);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "Array":
                                        byte[] byteArray = new byte[int.Parse(item.AnnFldSize)];
                                        byteArray = myReader.ReadBytes(int.Parse(item.AnnFldSize));
                                        data2 = new System.Text.ASCIIEncoding().GetString(byteArray);
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, data2.Trim());
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "Int16":
                                        Int16 binaryValue2 = myReader.ReadInt16();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, binaryValue2);
                                        myStrBuilder.AppendLine();
                                        break;
                                    case "Int32":
                                        int myTempValue = myReader.ReadInt32();
                                        myStrBuilder.AppendFormat(NonTranslatedResources.AnnotationValue, myTempValue);
                                        myStrBuilder.AppendLine();
                                        break;
                                    default:
                                        break;
                                }
                                myStrBuilder.Replace('\n', ' ');
                                myStrBuilder.Replace('\r', ' ');
                                myStrBuilder.Replace('\0', ' ');
                                rescueET.Add(myStrBuilder.ToString().Trim());
                                myStrBuilder.Remove(0, myStrBuilder.Length);
                                myStrBuilder = new StringBuilder();
                            }
                        }
                        if (markerIndex >= annotationMarkers.Count)
                        {
                            break;
                        }
                        if (disArray.Count > 0)
                        {
                            AnnotationMarker marker = annotationMarkers[disArray[markerIndex]];
                            markerIndex++;
                            GenericSubAnn_SubInfo annInfo = new GenericSubAnn_SubInfo();
                            List<GenericSubAnn_SubInfo> gsaList = new List<GenericSubAnn_SubInfo>();
                            annInfo.Name = annData.AnnName;
                            annInfo.OffSet = marker.Offset;
                            gsaList.Add(annInfo);
                            foreach (string l in rescueET)
                            {
                                // The whole "name: value" line is kept as the entry name. The
                                // config loading below depends on that.
                                gsaList.Add(new GenericSubAnn_SubInfo() { Name = l.ToString() });
                            }
                            RescueAnnotationRecord rescueAnnotationRecord = new RescueAnnotationRecord(marker.Offset, rescue, annData.AnnName, gsaList);
                            eventsInRescues.Add(rescueAnnotationRecord);
                            rescueET = new List<string>();
                        }
                    }
                    int posMod = 0;
                    if (myBlockXMLStream.Position > 64)
                    {
                        posMod = Convert.ToInt32(myBlockXMLStream.Position) % 64;
                        if (posMod != 0)
                        {
                            myBlockXMLStream.Position += 64 - posMod;
                        }
                    }
                    else
                    {
                        myBlockXMLStream.Position += (64 - myBlockXMLStream.Position);
                    }
                    // The wrap check follows the boundary step, so a block ending exactly at the
                    // stream length makes reading continue from position 0.
                    if (myBlockXMLStream.Position == streamLength)
                    {
                        myBlockXMLStream.Position = 0;
                        annotationEnd = dataStart;
                    }
                }

                List<string> configValues = new List<string>();
                List<RescueMetaData> configRecords = eventsInRescues.Where(d => d.GetType() == typeof(RescueAnnotationRecord) && d.AnnotationName == NonTranslatedResources.Config).ToList();
                Dictionary<int, List<String>> configDictionary = new Dictionary<int, List<string>>();
                foreach (int epoch in epochOffsets)
                {
                    foreach (RescueAnnotationRecord record in configRecords)
                    {
                        // Segments follow the same rule as in format 4: the last epoch takes
                        // records after it, and the others take records strictly between two
                        // epochs.
                        if (record.DataOffset > epochOffsets.Last() && epoch == epochOffsets.Last())
                        {
                            // The first 12 characters of the line are the field label and are
                            // removed. The remaining values are separated by spaces.
                            configValues.AddRange(record.GsaSubInfoList[4].Name.Remove(0, 12).Split(' '));
                        }
                        else if (epoch != epochOffsets.Last() && record.DataOffset > epochOffsets[o] && record.DataOffset < epochOffsets[o + 1])
                        {
                            configValues.AddRange(record.GsaSubInfoList[4].Name.Remove(0, 12).Split(' '));
                        }
                    }
                    o++;
                    configDictionary.Add(o, configValues);
                    configValues = new List<string>();
                }
                rescue.ConfigData = new AEDConfigurationData();
                foreach (List<string> configList in configDictionary.Values)
                {
                    // No positions are removed in this format, so a segment must already hold
                    // exactly as many values as there are known keys.
                    if (configList.Count == Globals.ConfigKeysList.Count)
                    {
                        AEDConfigurationData configData = DataConverter.GenerateEmptyConfig();
                        PopulateConfigData(configData, configList);
                        rescue.ConfigData = configData;
                        rescue.SnapShotDataError = false;
                        rescue.ConfigData.AcceptChanges();
                        int utcOffset;
                        // In this format the UTC offset is taken raw from position 39 of the
                        // snapshot, without time-zone conversion.
                        int.TryParse(configList[39], out utcOffset);
                        rescue.SnapShotUTCOffset = utcOffset;
                        break;
                    }
                    // As in format 4, the flag ends false if any segment matches and true only
                    // when every segment fails.
                    rescue.SnapShotDataError = true;
                }
            }
            catch
            {
            }
            rescue.Events = eventsInRescues;
            rescue.ECGData = myEcgData;
            rescue.PuckData = puckData;
        }

        /// <summary>
        /// imports AEDData from an xml element
        /// </summary>
        /// <returns>Returns AEDSummaryData
        /// </returns>
        public AEDSummaryData ToAEDData()
        {
            // Registers the summary schema prefix. It must run before any XPath that uses
            // schemaPrefix.
            this.schemaPrefix = Key.SummarySchemaNameSpace;
            this.nsmgr.AddNamespace(this.schemaPrefix, Resource_EN.XmlSchemaSummaryV2_4);
            AEDSummaryData aedData = new AEDSummaryData();
            // The signed wrapper is removed first, and its first child is the summary payload.
            DataConverter.ParseXMLToFields(DataConverter.UnWrapSignedXML2(this.Doc, this.prefix, this.nsmgr).FirstChild, aedData);
            return aedData;
        }

        /// <summary>
        /// imports AEDConfigurationData from xml element
        /// </summary>
        /// <returns>
        /// Returns AEDConfigurationData
        /// </returns>
        public AEDConfigurationData ToAEDConfig()
        {
            // Switches the shared schemaPrefix to the config schema. Later rescue queries would
            // then use this prefix unless ToRescues2 resets it.
            this.schemaPrefix = Key.ConfigSchemaNameSpace;
            this.nsmgr.AddNamespace(this.schemaPrefix, Resource_EN.XmlConfigSchemaURL);
            // The config schema prefix and the shared manager are passed on, so the parser queries
            // with the same bindings.
            return DataConverter.ParseConfig(DataConverter.UnWrapSignedXML2(this.Doc, this.prefix, this.nsmgr).FirstChild, schemaPrefix, nsmgr);
        }

        /// <summary>
        /// extracts rescue records puts them in list and returns list
        /// </summary>
        /// <param name="aedData"></param>
        /// <param name="resFormatXmlData"></param>
        /// <returns>
        /// Returns IEnumerable<AEDRescueData>
        /// </returns>
        public IEnumerable<AEDRescueData> ToRescues2(AED aedData, ResFormatXmlData resFormatXmlData)
        {
            XmlNode xmlNodeTemp;
            FileInfo fileInfoTemp;
            AEDRescueData rescue;
            // Rescues are added in visit order, so the returned list runs from the highest record
            // number down.
            List<AEDRescueData> aedRescueDataTemps = new List<AEDRescueData>();
            // Sets the rescue schema prefix that every rescue XPath helper uses. It has to run
            // before FindDataMaxRescue.
            this.schemaPrefix = Key.XmlRescueSchemaNameSpaceValue;
            this.nsmgr.AddNamespace(this.schemaPrefix, Resource_EN.XmlRescueSchema);
            XmlNode xmlNode = DataConverter.UnWrapSignedXML2(this.Doc, this.prefix, this.nsmgr).FirstChild;
            string rescueFileName = NonTranslatedResources.AedRescue;
            // Rescue binary data lives in a fixed-name ".raw" file next to this XML. Without it
            // nothing can be decoded, so the method fails early.
            fileInfoTemp = new FileInfo(Path.Combine(this.dataFile.Directory.FullName, rescueFileName + ".raw"));
            if (!fileInfoTemp.Exists)
            {
                // Only the file name, not its folder, goes into the exception message.
                throw new FileNotFoundException(Path.GetFileName(fileInfoTemp.FullName));
            }
            // Passing null as the previous node starts the walk at the highest record number.
            xmlNodeTemp = this.FindDataMaxRescue(null, xmlNode);
            // Rescues are visited from the highest record number down. Rescues that fail to read
            // return null and are left out.
            while (xmlNodeTemp != null)
            {
                // The node is kept aside because the next search needs the number of the node just
                // read.
                XmlNode xmlNodeTemp1 = xmlNodeTemp;
                rescue = this.ReadRescueNODE(xmlNodeTemp, fileInfoTemp, aedData, resFormatXmlData);
                if (rescue != null)
                {
                    rescue.RescueNode = xmlNodeTemp;
                    aedRescueDataTemps.Add(rescue);
                }
                // The walk ends when no rescue record has a lower positive number.
                xmlNodeTemp = this.FindDataMaxRescue(xmlNodeTemp1, xmlNode);
            }
            return aedRescueDataTemps;
        }

        /// <summary>
        /// Converts the encoded time-zone value. For example, 120 gives 2, 125 gives (120 + 300) /
        /// 60 = 7, and -125 gives (-130 / 60) + 5 = 3. Integer division truncates toward zero.
        /// </summary>
        public static string Calculatetimezone(string offSet)
        {
            // Negative values whose last digit is not 0 take the first branch. All others,
            // including negatives ending in 0, take the second. Text that is not an integer makes
            // int.Parse throw.
            if ((int.Parse(offSet) < 0) && ((int.Parse(offSet) % 10) != 0))
            {
                offSet = (((int.Parse(offSet) - (10 + (int.Parse(offSet) % 10))) / 60) + (10 + (int.Parse(offSet) % 10))).ToString();
            }
            else
            {
                // For example, -120 has a remainder of 0 and gives -120 / 60 = -2.
                offSet = ((int.Parse(offSet) - (int.Parse(offSet) % 10) + (int.Parse(offSet) % 10) * 60) / 60).ToString();
            }
            return offSet;
        }

        /// <summary>
        /// Where an annotation marker sat in the sample stream, plus the flag bit that came with
        /// it.
        /// </summary>
        private struct AnnotationMarker
        {
            /// <summary>
            /// The number of samples decoded when the marker arrived. The annotation record for
            /// this marker is placed there.
            /// </summary>
            public int Offset;

            /// <summary>
            /// Bit 11 of the marker word.
            /// </summary>
            public bool Flag;

            public AnnotationMarker(int offset, bool flag)
            {
                Offset = offset;
                Flag = flag;
            }
        }

        /// <summary>
        /// Record type codes that count as rescues in the index. All other types are ignored.
        /// </summary>
        private enum RescueRecordType
        {
            Rescue = 4,
            RescueContinued = 5
        }
    }
}
