/*
 * Converts waveform data to and from the WaveRec XML element in two forms: 24-bit samples with
 * per-sample status held in a WaveformDataElement, and plain arrays of unsigned 16-bit samples.
 * TdrProperties.XmlWaveFormat selects whether samples are written as one Base64 block or as
 * space-separated decimal text. TdrProperties.OptionalXml adds the start time and some Count
 * attributes. The readers accept either sample form, and for the 24-bit case also merge separate
 * SampleStatus text into the records. WaveformDataElementVersion maps a record's header version to
 * a waveform element version for waveform and snapshot records.
 */
namespace XmlDomain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    using Domain;

    /// <summary>
    /// Provides methods to map instances of <see cref="WaveformDataElement"/> to XML 
    /// and XML to instances of <see cref="WaveformDataElement"/>.
    /// </summary>
    public class WaveRecXmlMapper : XmlBase
    {
        // XML element and attribute names
        public const string XNameWaveRec = "WaveRec";
        public const string XNameDataType = "DataType";
        public const string XNameWaveType = "WaveType";
        public const string XNameStartTime = "StartTime";
        public const string XNameSamplePeriod = "SampleTime";
        public const string XNameFrameSize = "FrameSize";
        public const string XNameSamples = "Samples";
        public const string XNameUnpackedSamples = "UnpackedSamples";
        public const string XNameSampleStatus = "SampleStatus";
        public const string XNameCount = "Count";

        /// <summary>
        /// Values of the DataType attribute. The waveform writer always emits 2 and the array
        /// writer emits 4. The waveform reader handles only 2, throws for 1 and 3, and ignores any
        /// other value.
        /// </summary>
        public const int DataType16Bit = 1;
        public const int DataType24Bit = 2;
        public const int DataType32Bit = 3;
        public const int DataType16BitUnsigned = 4;

        /// <summary>
        /// WaveType, SampleTime and FrameSize are written in that order, followed by the samples in
        /// the configured format. The start time comes from the containing record's header and is
        /// written only with optional XML.
        /// </summary>
        public static XElement ToXml(WaveformDataElement dobj)
        {
            XElement xWaveRecXml = new XElement(WaveRecXmlMapper.XNameWaveRec);
            xWaveRecXml.Add(new XAttribute(WaveRecXmlMapper.XNameDataType, DataType24Bit));
          
            xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameWaveType, dobj.DataChannelUnitType.ToString()));
            if (TdrProperties.OptionalXml)
            {
                xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameStartTime, dobj.Container.Header.ElapsedTime));
            }
            xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameSamplePeriod, dobj.SampleTime));
            xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameFrameSize, dobj.FrameSize));

            switch (TdrProperties.XmlWaveFormat)
            {
                // Base64 mode writes the packed 24-bit bytes unchanged, always with a Count
                // attribute and with no separate status element.
                case (TdrProperties.XmlWaveFormatEnum.Base64):
                    XElement xSamples = new XElement(WaveRecXmlMapper.XNameSamples,
                                   Convert.ToBase64String(dobj.UncompressedData24));
                    xSamples.Add(new XAttribute(WaveRecXmlMapper.XNameCount, dobj.NumberOfDataRecords));

                    xWaveRecXml.Add(xSamples);
                    break;

                // Readable mode writes data and status as two parallel lists, one value per
                // record; their Count attributes are added only with optional XML.
                case (TdrProperties.XmlWaveFormatEnum.Readable):
                    XElement xUnpackedSamples = WaveRecXmlMapper.getUnpackedSamples(dobj);
                    if (TdrProperties.OptionalXml)
                    {
                        xUnpackedSamples.Add(new XAttribute(WaveRecXmlMapper.XNameCount, dobj.NumberOfDataRecords));
                    }
                    xWaveRecXml.Add(xUnpackedSamples);
                    XElement xSampleStatus = WaveRecXmlMapper.getSampleStatus(dobj);
                    if (TdrProperties.OptionalXml)
                    {
                        xSampleStatus.Add(new XAttribute(WaveRecXmlMapper.XNameCount, dobj.NumberOfDataRecords));
                    }
                    xWaveRecXml.Add(xSampleStatus);
                    break;

            }

            return xWaveRecXml;
        }

        /// <summary>
        /// Writes an unsigned 16-bit array as a WaveRec of data type 4. Unlike the 24-bit writer,
        /// there is no start time and no status list, and Count is always written in both formats.
        /// </summary>
        public static XElement ToXml(ushort[] dataSamples, int waveType, uint sampleTime, ushort frameSize)
        {
            XElement xWaveRecXml = new XElement(WaveRecXmlMapper.XNameWaveRec);
            xWaveRecXml.Add(new XAttribute(WaveRecXmlMapper.XNameDataType, DataType16BitUnsigned));

            xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameWaveType, waveType));
            xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameSamplePeriod, sampleTime));
            xWaveRecXml.Add(new XElement(WaveRecXmlMapper.XNameFrameSize, frameSize));

            switch (TdrProperties.XmlWaveFormat)
            {
                case (TdrProperties.XmlWaveFormatEnum.Base64):
                    // Each sample takes two bytes, so 100 samples become 200 bytes before Base64
                    // encoding.
                    XElement xSamples = new XElement(WaveRecXmlMapper.XNameSamples,
                                   Convert.ToBase64String(WaveRecXmlMapper.toBinary(dataSamples)));
                    xSamples.Add(new XAttribute(WaveRecXmlMapper.XNameCount, dataSamples.Length));

                    xWaveRecXml.Add(xSamples);
                    break;

                case (TdrProperties.XmlWaveFormatEnum.Readable):
                    XElement xUnpackedSamples = WaveRecXmlMapper.getUnpackedSamples(dataSamples);
                    xUnpackedSamples.Add(new XAttribute(WaveRecXmlMapper.XNameCount, dataSamples.Length));
                    xWaveRecXml.Add(xUnpackedSamples);
                    break;
            }

            return xWaveRecXml;
        }

        /// <summary>
        /// The byte order of each pair is whatever ConversionUtil.GetBytes produces;
        /// FromXmlToUshortArray reads it back with ConversionUtil.GetUshort at the same two-byte
        /// offsets.
        /// </summary>
        private static byte[] toBinary(ushort[] dataSamples)
        {
            byte[] dataBytes = new byte[2 * dataSamples.Length];
            for (int sampleIndex = 0; sampleIndex < dataSamples.Length; sampleIndex++ )
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dataSamples[sampleIndex]), 0, dataBytes, 2 * sampleIndex, 2);
            }

            return dataBytes;
        }

        /// <summary>
        /// Builds the space-separated text from the first NumberOfDataRecords entries of Samples,
        /// so Samples must hold at least that many non-null records.
        /// </summary>
        private static XElement getUnpackedSamples(WaveformDataElement dobj)
        {
            XElement xSamples = new XElement(WaveRecXmlMapper.XNameUnpackedSamples);
            StringBuilder unpackedSamples = new StringBuilder();
            for (int i = 0; i < dobj.NumberOfDataRecords; i++)
            {
                unpackedSamples.Append(dobj.Samples[i].Data.Data24.ToString());
                unpackedSamples.Append(" ");
            }
            // Drops the trailing space, e.g. "12 -3 7 " becomes "12 -3 7"; with no records the
            // text stays empty.
            if (unpackedSamples.Length > 0)
            {
                unpackedSamples.Length -= 1;
            }
            xSamples.Value = unpackedSamples.ToString();

            return xSamples;
        }

        private static XElement getUnpackedSamples(ushort[] dataSamples)
        {
            XElement xSamples = new XElement(WaveRecXmlMapper.XNameUnpackedSamples);
            StringBuilder unpackedSamples = new StringBuilder();
            for (int sampleIndex = 0; sampleIndex < dataSamples.Length; sampleIndex++)
            {
                unpackedSamples.Append(dataSamples[sampleIndex]);
                unpackedSamples.Append(" ");
            }
            if (unpackedSamples.Length > 0)
            {
                unpackedSamples.Length -= 1;
            }
            xSamples.Value = unpackedSamples.ToString();

            return xSamples;
        }

        /// <summary>
        /// Builds the status list from each record's Status24, matching getUnpackedSamples entry
        /// for entry.
        /// </summary>
        private static XElement getSampleStatus(WaveformDataElement dobj)
        {
            XElement xSampleStatus = new XElement(WaveRecXmlMapper.XNameSampleStatus);
            StringBuilder status = new StringBuilder();
            for (int i = 0; i < dobj.NumberOfDataRecords; i++)
            {
                status.Append(dobj.Samples[i].Data.Status24.ToString());
                status.Append(" ");
            }
            // remove last character if status string is longer than 0
            if (status.Length > 0)
            {
                status.Length -= 1;
            }
            xSampleStatus.Value = status.ToString();

            return xSampleStatus;
        }

        /// <summary>
        /// Populate a WaveformDataElement from data in XML format
        /// </summary>
        /// <param name="xml">XML to convert to instance of <see cref="WaveformDataElement"/></param>
        /// <param name="container">containing DomainDataRecord; to be used to populate the parent refernece in the WaveformDataElement</param>
        /// <param name="dobj">Waveform data Element to populate. Allocate new if null</param>
        /// <param name="mediaInfo">info from media</param>
        /// <returns>New instance of <see cref="WaveformDataElement"/></returns>
        public static WaveformDataElement FromXmlToWaveformDataElement(
            XElement xml, DomainDataRecord container, WaveformDataElement dobj, IMediaInfo mediaInfo)
        {
            // A caller may pass an existing element to be filled in place; otherwise a new one is
            // created and attached to the container.
            if (dobj == null)
            {
                dobj = new WaveformDataElement(container);
            }
            try
            {
                // A missing DataType counts as 0, which falls to the default branch and returns
                // the element unchanged.
                int dataType = int.Parse(GetAttr(xml, XNameDataType, "0"));
                switch (dataType)
                {
                    case (WaveRecXmlMapper.DataType24Bit):  
                        dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameWaveType, "0"));
                        // The start time is taken from the XML only when the container's header
                        // has none yet, so an elapsed time already set there wins.
                        if (dobj.Container.Header.ElapsedTime == 0)
                        {
                            dobj.Container.Header.ElapsedTime = uint.Parse(GetValue(xml, XNameStartTime, "0"));
                        }
                        dobj.SampleTime = uint.Parse(GetValue(xml, XNameSamplePeriod, "0"));
                        dobj.FrameSize = ushort.Parse(GetValue(xml, XNameFrameSize, "0"));

                        XElement xSamples = xml.Element(WaveRecXmlMapper.XNameSamples);
                        if (xSamples != null)
                        {
                            // Invalid Base64 text throws here, and the outer catch reports it as a
                            // WaveRec read error.
                            byte[] wavedata = Convert.FromBase64String(xSamples.Value);
                            // 3 bytes per 24-bit sample, so 30 decoded bytes give 10 records. A
                            // later UnpackedSamples section then overwrites this count with
                            // nSamples.
                            dobj.NumberOfDataRecords = (ushort)(wavedata.Length / 3);
                            dobj.UncompressedData24 = wavedata;
                        }

                        ushort nSamples = 0;
                        List<WaveformDataRecord> samples = new List<WaveformDataRecord>();                        
                        // Several UnpackedSamples elements are allowed. Their values are appended
                        // in document order and their token counts are summed into nSamples.
                        var xUnpackedSampleElements = xml.Elements(WaveRecXmlMapper.XNameUnpackedSamples);
                        foreach (XElement xUnpackedSamples in xUnpackedSampleElements)
                        {
                            if (xUnpackedSamples != null)
                            {
                                string[] unpackedSamples = xUnpackedSamples.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                nSamples += (ushort)unpackedSamples.Length;
                                if (unpackedSamples.Length > 0)
                                {
                                    // Only the first bad value in each UnpackedSamples element is
                                    // reported. Every bad value still becomes a record with status
                                    // 0xFF, so the record count equals the token count; e.g. "4 x
                                    // 6" gives three records with the middle one flagged.
                                    bool haveReportedError = false;
                                    for (int i = 0; i < unpackedSamples.Length; i++)
                                    {
                                        var sample = new WaveformDataRecord();
                                        try
                                        {
                                            // Values outside the 16-bit signed range fail to parse
                                            // and are flagged like any other bad value.
                                            sample.Data.Data24 = short.Parse(unpackedSamples[i]);
                                        }                                     
                                        catch (Exception exc)
                                        {
                                            if (!haveReportedError) 
                                            {
                                                mediaInfo.AddException(
                                                    new System.ApplicationException(
                                                    string.Format("Error reading wave data starting at index {0}, value {1}. Remianing values are suspect. Exception: {2}", i+1, unpackedSamples[i], exc.Message)));
                                                haveReportedError = true;
                                            }
                                            sample.Data.Status24 = 0xFF;
                                        }
                                        samples.Add(sample);
                                    }
                                }
                            }
                        }
                        // Samples decoded from Base64 alone keep their count and their status.
                        bool base64SamplesOnly = xSamples != null && samples.Count == 0;
                        // When any unpacked values exist, they replace the Base64 result
                        // completely, record count included. With neither section present, the
                        // element ends up with zero records and an empty array.
                        if (!base64SamplesOnly)
                        {
                            dobj.NumberOfDataRecords = nSamples;
                            dobj.Samples = samples.ToArray();
                        }

                        // Status values from all SampleStatus elements are joined in order. A
                        // value that is not a byte from 0 to 255 ends the whole read through the
                        // outer catch.
                        List<byte> statusBytes = new List<byte>();
                        var xSampleStatusElements = xml.Elements(WaveRecXmlMapper.XNameSampleStatus);
                        foreach (var xSampleStatus in xSampleStatusElements)
                        {
                            if (xSampleStatus != null)
                            {
                                string[] unpackedSampleStatus = xSampleStatus.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                if (unpackedSampleStatus.Length > 0)
                                {
                                    for (int i = 0; i < unpackedSampleStatus.Length; i++)
                                    {
                                        statusBytes.Add(byte.Parse(unpackedSampleStatus[i]));
                                    }
                                }
                            }
                        }
                        int nStatus = statusBytes.Count();
                        // if no data samples, create status samples
                        if (dobj.Samples == null)
                        {
                            dobj.NumberOfDataRecords = (ushort)nStatus;
                            if (nStatus > 0)
                            {
                                dobj.Samples = new WaveformDataRecord[nStatus];
                            }
                            else
                            {
                                dobj.Samples = new WaveformDataRecord[dobj.FrameSize];
                            }
                        }
                        // if there is some sample status, populate it into the data samples
                        if (nStatus > 0)
                        {                            
                            for (int i = 0; i < dobj.Samples.Length; i++)
                            {
                                if (dobj.Samples[i] == null)
                                {
                                    dobj.Samples[i] = new WaveformDataRecord();
                                }
                                if (i < nStatus)
                                {
                                    dobj.Samples[i].Data.Status24 = statusBytes[i];
                                }
                            }
                        }
                        // else create status samples that are inactive
                        else if (!base64SamplesOnly)
                        {
                            for (int i = 0; i < dobj.Samples.Length; i++)
                            {
                                if (dobj.Samples[i] == null)
                                {
                                    dobj.Samples[i] = new WaveformDataRecord();
                                }
                                dobj.Samples[i].Data.Status24 = 0xFF;
                            }
                        }
                        break;
                    // 16-bit and 32-bit data throw here, and the outer catch turns that into a
                    // logged WaveRec error.
                    case (WaveRecXmlMapper.DataType16Bit):
                    case (WaveRecXmlMapper.DataType32Bit):
                        throw new System.ApplicationException("16 and 32 bit waveform data is not currently implemented");
                    default:
                        break;
                }
            }
            catch(Exception exc)
            {
                mediaInfo.AddException(
                    new System.ApplicationException(
                        string.Format("Error reading {0} element; exception {1}", WaveRecXmlMapper.XNameWaveRec, exc.Message)));
            }
            
            return dobj;
        }

        /// <summary>
        /// Unlike the 24-bit reader, this method catches nothing: a wrong DataType throws, and so
        /// do parse failures.
        /// </summary>
        public static ushort[] FromXmlToUshortArray(
            XElement xml, DomainDataRecord container, out int waveType, out uint sampleTime, out ushort frameSize)
        {
            ushort[] dataSamples = null;

            int dataType = int.Parse(GetAttr(xml, XNameDataType, "0"));
            if (dataType != DataType16BitUnsigned)
            {
                throw new System.ApplicationException(
                    string.Format("Expected data type {0} (16 bit unsigned); found data type {1}", DataType16BitUnsigned, dataType));
            }

            waveType = ushort.Parse(GetValue(xml, XNameWaveType, "0"));
            sampleTime = uint.Parse(GetValue(xml, XNameSamplePeriod, "0"));
            frameSize = ushort.Parse(GetValue(xml, XNameFrameSize, "0"));

            // Base64 data is read two bytes at a time, so an odd trailing byte is dropped; e.g. 7
            // bytes give 3 samples.
            XElement xSamples = xml.Element(WaveRecXmlMapper.XNameSamples);
            if (xSamples != null)
            {
                byte[] wavedata = Convert.FromBase64String(xSamples.Value);
                dataSamples = new ushort[wavedata.Length/2];
                for (int i = 0; i < dataSamples.Length; i++)
                {
                    dataSamples[i] = ConversionUtil.GetUshort(wavedata, 2*i);
                }
            }

            // Only the first UnpackedSamples element is read. A non-empty list replaces any Base64
            // result and an empty one gives FrameSize zeros; with neither element present the
            // result is null.
            XElement xUnpackedSamples = xml.Element(WaveRecXmlMapper.XNameUnpackedSamples);
            if (xUnpackedSamples != null)
            {
                // unpack it
                string[] unpackedSamples = xUnpackedSamples.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (unpackedSamples.Length > 0)
                {
                    dataSamples = new ushort[unpackedSamples.Length];
                    for (int i = 0; i < unpackedSamples.Length; i++)
                    {
                        dataSamples[i] = ushort.Parse(unpackedSamples[i]);
                    }
                }
                else
                {
                    dataSamples = new ushort[frameSize];
                    for (int i = 0; i < frameSize; i++)
                    {
                        dataSamples[i] = 0;
                    }
                }
            }

            return dataSamples;
        }

        /// <summary>
        /// Chooses the waveform element version from the record type and its header version. For
        /// WaveformData, header versions 2, 3 and 4 give 2, 4 and 4, and any other gives 1. For
        /// SnapshotReport, 2 and 3 give 1, 4 and 5 give 2, 6 gives 3, 7 through 12 give 4, and
        /// anything outside 2 to 12 gives 1. Every other record type gives 4.
        /// </summary>
        public static ushort WaveformDataElementVersion(DomainDataRecord dobj)
        {
            ushort version = 0;
            if (dobj is WaveformData)
            {
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 4)
                {
                    version = 1;
                }
                else if (dobj.Header.RecordVersion == 4)
                {
                    version = 4;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        case (3): version = 4; break;
                        case (2): version = 2; break;
                        default: version = 4; break;
                    }
                }
            }
            else if (dobj is SnapshotReport)
            {

                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 12)
                {
                    version = 1;
                }
                else if (dobj.Header.RecordVersion == 12) 
                {
                    version = 4;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        case (7): version = 4; break;
                        case (6): version = 3; break;
                        case (5): version = 2; break;
                        case (4): version = 2; break;
                        case (3): version = 1; break;
                        case (2): version = 1; break;
                        default: version = 4; break;
                    }
                }
            }
            else
            {
                version = 4;
            }
            return version;
        }
    }
}
