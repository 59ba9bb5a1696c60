using System;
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
        public XmlDomainTests()
        {
            TdrProperties.XmlFileVersion = 4;
            TdrProperties.OptionalXml = true;
        }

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
            var mediaInfo = new MediaRecordDto { Source = "case.tdr" };
            mediaInfo.Partition.PartitionName = "Part1";
            return mediaInfo;
        }

        [Fact]
        public void DeviceConfiguration_ToXmlAndBack_KeepsItsFields()
        {
            var mediaInfo = NewMediaInfo();
            DeviceConfiguration dc = NewDeviceConfiguration();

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
            Assert.Equal(xml.ToString(), DeviceConfigurationXmlMapper.ToXml(back, mediaInfo).ToString());
        }

        [Fact]
        public void AnnotationEvent_GenericAndCableChange_ComeBackFromTheirElements()
        {
            var mediaInfo = NewMediaInfo();
            var generic = new AnnotationEvent
            {
                Header = Header(RecordId.AnnotationEvent),
                XidCode = 0x00000101,
                DeviceEventCode = 9,
                TreatmentSummary = 1,
                Payload1 = 5, Payload2 = 0, Payload3 = 12, Payload4 = 70000,
            };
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
            Assert.Equal(RecordId.AnnotationEvent, cableBack.Header.RecordId);
        }

        [Fact]
        public void AedContinuousAnalysis_FromXml_KeepsItsOwnRecordId()
        {
            var mediaInfo = NewMediaInfo();
            var analysis = new AEDContinuousAnalysis { Header = Header(RecordId.AEDContinuousAnalysis) };

            AEDContinuousAnalysis back = AEDContinuousAnalysisXmlMapper.FromXml(AEDContinuousAnalysisXmlMapper.ToXml(analysis, mediaInfo), mediaInfo);

            Assert.Equal(RecordId.AEDContinuousAnalysis, back.Header.RecordId);
        }

        [Fact]
        public void FromXml_BadNumber_IsCollectedNotThrown()
        {
            var mediaInfo = NewMediaInfo();
            XElement xml = DeviceConfigurationXmlMapper.ToXml(NewDeviceConfiguration(), mediaInfo);
            xml.Element(DeviceConfigurationXmlMapper.XNameDeviceProductId).Value = "seven";

            DeviceConfiguration back = DeviceConfigurationXmlMapper.FromXml(xml, mediaInfo);

            Assert.NotNull(back);
            Assert.True(mediaInfo.HasExceptions);
            Assert.Equal("SN-4711", back.DeviceSerialNumber);
        }
    }
}
