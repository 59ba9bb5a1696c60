/*
 * Checks that DtoObjectFactory and the DTO classes turn domain records into the right DTO, whether
 * the record arrives as binary bytes, as an XML element or as JSON converted from that XML. Each
 * test builds a record with the XmlDomainTests helpers, serializes it with a Tdr or Xml mapper,
 * passes it to the factory or a DTO constructor, and reads the result back through
 * DisplayAttributes, Csv, Binary or the wrapped domain object. The mapper output therefore has to
 * match what the factory parses. TdrProperties holds static settings that all these tests share.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using DataTransfer;
using Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TdrDomain;
using XmlDomain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DtoObjectFactory (001 DataTransfer): DTOs from bytes, XML and JSON records.
    /// </summary>
    [Collection("TdrProperties")]
    public class DataTransferTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from these TdrProperties
        /// values, whatever an earlier test changed. The "TdrProperties" collection keeps the tests
        /// that touch these statics from running at the same time.
        /// </summary>
        public DataTransferTests()
        {
            TdrProperties.XmlFileVersion = 4;
            TdrProperties.OptionalXml = true;
            TdrProperties.KeepOriginalXml = false;
        }

        /// <summary>
        /// The payloads are all different so the CSV assertion can find each one in order. XidCode
        /// 0x101 appears as 257 in the CSV.
        /// </summary>
        private static AnnotationEvent NewAnnotationEvent()
        {
            return new AnnotationEvent
            {
                Header = XmlDomainTests.Header(RecordId.AnnotationEvent),
                XidCode = 0x101,
                Payload1 = 5, Payload2 = 0, Payload3 = 12, Payload4 = 70000,
            };
        }

        /// <summary>
        /// SerializeXNode writes the root element name as the single top-level property. Parsing
        /// that text back gives the JSON overload of GetDtoObject the same record that the XML
        /// overload receives.
        /// </summary>
        private static JObject ToJsonRecord(XElement xml)
        {
            return JObject.Parse(JsonConvert.SerializeXNode(xml));
        }

        [Fact]
        public void GetDtoObject_FromBytes_BuildsTheDtoOfTheRecordId()
        {
            byte[] buf = DeviceConfigurationTdrMapper.ToBinary(XmlDomainTests.NewDeviceConfiguration());

            // The factory keeps the 512 it is given as FileOffset and keeps the bytes it read as
            // Binary. The XML it builds from them must still carry the serial number.
            DtoDataRecord dto = DtoObjectFactory.GetDtoObject(null, buf, 512);

            var dcDto = Assert.IsType<DeviceConfigurationDto>(dto);
            Assert.Equal("SN-4711", dcDto.DeviceConfiguration.DeviceSerialNumber);
            Assert.Equal((short)-5, dcDto.DeviceConfiguration.TimeZone);
            Assert.Equal(512, dto.FileOffset);
            Assert.Equal(buf, dto.Binary);
            Assert.Equal("SN-4711", dto.Xml.Element(DeviceConfigurationXmlMapper.XNameDeviceSerialNumber).Value);
        }

        [Fact]
        public void GetDtoObject_FromBytesOfAnUnknownId_KeepsBytesAndReportsIt()
        {
            byte[] buf = DeviceConfigurationTdrMapper.ToBinary(XmlDomainTests.NewDeviceConfiguration());
            // Writes 200 into the two bytes at offset 8, where the assertions below show the
            // factory reads the record id. No DTO is defined for 200, so the factory falls back to
            // UnknownRecordDto, keeps the bytes unchanged and records an exception on the
            // MediaRecord.
            Buffer.BlockCopy(ConversionUtil.GetBytes((ushort)200), 0, buf, 8, 2);

            DtoDataRecord dto = DtoObjectFactory.GetDtoObject(null, buf, 0);

            Assert.IsType<UnknownRecordDto>(dto);
            Assert.Equal("Unknown Record ID 200", dto.DisplayName);
            Assert.Equal(buf, dto.Binary);
            Assert.True(dto.MediaRecord.HasExceptions);
        }

        [Fact]
        public void GetDtoObject_FromXml_GivesDisplayAttributesAndPartition()
        {
            XElement xml = DeviceConfigurationXmlMapper.ToXml(XmlDomainTests.NewDeviceConfiguration(), new MediaRecordDto());

            DtoDataRecord dto = DtoObjectFactory.GetDtoObject(null, xml, "Part1");

            var dcDto = Assert.IsType<DeviceConfigurationDto>(dto);
            Assert.Equal("Part1", dto.PartitionName);
            Assert.Equal("SN-4711", dto.DisplayAttributes.Single(a => a.DislplayLabel == "Device Serial #").DislplayValue);
            Assert.Equal("12 Hour", dto.DisplayAttributes.Single(a => a.DislplayLabel == "Time Format").DislplayValue);
            Assert.Equal("Yes", dto.DisplayAttributes.Single(a => a.DislplayLabel == "CO2").DislplayValue);
            // The XML and the binary built from one parsed record must each map back to the same
            // serial number.
            Assert.Equal("SN-4711", DeviceConfigurationXmlMapper.FromXml(dto.Xml, new MediaRecordDto()).DeviceSerialNumber);
            Assert.Equal(dcDto.DeviceConfiguration.DeviceSerialNumber, DeviceConfigurationTdrMapper.FromBinary(dto.Binary, 0).DeviceSerialNumber);
        }

        [Fact]
        public void AnnotationEventDto_Csv_HasColumnsOnlyInTheLogPartitions()
        {
            XElement xml = AnnotationEventXmlMapper.ToXml(NewAnnotationEvent(), new MediaRecordDto());

            DtoDataRecord maintenance = DtoObjectFactory.GetDtoObject(null, xml, "MaintenanceLog");
            DtoDataRecord other = DtoObjectFactory.GetDtoObject(null, xml, "Other");

            Assert.IsType<AnnotationEventDto>(maintenance);
            Assert.StartsWith("TdrRecVer,DevDateTime,", maintenance.CsvHeader);
            // The CSV row ends with the XidCode 0x101 written as decimal 257, then the four
            // payloads 5, 0, 12 and 70000 in order. Any partition outside the log partitions, such
            // as "Other", gives an empty header and an empty row.
            Assert.EndsWith(",257,,,,5,0,12,70000," + Environment.NewLine, maintenance.Csv);
            Assert.StartsWith("2,", maintenance.Csv);
            Assert.Equal("", other.CsvHeader);
            Assert.Equal("", other.Csv);
        }

        [Fact]
        public void DisplayAttributes_ShowScaledValuesWithTheirZerosAndSignAndKeyBytesInPairs()
        {
            // With ScaleFactor 100 the value 1205 shows as 12.05 and the limit -5 shows as -0.05,
            // keeping both the leading zero and the minus sign.
            AnnotationAlarm alarm = new AnnotationAlarm { Header = XmlDomainTests.Header(RecordId.AnnotationAlarm), XidCode = 0x101, ScaleFactor = 100, Value = 1205, LowerAlarmLimit = -5 };
            alarm.RecordEventType = TdrProperties.GetEventType(alarm.XidCode);
            var attributes = new AnnotationAlarmDto(alarm).DisplayAttributes;
            Assert.StartsWith("12.05 ", attributes.Single(a => a.DislplayLabel == "Value").DislplayValue);
            Assert.StartsWith("-0.05 ", attributes.Single(a => a.DislplayLabel == "Lower Alarm Limit").DislplayValue);

            var trend = new TrendDataElementDto();
            // 705 with scale 100 shows as 7.05, and -5 with scale 10 shows as -0.5.
            Assert.StartsWith("7.05 ", trend.ChannelDisplayValue(0xFFFF, 705, 0, 0, 100));
            Assert.StartsWith("-0.5 ", trend.ChannelDisplayValue(0xFFFF, -5, 0, 0, 10));

            NewCase newCase = new NewCase { Header = XmlDomainTests.Header(RecordId.NewCase), EncryptionKey = new byte[] { 0x0A, 0x1B } };
            // Each key byte becomes two uppercase hex digits with no separator, so 0x0A and 0x1B
            // read "0A1B".
            Assert.Equal("0A1B", new NewCaseDto(newCase).DisplayAttributes.Single(a => a.DislplayLabel == "Encryption Key").DislplayValue);
        }

        [Fact]
        public void ContinuousWaveformDto_Csv_KeepsTheColumnsOfAWaveThatEndsEarly()
        {
            // The first waveform has one sample and the second has two, so the first one ends a
            // row early.
            ContinuousWaveform wave = new ContinuousWaveform { Header = XmlDomainTests.Header(RecordId.ContinuousWaveform), WaveformCount = 2 };
            wave.Waveforms = new[] { 1, 2 }.Select(n => new WaveformDataElement(wave)
            {
                DataChannelUnitType = DataChannelUnitType.IdImpedanceRespiration,
                NumberOfDataRecords = (ushort)n,
                Samples = Enumerable.Range(0, n).Select(i => new WaveformDataRecord()).ToArray(),
            }).ToArray();
            var dto = new ContinuousWaveformDto(wave);

            // There is one row per sample of the longest wave, which makes two rows. Every row,
            // including the one where the short wave has ended, must have as many commas as the
            // header, so its missing columns stay as empty fields.
            string[] rows = dto.Csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, rows.Length);
            Assert.All(rows, row => Assert.Equal(dto.CsvHeader.Count(c => c == ','), row.Count(c => c == ',')));
        }

        [Fact]
        public void DefibFireEventDto_TotalByteCount_IsTheLengthOfItsRecordInEachVersion()
        {
            // Versions 1 and 2 give records of different lengths, and TotalByteCount has to follow
            // the length of whichever record is built.
            foreach (ushort version in new ushort[] { 1, 2 })
            {
                DefibFireEvent fire = new DefibFireEvent { Header = XmlDomainTests.Header(RecordId.DefibFireEvent) };
                fire.Header.RecordVersion = version;
                var dto = new DefibFireEventDto(fire);

                Assert.Equal(dto.Binary.Length, dto.TotalByteCount);
            }
        }

        [Fact]
        public void Compare_ARecordWithALinkAgainstOneWithout_IsAMismatch()
        {
            var viewer = new AnnotationEventDto(NewAnnotationEvent()) { LinkDataRecord = new AnnotationEventDto(NewAnnotationEvent()) };

            // A DTO that carries a LinkDataRecord compared with an otherwise identical DTO that
            // has none must not count as equal.
            Assert.False(viewer.Compare(new AnnotationEventDto(NewAnnotationEvent())));
        }

        [Fact]
        public void GetDtoObject_FromJson_TheSixMappedTypesBecomeTheirDtos()
        {
            var media = new MediaRecordDto();
            // Each XML record is paired with the DTO type the factory should return for it. One
            // MediaRecordDto is shared by all the mappers.
            var records = new (XElement Xml, Type DtoType)[]
            {
                (DeviceConfigurationXmlMapper.ToXml(XmlDomainTests.NewDeviceConfiguration(), media), typeof(DeviceConfigurationDto)),
                (NewCaseXmlMapper.ToXml(new NewCase { Header = XmlDomainTests.Header(RecordId.NewCase) }, media), typeof(NewCaseDto)),
                (PatientDataXmlMapper.ToXml(new PatientData { Header = XmlDomainTests.Header(RecordId.PatientData) }, media), typeof(PatientDataDto)),
                (AnnotationEventXmlMapper.ToXml(NewAnnotationEvent(), media), typeof(AnnotationEventDto)),
                (TraceConfigurationXmlMapper.ToXml(new TraceConfiguration { Header = XmlDomainTests.Header(RecordId.TraceConfiguration) }, media), typeof(TraceConfigurationDto)),
                (AEDXmlMapper.ToXml(new AED { Header = XmlDomainTests.Header(RecordId.AED) }, media), typeof(AEDDto)),
            };

            foreach (var record in records)
            {
                DtoDataRecord dto = DtoObjectFactory.GetDtoObject(null, ToJsonRecord(record.Xml), "Part1");
                Assert.IsType(record.DtoType, dto);
                Assert.Equal("Part1", dto.PartitionName);
            }

            // The first and fourth records are read again to check that field values survive the
            // trip through JSON, and not only the DTO type. 70000 is above 65535, so a 16-bit
            // Payload4 could not hold it.
            var dc = (DeviceConfigurationDto)DtoObjectFactory.GetDtoObject(null, ToJsonRecord(records[0].Xml), "Part1");
            Assert.Equal("SN-4711", dc.DeviceConfiguration.DeviceSerialNumber);
            Assert.Equal((short)-5, dc.DeviceConfiguration.TimeZone);
            var ae = (AnnotationEventDto)DtoObjectFactory.GetDtoObject(null, ToJsonRecord(records[3].Xml), "Part1");
            Assert.Equal((uint)70000, ae.AnnotationEvent.Payload4);
        }

        [Fact]
        public void GetDtoObject_FromJson_AnyOtherTypeIsUnknown()
        {
            // SystemCounters is not one of the six types that the JSON path maps, so the factory
            // returns UnknownRecordDto for it.
            XElement xml = SystemCountersXmlMapper.ToXml(new SystemCounters { Header = XmlDomainTests.Header(RecordId.SystemCounters) }, new MediaRecordDto());

            DtoDataRecord dto = DtoObjectFactory.GetDtoObject(null, ToJsonRecord(xml), "Part1");

            Assert.IsType<UnknownRecordDto>(dto);
        }
    }
}
