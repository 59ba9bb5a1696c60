/*
 * Checks that the XmlDomain mappers turn domain records into XElements and back without losing
 * fields. Each test builds a record from the Header and factory helpers, maps it with ToXml and
 * then FromXml, and compares fields. A MediaRecordDto collects read errors in HasExceptions
 * instead of throwing them. TdrProperties settings steer the output: the constructor sets the file
 * version and optional XML before each test, and the waveform layout test restores its flag in a
 * finally block. Some tests change the culture or the file version between writing and reading to
 * show the text stays readable.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using DataTransfer;
using Domain;
using XmlDomain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A domain record to XML and back (026 XmlDomain). TdrProperties is process-wide, so the
    /// classes that set it share one collection and do not run side by side.
    /// </summary>
    [Collection("TdrProperties")]
    public class XmlDomainTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these two settings are reset before every
        /// test, which undoes a version a previous test left behind.
        /// </summary>
        public XmlDomainTests()
        {
            TdrProperties.XmlFileVersion = 4;
            TdrProperties.OptionalXml = true;
        }

        /// <summary>
        /// Every field gets a distinct nonzero value, so a field that is dropped or swapped in the
        /// round trip shows up; callers pass the record id of the type they build.
        /// </summary>
        internal static StandardHeader Header(ushort recordId)
        {
            return new StandardHeader
            {
                RecordId = recordId,
                RecordVersion = 2,
                HeaderVersion = 1,
                CaseListId = 3,
                LocalDateTime = new DateTime(2024, 5, 6, 7, 8, 9),
                ElapsedTime = 77,
                MillisecondMarker = 123456789,
            };
        }

        /// <summary>
        /// This fills text, number and flag fields of several sizes, including a negative TimeZone;
        /// OptionConfigNibp is left false so that a flag that was never set can be checked to stay
        /// false.
        /// </summary>
        internal static DeviceConfiguration NewDeviceConfiguration()
        {
            return new DeviceConfiguration
            {
                Header = Header(RecordId.DeviceConfiguration),
                DeviceSerialNumber = "SN-4711",
                DeviceSoftwareVersion = "2.3.4",
                DeviceProductId = 7,
                OptionConfigSpo2 = true,
                OptionConfigCo2 = true,
                Facility = "General",
                Dept = "ER",
                UnitId = "U9",
                ContactName = "Ann",
                ContactPhone = "555",
                TimeZone = -5,
                RegulatorySetting = 1,
                Language = 1,
                TimeFormat = 12,
                DateFormat = 2,
                DecimalFormat = 1,
                EcgLeadLabels = 2,
                FpgaVersion = "F1",
                PdSoftwareVersion = "P1",
                Hc08Version = "H1",
            };
        }

        private static MediaRecordDto NewMediaInfo()
        {
            // Each test gets a new collector, so HasExceptions reflects only that test's mapping;
            // Part1 is the same partition name the snapshot test passes to DtoObjectFactory.
            var mediaInfo = new MediaRecordDto { Source = "case.tdr" };
            mediaInfo.Partition.PartitionName = "Part1";
            return mediaInfo;
        }

        [Fact]
        public void DeviceConfiguration_ToXmlAndBack_KeepsItsFields()
        {
            var mediaInfo = NewMediaInfo();
            DeviceConfiguration dc = NewDeviceConfiguration();

            // The same mediaInfo goes to both calls, so errors from writing and from reading land
            // in one place.
            XElement xml = DeviceConfigurationXmlMapper.ToXml(dc, mediaInfo);
            DeviceConfiguration back = DeviceConfigurationXmlMapper.FromXml(xml, mediaInfo);

            Assert.False(mediaInfo.HasExceptions);
            Assert.Equal("DeviceConfiguration", xml.Name.LocalName);
            Assert.Equal(RecordId.DeviceConfiguration, back.Header.RecordId);
            Assert.Equal(dc.Header.LocalDateTime, back.Header.LocalDateTime);
            Assert.Equal(dc.Header.MillisecondMarker, back.Header.MillisecondMarker);
            Assert.Equal(dc.Header.CaseListId, back.Header.CaseListId);
            Assert.Equal("SN-4711", back.DeviceSerialNumber);
            Assert.Equal("2.3.4", back.DeviceSoftwareVersion);
            Assert.Equal((ushort)7, back.DeviceProductId);
            Assert.True(back.OptionConfigSpo2);
            Assert.False(back.OptionConfigNibp);
            Assert.Equal((short)-5, back.TimeZone);
            Assert.Equal((byte)12, back.TimeFormat);
            Assert.Equal("H1", back.Hc08Version);
            // Writing the read-back record again must produce the same text, which also covers the
            // fields not asserted one by one.
            Assert.Equal(xml.ToString(), DeviceConfigurationXmlMapper.ToXml(back, mediaInfo).ToString());
        }

        [Fact]
        public void AnnotationEvent_GenericAndCableChange_ComeBackFromTheirElements()
        {
            var mediaInfo = NewMediaInfo();
            // Payload2 is 0 and Payload4 is 70000, which is above the ushort range, so the round
            // trip must keep both a zero and a full uint.
            var generic = new AnnotationEvent
            {
                Header = Header(RecordId.AnnotationEvent),
                XidCode = 0x00000101,
                DeviceEventCode = 9,
                TreatmentSummary = 1,
                Payload1 = 5, Payload2 = 0, Payload3 = 12, Payload4 = 70000,
            };
            // The cable-change XidCode makes the mapper write a different element name, and
            // FromXml has to accept that element too.
            var cable = new AnnotationEvent
            {
                Header = Header(RecordId.AnnotationEvent),
                XidCode = AnnotationEventXmlMapper.EventDefibCableChange,
                Payload1 = 4,
            };

            XElement genericXml = AnnotationEventXmlMapper.ToXml(generic, mediaInfo);
            XElement cableXml = AnnotationEventXmlMapper.ToXml(cable, mediaInfo);
            AnnotationEvent genericBack = AnnotationEventXmlMapper.FromXml(genericXml, mediaInfo);
            AnnotationEvent cableBack = AnnotationEventXmlMapper.FromXml(cableXml, mediaInfo);

            Assert.False(mediaInfo.HasExceptions);
            Assert.Equal(AnnotationEventXmlMapper.XNameAnnotationEvent, genericXml.Name.LocalName);
            Assert.Equal(AnnotationEventXmlMapper.XNameCableChangeEvent, cableXml.Name.LocalName);
            Assert.Equal((uint)0x101, genericBack.XidCode);
            Assert.Equal((ushort)1, genericBack.TreatmentSummary);
            Assert.Equal(new uint[] { 5, 0, 12, 70000 }, new[] { genericBack.Payload1, genericBack.Payload2, genericBack.Payload3, genericBack.Payload4 });
            Assert.Equal(AnnotationEventXmlMapper.EventDefibCableChange, cableBack.XidCode);
            Assert.Equal((uint)4, cableBack.Payload1);
            // The cable record still reports the annotation event record id, even though its
            // element name differs.
            Assert.Equal(RecordId.AnnotationEvent, cableBack.Header.RecordId);
        }

        [Fact]
        public void AedContinuousAnalysis_FromXml_KeepsItsOwnRecordId()
        {
            var mediaInfo = NewMediaInfo();
            // Only the header is set; the test checks that reading does not replace its record id.
            var analysis = new AEDContinuousAnalysis { Header = Header(RecordId.AEDContinuousAnalysis) };

            AEDContinuousAnalysis back = AEDContinuousAnalysisXmlMapper.FromXml(AEDContinuousAnalysisXmlMapper.ToXml(analysis, mediaInfo), mediaInfo);

            Assert.Equal(RecordId.AEDContinuousAnalysis, back.Header.RecordId);
        }

        [Fact]
        public void FromXml_BadNumber_IsCollectedNotThrown()
        {
            var mediaInfo = NewMediaInfo();
            XElement xml = DeviceConfigurationXmlMapper.ToXml(NewDeviceConfiguration(), mediaInfo);
            // The product id element now holds text that does not parse as a number.
            xml.Element(DeviceConfigurationXmlMapper.XNameDeviceProductId).Value = "seven";

            DeviceConfiguration back = DeviceConfigurationXmlMapper.FromXml(xml, mediaInfo);

            // FromXml still returns a record, logs the failure in mediaInfo, and still reads the
            // other fields.
            Assert.NotNull(back);
            Assert.True(mediaInfo.HasExceptions);
            Assert.Equal("SN-4711", back.DeviceSerialNumber);
        }

        [Fact]
        public void Version3AlarmLimits_ToXmlAndBack_KeepsSpCoAndSpMet()
        {
            var mediaInfo = NewMediaInfo();
            // One flag from the SpCo group and one from the SpMet group are set to 1 so they
            // differ from the default.
            var limits = new AlarmLimits { Header = Header(RecordId.AlarmLimits), SpCoULimEnabled = 1, SpMetLLimChanged = 1 };
            // This is raised after Header, which sets version 2, so that the round trip runs with
            // record version 3.
            limits.Header.RecordVersion = 3;

            AlarmLimits back = AlarmLimitsXmlMapper.FromXml(AlarmLimitsXmlMapper.ToXml(limits, mediaInfo), mediaInfo);

            Assert.Equal((byte)1, back.SpCoULimEnabled);
            Assert.Equal((byte)1, back.SpMetLLimChanged);
        }

        [Fact]
        public void ContinuousWaveform_ToXmlAndBack_KeepsHeaderData_InBothLayouts()
        {
            // The element starts with no container and gets one two lines below, because the
            // waveform must first exist with this element in its array.
            var ecg = new WaveformDataElement(null) { DataChannelUnitType = 1, Samples = new WaveformDataRecord[0] };
            // One waveform with an empty sample list, and one offset slot to match WaveformCount
            // 1.
            var wave = new ContinuousWaveform { Header = Header(RecordId.ContinuousWaveform), HeaderData1 = 10, HeaderData2 = 20, HeaderData3 = 30, WaveformCount = 1, WaveformOffset = new uint[1], Waveforms = new[] { ecg } };
            ecg.Container = wave;
            try
            {
                // Each layout is written and read under the same setting, and each must carry the
                // three header data values.
                foreach (bool alternate in new[] { false, true })
                {
                    TdrProperties.AlternateContinWaveXml = alternate;
                    var mediaInfo = NewMediaInfo();

                    ContinuousWaveform back = ContinuousWaveformXmlMapper.FromXml(ContinuousWaveformXmlMapper.ToXml(wave, mediaInfo), mediaInfo);

                    Assert.Equal(new ushort[] { 10, 20, 30 }, new[] { back.HeaderData1, back.HeaderData2, back.HeaderData3 });
                }
            }
            finally
            {
                // The flag is process-wide, so it goes back to the normal layout even when an
                // assertion fails.
                TdrProperties.AlternateContinWaveXml = false;
            }
        }

        /// <summary>
        /// Written while an old file's version 3 is set, a report takes the v4 layout that its
        /// children have, so the saved file (schema 5) gives it back whole.
        /// </summary>
        [Fact]
        public void SnapshotReport_WrittenUnderVersion3_ReadsBackFromTheSavedFile()
        {
            var report = new SnapshotReport { Header = Header(RecordId.SnapshotReport), SnapshotId = "S-7", SnapshotType = 2 };
            // The trend element points back at the report as its container.
            report.Trend = new TrendDataElement(report);
            // Version 3 applies only to writing; reading happens under version 5, and the next
            // test's constructor sets 4 again.
            TdrProperties.XmlFileVersion = 3;
            XElement xml = SnapshotReportXmlMapper.ToXml(report, NewMediaInfo());
            TdrProperties.XmlFileVersion = 5;

            // The factory works from the element alone and wraps its result in a
            // SnapshotReportDto, so the written element must be one it recognises as a snapshot
            // report.
            var back = Assert.IsType<SnapshotReportDto>(DtoObjectFactory.GetDtoObject(null, xml, "Part1")).SnapshotReport;

            Assert.Equal("S-7", back.SnapshotId);
            Assert.Equal((byte)2, back.SnapshotType);
            Assert.Equal(report.Header.LocalDateTime, back.Header.LocalDateTime);
            Assert.Equal(report.Header.ElapsedTime, back.Header.ElapsedTime);
        }

        [Fact]
        public void CaseSummary_OfAnOpenCase_ToXmlAndBack_StaysOpen()
        {
            var mediaInfo = NewMediaInfo();
            var summary = new CaseSummary { Header = Header(RecordId.CaseSummary), CaseClosed = false };
            // The patient element is attached with the summary as its container, so the summary
            // has a patient child to write.
            summary.Patient = new PatientDataElement(summary);

            CaseSummary back = CaseSummaryXmlMapper.FromXml(CaseSummaryXmlMapper.ToXml(summary, mediaInfo), mediaInfo);

            Assert.False(mediaInfo.HasExceptions);
            Assert.False(back.CaseClosed);
        }

        [Fact]
        public void StandardHeader_WithoutMediaInfo_ToXmlAndBack()
        {
            // The header maps in both directions with null for the media info, and ToXml also gets
            // null as its second argument.
            StandardHeader back = StandardHeaderXmlMapper.FromXml(StandardHeaderXmlMapper.ToXml(Header(RecordId.TrendEvent), null, null), null);

            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), back.LocalDateTime);
            Assert.Equal(123456789UL, back.MillisecondMarker);
        }

        [Fact]
        public void Base64WaveRec_ToXmlAndBack_KeepsSamplesAndStatus()
        {
            var mediaInfo = NewMediaInfo();
            // Two records are declared and two samples supplied, so the count that is written
            // matches the data.
            var element = new WaveformDataElement(new ContinuousWaveform { Header = Header(RecordId.ContinuousWaveform) }) { DataChannelUnitType = 1, NumberOfDataRecords = 2 };
            element.Samples = new[] { new WaveformDataRecord(), new WaveformDataRecord() };
            // A negative value checks that the sign survives the Base64 encoding.
            element.Samples[0].Data.Data24 = -5;
            element.Samples[1].Data.Data24 = 1234;
            element.Samples[1].Data.Status24 = 1;
            // This is set before writing, and the reader decodes the same element in this format.
            TdrProperties.XmlWaveFormat = TdrProperties.XmlWaveFormatEnum.Base64;

            WaveformDataElement back = WaveRecXmlMapper.FromXmlToWaveformDataElement(WaveRecXmlMapper.ToXml(element), element.Container, null, mediaInfo);

            Assert.Equal((ushort)2, back.NumberOfDataRecords);
            Assert.Equal(new short[] { -5, 1234 }, new[] { back.Samples[0].Data.Data24, back.Samples[1].Data.Data24 });
            Assert.Equal(new byte[] { 0, 1 }, new[] { back.Samples[0].Data.Status24, back.Samples[1].Data.Status24 });
        }

        [Fact]
        public void WrittenUnderAnotherCulture_ReadsBackTheSameValues()
        {
            var mediaInfo = NewMediaInfo();
            var container = new ContinuousWaveform { Header = Header(RecordId.ContinuousWaveform) };
            // Several fields get different values so that each one can be told apart when it comes
            // back.
            var setting = new WaveformDataElement(container) { DataChannelUnitType = 1, Units = 5, ResponseFilterLow = 50, ResponseFilterHigh = 40, TraceScaleLow = 10 };
            var trend = new TrendDataElement(container) { LocalNibpTime = new DateTime(2024, 5, 6, 7, 8, 9) };
            CultureInfo culture = CultureInfo.CurrentCulture;
            WaveformDataElement settingBack;
            TrendDataElement trendBack;
            try
            {
                // German culture writes numbers with a comma as the decimal separator.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                XElement settingXml = WaveSettingXmlMapper.ToXml(setting);
                // Thai culture uses the Buddhist calendar by default, so a date formatted with the
                // culture would show a different year.
                CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                XElement trendXml = TrendDataElementXmlMapper.ToXml(trend);
                // Reading happens under a third culture; equal values show the text was written
                // without culture-dependent formatting.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                settingBack = WaveSettingXmlMapper.FromXml(settingXml, container, null, mediaInfo);
                trendBack = TrendDataElementXmlMapper.FromXml(trendXml, mediaInfo, container);
            }
            finally
            {
                // The current culture is state of the thread, so it is restored even if a mapping
                // throws.
                CultureInfo.CurrentCulture = culture;
            }

            Assert.False(mediaInfo.HasExceptions);
            Assert.Equal((byte)5, settingBack.Units);
            Assert.Equal((byte)50, settingBack.ResponseFilterLow);
            Assert.Equal((short)10, settingBack.TraceScaleLow);
            Assert.Equal(trend.LocalNibpTime, trendBack.LocalNibpTime);
        }
    }
}
