using System;
using System.IO;
using System.Linq;
using Domain;
using Xunit;

namespace Tests
{
    [Collection("TdrByteOrder")]
    public class DomainTests
    {
        public DomainTests()
        {
            TdrProperties.BigEndian = true;
        }

        /// <summary>
        /// The byte order is set on TdrProperties (as the program does at start) and used by the
        /// conversions of ConversionUtil.
        /// </summary>
        [Fact]
        public void ByteOrderSetOnTdrPropertiesIsUsedByTheConversions()
        {
            TdrProperties.BigEndian = true;
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, ConversionUtil.GetBytes(0x01020304u));
            Assert.Equal(new byte[] { 0xFF, 0xFE }, ConversionUtil.GetBytes((short)-2));
            byte[] buf = { 9, 0x12, 0x34, 0x56, 0x78, 0, 0, 0, 0, 0, 0, 1, 0 };
            Assert.Equal(0x12345678u, ConversionUtil.GetUint(buf, 1));
            Assert.Equal((ushort)0x1234, ConversionUtil.GetUshort(buf, 1));
            Assert.Equal(0x0000000000000100ul, ConversionUtil.GetUlong(buf, 5));
            Assert.Equal(new byte[] { 0, (byte)'A', 0, (byte)'B' }, ConversionUtil.GetUnicodeBytes("AB", 2));
        }

        /// <summary>
        /// A case start given as Unix seconds (binary records) and as device text (the case list
        /// of a device) is the same time, and it is written to and read from XML unchanged.
        /// </summary>
        [Fact]
        public void CaseStartFromUnixSecondsDeviceTextAndXmlAgree()
        {
            DeviceCaseEntry fromBinary = new DeviceCaseEntry("C1", "P1", 1362477600u, 90);
            DeviceCaseEntry fromText = new DeviceCaseEntry("C1", "P1", "Tue Mar  5 10:00:00 2013", "Tue Mar  5 10:01:30 2013",
                "Done", "", "2", "", "true", "case.zol");
            Assert.Equal(new DateTime(2013, 3, 5, 10, 0, 0), fromBinary.StartDateTime);
            Assert.Equal(fromBinary.StartDateTime, fromText.StartDateTime);
            Assert.Equal(fromBinary.Duration, fromText.Duration);
            Assert.Equal("---", fromText.NumberOfShocks);

            Assert.Equal("2013-03-05T10:00:00.00", ConversionUtil.UnixToXmlDateTime(1362477600u));
            Assert.Equal(1362477600u, ConversionUtil.XmlToUnixDateTime("2013-03-05T10:00:00.00"));
            Assert.Equal(1362477600123ul, ConversionUtil.XmlToUnixMsDateTime(ConversionUtil.UnixMsToXmlDateTime(1362477600123ul)));

            StandardHeader header = new StandardHeader();
            header.LocalDateTime = fromText.StartDateTime;
            Assert.Equal(1362477600u, header.DateTime);
        }

        private const string EventTableXsd =
            "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">" +
            "<xs:simpleType name=\"XidCode\"><xs:restriction base=\"xs:string\">" +
            "<xs:enumeration value=\"X_ID_NONE\"><xs:annotation><xs:documentation>None</xs:documentation><xs:appinfo><XidCode>0x00000000</XidCode></xs:appinfo></xs:annotation></xs:enumeration>" +
            "<xs:enumeration value=\"X_ID_TEMP_HIGH\"><xs:annotation><xs:documentation>Temperature High</xs:documentation><xs:appinfo><XidCode>0x00020031</XidCode><Category>Temperature</Category></xs:appinfo></xs:annotation></xs:enumeration>" +
            "<xs:enumeration value=\"X_ID_HR_HIGH\"><xs:annotation><xs:documentation>Heart Rate High</xs:documentation><xs:appinfo><XidCode>0x00020010</XidCode><Category>Heart Rate</Category></xs:appinfo></xs:annotation></xs:enumeration>" +
            "{0}</xs:restriction></xs:simpleType></xs:schema>";

        /// <summary>
        /// The event table read from its file names the events; an alarm with a zero scale factor
        /// gets 10 for a temperature event and 1 otherwise; a code the table lacks is unknown; a
        /// code twice in the table is refused.
        /// </summary>
        [Fact]
        public void EventTableNamesEventsAndSetsTheAlarmScaleDefault()
        {
            string path = Path.Combine(Path.GetTempPath(), "DomainTests-" + Guid.NewGuid() + ".xsd");
            EventTable saved = TdrProperties.EventTable;
            try
            {
                // the table shipped beside the program, as the record viewer loads it at start
                Assert.Equal("X_ID_NONE", EventTable.LoadXml(TdrProperties.EventTableSubPath).EventTypes[0].EventName);

                File.WriteAllText(path, string.Format(EventTableXsd, ""));
                TdrProperties.EventTable = EventTable.LoadXml(path);
                Assert.Equal(3, TdrProperties.EventTable.EventTypes.Count);
                Assert.Equal("X_ID_TEMP_HIGH", TdrProperties.GetEventType(0x00020031).EventName);

                AnnotationAlarm temperature = new AnnotationAlarm();
                temperature.XidCode = 0x00020031;
                temperature.RecordEventType = TdrProperties.GetEventType(temperature.XidCode);
                temperature.ScaleFactor = 0;
                Assert.Equal((ushort)10, temperature.ScaleFactor);
                Assert.True(temperature.ScaleFactorDefaulted);
                Assert.Equal("Alarm: Temperature High", temperature.DisplayName);

                AnnotationAlarm heartRate = new AnnotationAlarm();
                heartRate.XidCode = 0x00020010;
                heartRate.ScaleFactor = 0;
                Assert.Equal((ushort)1, heartRate.ScaleFactor);

                EventType unknown = TdrProperties.GetEventType(0x0000006C);
                Assert.True(unknown.Unknown);
                Assert.Equal("Unknown Event 0000006C", unknown.DisplayName);

                File.WriteAllText(path, string.Format(EventTableXsd,
                    "<xs:enumeration value=\"X_ID_AGAIN\"><xs:annotation><xs:appinfo><XidCode>00020010</XidCode></xs:appinfo></xs:annotation></xs:enumeration>"));
                ApplicationException duplicate = Assert.Throws<ApplicationException>(() => EventTable.LoadXml(path));
                Assert.Contains("X_ID_AGAIN", duplicate.Message);
            }
            finally
            {
                TdrProperties.EventTable = saved;
                File.Delete(path);
            }
        }

        /// <summary>
        /// Comparing a record read here with one from another file: a differing optional member
        /// makes the records unequal but leaves the required members equal.
        /// </summary>
        [Fact]
        public void CompareTellsRequiredFromOptionalDifferences()
        {
            AnnotationEvent viewer = new AnnotationEvent { XidCode = 7, Payload1 = 1 };
            AnnotationEvent file = new AnnotationEvent { XidCode = 7, Payload1 = 2 };
            Assert.False(viewer.Compare(file));
            Assert.True(viewer.Comparison.RequiredEqual);
            Assert.Contains(viewer.Comparison.MismatchList, m => m.FieldName == "Payload1" && !m.Required);

            file.Payload1 = 1;
            file.XidCode = 8;
            Assert.False(viewer.Compare(file));
            Assert.False(viewer.Comparison.RequiredEqual);

            file.XidCode = 7;
            Assert.True(viewer.Compare(file));

            // A file record of another type, shorter or longer arrays and lists, or a missing
            // dictionary are mismatches.
            Assert.False(viewer.Compare(new AnnotationAlarm { XidCode = 7 }));
            Assert.False(viewer.Comparison.RequiredEqual);
            Assert.False(new Ecg12Lead { LeadI = new short[] { 1, 2 } }.Compare(new Ecg12Lead { LeadI = new short[] { 1 } }));
            ContinuousWaveform wave = new ContinuousWaveform { Waveforms = new[] { new WaveformDataElement(null), new WaveformDataElement(null) } };
            Assert.False(wave.Compare(new ContinuousWaveform { Waveforms = new[] { new WaveformDataElement(null) } }));
            Assert.False(wave.Compare(new ContinuousWaveform()));
            Assert.False(wave.Comparison.RequiredEqual);
            Assert.False(new Ecg12Lead { LeadI = new short[] { 1 } }.Compare(new Ecg12Lead { LeadI = new short[] { 1, 2 } }));
            Assert.False(new ContinuousWaveform { Waveforms = new[] { new WaveformDataElement(null) } }.Compare(wave));
            SelfTestFailure tests = new SelfTestFailure(), moreTests = new SelfTestFailure();
            tests.AddSelfTest(new SelfTestDataElement(tests));
            moreTests.AddSelfTest(new SelfTestDataElement(moreTests));
            moreTests.AddSelfTest(new SelfTestDataElement(moreTests));
            Assert.False(tests.Compare(moreTests));
            Assert.False(tests.Comparison.RequiredEqual);
            DataChannelConfiguration channels = new DataChannelConfiguration();
            channels.DataChannels.Add(1, new DataChannel(channels, 1, 10, 2, 0));
            Assert.False(channels.Compare(new DataChannelConfiguration { DataChannels = null }));
        }

        /// <summary>
        /// A header shows its millisecond marker as a time; a 12-lead record with a filtered ECG
        /// gives that as a 13th channel; a channel can be walked twice at once.
        /// </summary>
        [Fact]
        public void WaveRecordsGiveTimesAndChannels()
        {
            Assert.Equal("0:00:01.005 (1005 ms)", new StandardHeader { MillisecondMarker = 1005 }.DisplayMillisecondMarker);

            Ecg12Lead ecg = new Ecg12Lead { Header = new StandardHeader(), SampleRate = 500, FilteredECG = new short[3] };
            Assert.Equal(13, ecg.DataRecords.Count);
            Assert.Equal("Filtered ECG", ecg.DataRecords[12].WaveformName);

            ContinuousWaveform wave = new ContinuousWaveform { Header = new StandardHeader(), WaveformCount = 1,
                Waveforms = new[] { new WaveformDataElement(null) { Samples = new[] { new WaveformDataRecord(), new WaveformDataRecord(), new WaveformDataRecord() } } } };
            foreach (IChannelArray channel in new[] { ecg.DataRecords[12], wave.DataRecords[0], new CprAccelerationWave { SampleCount = 3 } })
            {
                Assert.Equal(new[] { "1/1", "2/2", "3/3" }, channel.Zip(channel, (a, b) => a.SampleNumber + "/" + b.SampleNumber));
            }
        }
    }
}
