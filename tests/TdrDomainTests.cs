/*
 * Round-trips every domain record type through its TdrDomain mapper by reflection. For each
 * record, MakeRecord seeds every Required or Optional member with a distinct small value and
 * writes the record. The bytes are read back, the OriginalBinary copies kept by the reader are
 * cleared, and the record is written again; the two byte arrays must match. Mappers are found by
 * the name "TdrDomain.<Record>TdrMapper", and their ToBinary and FromBinary overloads are chosen
 * by signature. Failures are collected per record, so one fact reports every failing type, and
 * further facts check version layouts, waveform compression, fixed-width text and
 * Blowfish-encrypted patient fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Domain;
using TdrDomain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Binary record -> domain object -> binary record, through the *TdrMapper classes. The record
    /// is first written from an object whose stored members hold distinct values; the bytes read
    /// back are written again with the kept original bytes dropped, so the fields themselves must
    /// carry every byte.
    /// </summary>
    [Collection("TdrByteOrder")]
    public class TdrDomainTests
    {
        /// <summary>
        /// xUnit runs the constructor before each fact; the TdrByteOrder collection keeps facts
        /// that set the static byte order from running in parallel.
        /// </summary>
        public TdrDomainTests()
        {
            TdrProperties.BigEndian = true;
        }

        private static readonly Assembly MapperAssembly = typeof(TdrBase).Assembly;

        private static Type MapperOf(Type recordType)
        {
            // Passing true makes a missing mapper throw. RoundTrip catches that and reports it as
            // a failure for that record.
            return MapperAssembly.GetType("TdrDomain." + recordType.Name + "TdrMapper", true);
        }

        private static bool IsStored(MemberInfo member)
        {
            // Only members carrying RequiredMember or OptionalMember, directly or inherited, are
            // seeded and followed.
            return member.IsDefined(typeof(RequiredMemberAttribute), true) || member.IsDefined(typeof(OptionalMemberAttribute), true);
        }

        /// <summary>
        /// The seed is incremented before each use, so no two calls give the same value. The 8- and
        /// 16-bit types stay within 1 to 100, and the same goes for int, which keeps array counts
        /// small. For example, seed 4 gives byte 5 or uint 5007. Any other type gives null, and the
        /// member is left as it is.
        /// </summary>
        private static object SeedValue(Type type, ref int seed)
        {
            seed++;
            if (type == typeof(byte)) return (byte)(seed % 100 + 1);
            if (type == typeof(ushort)) return (ushort)(seed % 100 + 1);
            if (type == typeof(short)) return (short)(seed % 100 + 1);
            if (type == typeof(uint)) return (uint)(seed * 1000 + 7);
            if (type == typeof(int)) return seed % 100 + 1;
            if (type == typeof(ulong)) return (ulong)seed * 100000 + 3;
            if (type == typeof(string)) return "T" + seed;
            return null;
        }

        /// <summary>
        /// Gives every stored (Required/Optional) member a distinct small value: plain values
        /// first, then the arrays sized by them and the elements the record holds.
        /// </summary>
        private static void Fill(object obj, DomainDataRecord container, ref int seed)
        {
            // Public instance properties and fields that carry a stored-member attribute, in
            // reflection order.
            List<MemberInfo> members = obj.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => (m is PropertyInfo || m is FieldInfo) && IsStored(m)).ToList();
            foreach (MemberInfo member in members)
            {
                PropertyInfo property = member as PropertyInfo;
                FieldInfo field = member as FieldInfo;
                // Read-only properties cannot be seeded; their values are only followed in the
                // second pass.
                if (property != null && property.GetSetMethod() == null)
                {
                    continue;
                }
                object value = SeedValue(property != null ? property.PropertyType : field.FieldType, ref seed);
                if (value != null)
                {
                    if (property != null) property.SetValue(obj, value, null); else field.SetValue(obj, value);
                }
            }
            // The second pass runs after all plain values are set, because array sizes are read
            // from count members seeded in the first pass.
            foreach (MemberInfo member in members)
            {
                PropertyInfo property = member as PropertyInfo;
                FieldInfo field = member as FieldInfo;
                Type type = property != null ? property.PropertyType : field.FieldType;
                object current = property != null ? property.GetValue(obj, null) : field.GetValue(obj);
                ArrayBindingAttribute binding = (ArrayBindingAttribute)member.GetCustomAttributes(typeof(ArrayBindingAttribute), true).FirstOrDefault();
                if (type.IsArray && binding != null)
                {
                    // The array length comes from the member named by ArrayBinding. A count seeded
                    // as 5 gives a five-element array.
                    MemberInfo countMember = obj.GetType().GetMember(binding.CountMember)[0];
                    int count = Convert.ToInt32(countMember is PropertyInfo ? ((PropertyInfo)countMember).GetValue(obj, null) : ((FieldInfo)countMember).GetValue(obj));
                    Array array = Array.CreateInstance(type.GetElementType(), count);
                    for (int i = 0; i < count; i++)
                    {
                        // Waveform samples get Data24 values from seed × 3 − 50, which can be
                        // negative, and Status24 values alternating 0 and 1.
                        if (type.GetElementType() == typeof(WaveformDataRecord))
                        {
                            WaveformDataRecord sample = new WaveformDataRecord();
                            sample.Data.Data24 = (short)(seed++ * 3 - 50);
                            sample.Data.Status24 = (byte)(i % 2);
                            array.SetValue(sample, i);
                        }
                        else
                        {
                            array.SetValue(SeedValue(type.GetElementType(), ref seed), i);
                        }
                    }
                    current = array;
                }
                else if (type.IsArray && typeof(DomainBase).IsAssignableFrom(type.GetElementType()) && current != null)
                {
                    Array array = (Array)current;
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(array.GetValue(i) ?? NewElement(type.GetElementType(), container, ref seed), i);
                    }
                    continue;
                }
                else if (typeof(DomainBase).IsAssignableFrom(type) && type != typeof(StandardHeader))
                {
                    if (current == null)
                    {
                        current = NewElement(type, container, ref seed);
                    }
                    else
                    {
                        Fill(current, container, ref seed);
                    }
                }
                else
                {
                    // Members handled by the first pass, and arrays without a binding or domain
                    // element type, keep their values.
                    continue;
                }
                if (property != null && property.GetSetMethod() != null) property.SetValue(obj, current, null); else if (field != null) field.SetValue(obj, current);
            }
        }

        /// <summary>
        /// Prefers a constructor that takes the owning record. A nested record gets a copy of the
        /// container's header, and the element is filled with the shared seed, so its values differ
        /// from everything filled before it.
        /// </summary>
        private static object NewElement(Type type, DomainDataRecord container, ref int seed)
        {
            ConstructorInfo withContainer = type.GetConstructor(new[] { typeof(DomainDataRecord) });
            object element = withContainer != null ? withContainer.Invoke(new object[] { container }) : Activator.CreateInstance(type);
            if (element is DomainDataRecord)
            {
                (element as DomainDataRecord).Header = new StandardHeader(container.Header);
            }
            Fill(element, container, ref seed);
            return element;
        }

        /// <summary>
        /// Drops the kept original bytes of an object and of the domain objects it holds.
        /// </summary>
        private static void DropOriginalBinary(object obj, HashSet<object> seen)
        {
            // The seen set stops the walk from visiting any object twice, which also ends cycles;
            // strings and primitives hold no kept bytes.
            if (obj == null || obj is string || obj.GetType().IsPrimitive || !seen.Add(obj))
            {
                return;
            }
            if (obj is DomainBase)
            {
                (obj as DomainBase).OriginalBinary = null;
            }
            // For dictionaries and arrays, the contained values are cleared, not the container's
            // own properties.
            if (obj is IDictionary)
            {
                foreach (object item in (obj as IDictionary).Values) DropOriginalBinary(item, seen);
                return;
            }
            if (obj is Array)
            {
                foreach (object item in (obj as Array)) DropOriginalBinary(item, seen);
                return;
            }
            if (!(obj is DomainBase))
            {
                return;
            }
            // Only non-indexed properties of domain, array or dictionary type are followed, except
            // three excluded by name. Public fields are followed whatever their type, and the
            // checks at the top stop at plain values.
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0 && property.Name != "Container" && property.Name != "Case" && property.Name != "Comparison"
                    && (typeof(DomainBase).IsAssignableFrom(property.PropertyType) || property.PropertyType.IsArray || typeof(IDictionary).IsAssignableFrom(property.PropertyType)))
                {
                    DropOriginalBinary(property.GetValue(obj, null), seen);
                }
            }
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                DropOriginalBinary(field.GetValue(obj), seen);
            }
        }

        /// <summary>
        /// Calls the mapper's ToBinary(record) or, for the records that may hold encrypted patient
        /// fields, ToBinary(record, encrypted).
        /// </summary>
        private static byte[] ToBinary(DomainDataRecord record, bool encrypted = false)
        {
            // Overloads are tried in this order: ToBinary(record), then ToBinary(record, ref
            // List<Exception>), then ToBinary(record, bool). The exception list passed to the
            // second overload is thrown away.
            Type mapper = MapperOf(record.GetType());
            MethodInfo toBinary = mapper.GetMethod("ToBinary", new[] { record.GetType() });
            if (toBinary != null)
            {
                return (byte[])toBinary.Invoke(null, new object[] { record });
            }
            toBinary = mapper.GetMethod("ToBinary", new[] { record.GetType(), typeof(List<Exception>).MakeByRefType() });
            if (toBinary != null)
            {
                return (byte[])toBinary.Invoke(null, new object[] { record, new List<Exception>() });
            }
            return (byte[])mapper.GetMethod("ToBinary", new[] { record.GetType(), typeof(bool) }).Invoke(null, new object[] { record, encrypted });
        }

        private static DomainDataRecord FromBinary(Type recordType, byte[] buf, bool encrypted = false)
        {
            Type mapper = MapperOf(recordType);
            // Mappers have either FromBinary(byte[], int) or FromBinary(byte[], int, bool);
            // reading always starts at offset 0.
            MethodInfo fromBinary = mapper.GetMethod("FromBinary", new[] { typeof(byte[]), typeof(int) });
            if (fromBinary != null)
            {
                return (DomainDataRecord)fromBinary.Invoke(null, new object[] { buf, 0 });
            }
            return (DomainDataRecord)mapper.GetMethod("FromBinary", new[] { typeof(byte[]), typeof(int), typeof(bool) }).Invoke(null, new object[] { buf, 0, encrypted });
        }

        /// <summary>
        /// A filled record of the type, written to binary.
        /// </summary>
        private static byte[] MakeRecord(DomainDataRecord record, byte recordId, Action<DomainDataRecord> prepare)
        {
            // Fixed header values, so that every header field carries a known value into the
            // bytes.
            record.Header = new StandardHeader();
            record.Header.RecordId = recordId;
            FieldInfo version = record.GetType().GetField("CurrentRecordVersion");
            // A record type without a static CurrentRecordVersion field is written as version 1.
            record.Header.RecordVersion = version != null ? Convert.ToUInt16(version.GetValue(null)) : (ushort)1;
            record.Header.CaseListId = 3;
            record.Header.DateTime = 0x5A0B1C2D;
            record.Header.ElapsedTime = 4321;
            record.Header.MillisecondMarker = 0x0102030405060708;
            // The seed restarts at 0 for each record, so the same type is always filled with the
            // same values.
            int seed = 0;
            Fill(record, record, ref seed);
            // prepare runs after Fill, so it can replace seeded values such as counts, versions or
            // offsets that must agree with the layout.
            if (prepare != null)
            {
                prepare(record);
            }
            // The length field of the header is the written length.
            record.Header.Length = (uint)ToBinary(record).Length;
            return ToBinary(record);
        }

        /// <summary>
        /// Runs the round trip for each record; returns the failures, one line each.
        /// </summary>
        private static List<string> RoundTrip(params Tuple<DomainDataRecord, byte, Action<DomainDataRecord>>[] records)
        {
            List<string> failures = new List<string>();
            foreach (var entry in records)
            {
                string name = entry.Item1.GetType().Name;
                try
                {
                    byte[] bytes = MakeRecord(entry.Item1, entry.Item2, entry.Item3);
                    Assert.Equal((uint)bytes.Length, ConversionUtil.GetUint(bytes, 0));
                    DomainDataRecord read = FromBinary(entry.Item1.GetType(), bytes);
                    Assert.Equal(entry.Item2, read.Header.RecordId);
                    // Clearing the kept bytes makes the second write depend only on the parsed
                    // fields; otherwise a writer could copy the original bytes and hide a field it
                    // fails to store.
                    DropOriginalBinary(read, new HashSet<object>());
                    byte[] again = ToBinary(read);
                    if (!bytes.SequenceEqual(again))
                    {
                        // The index of the first differing byte within the common length. If one
                        // array is only a prefix of the other, FirstOrDefault gives 0.
                        int at = Enumerable.Range(0, Math.Min(bytes.Length, again.Length)).FirstOrDefault(i => bytes[i] != again[i]);
                        failures.Add(string.Format("{0}: {1} bytes written again as {2}, first difference at {3}", name, bytes.Length, again.Length, at));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions thrown inside invoked mapper methods arrive wrapped in
                    // TargetInvocationException, so the inner one is reported.
                    failures.Add(string.Format("{0}: {1}", name, (ex is TargetInvocationException ? ex.InnerException : ex)));
                }
            }
            return failures;
        }

        private static void AssertRoundTrips(params Tuple<DomainDataRecord, byte, Action<DomainDataRecord>>[] records)
        {
            List<string> failures = RoundTrip(records);
            // The assertion message lists every failure on its own line.
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }

        /// <summary>
        /// Waveforms stored without compression, as many as the record holds.
        /// </summary>
        private static void Uncompressed(WaveformDataElement[] waveforms, Action<ushort> setCount)
        {
            // Sets the record's waveform count to the array length and marks each waveform as
            // stored without compression.
            setCount((ushort)waveforms.Length);
            foreach (WaveformDataElement waveform in waveforms)
            {
                waveform.Compression = WaveformDataElement.CompressionNone;
            }
        }

        /// <summary>
        /// Two uncompressed waveforms, stored one after the other at the end of the snapshot as
        /// its offset table says.
        /// </summary>
        private static void WaveformsAtTheEnd(SnapshotReport snapshot)
        {
            Uncompressed(snapshot.Waveforms, w => snapshot.WaveformCount = w);
            // The two waveforms fill the end of the snapshot back to back. For example, a total of
            // 500 bytes with waveforms of 120 and 130 bytes gives offsets 250 and 370. The offsets
            // of the two unused slots are 0.
            int first = WaveformDataElementTdrMapper.TotalByteCount(snapshot.Waveforms[0]);
            int second = WaveformDataElementTdrMapper.TotalByteCount(snapshot.Waveforms[1]);
            snapshot.Waveform1Offset = (uint)(SnapshotReportTdrMapper.TotalByteCount(snapshot) - first - second);
            snapshot.Waveform2Offset = snapshot.Waveform1Offset + (uint)first;
            snapshot.Waveform3Offset = 0;
            snapshot.Waveform4Offset = 0;
        }

        private static Tuple<DomainDataRecord, byte, Action<DomainDataRecord>> R(DomainDataRecord record, byte recordId, Action<DomainDataRecord> prepare = null)
        {
            return Tuple.Create(record, recordId, prepare);
        }

        [Fact]
        public void EventRecordsComeBackByteForByte()
        {
            AssertRoundTrips(
                R(new AnnotationEvent(), RecordId.AnnotationEvent),
                R(new AnnotationAlarm(), RecordId.AnnotationAlarm),
                R(new PacerEvent(), RecordId.PacerEvent),
                R(new DefibFireEvent(), RecordId.DefibFireEvent),
                R(new NoBreath(), RecordId.NoBreath),
                R(new TreatmentSnapshotEvent(), RecordId.TreatmentSnapshotEvent));
        }

        [Fact]
        public void ConfigurationAndCaseRecordsComeBackByteForByte()
        {
            AssertRoundTrips(
                R(new DeviceConfiguration(), RecordId.DeviceConfiguration),
                R(new NewCase(), RecordId.NewCase, r => ((NewCase)r).EncryptionKey = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray()),
                R(new CaseSummary(), RecordId.CaseSummary),
                R(new AlarmLimits(), RecordId.AlarmLimits));
        }

        [Fact]
        public void SystemRecordsComeBackByteForByte()
        {
            AssertRoundTrips(
                R(new SystemLog(), RecordId.SystemLog),
                R(new SystemCounters(), RecordId.SystemCounters),
                R(new SelfTestFailure(), RecordId.SelfTestFailure),
                R(new LogFull(), RecordId.LogFull));
        }

        [Fact]
        public void AedAndCprRecordsComeBackByteForByte()
        {
            AssertRoundTrips(
                R(new AED(), RecordId.AED),
                R(new CprCompression(), RecordId.CprCompression));
        }

        [Fact]
        public void WaveformAndTraceRecordsComeBackByteForByte()
        {
            AssertRoundTrips(
                R(new Ecg12Lead(), RecordId.Ecg12Lead),
                R(new Ecg12LeadDisclosure(), RecordId.Ecg12LeadDisclosure),
                R(new ContinuousWaveform(2), RecordId.ContinuousWaveform, r => Uncompressed(((ContinuousWaveform)r).Waveforms, w => ((ContinuousWaveform)r).WaveformCount = w)),
                R(new SnapshotReport(2), RecordId.SnapshotReport, r => WaveformsAtTheEnd((SnapshotReport)r)),
                R(new CprAccelerationWave(), RecordId.CprAccelerationWave),
                R(new PrinterTrace(), RecordId.PrinterTrace),
                R(new DefibEvent(), RecordId.DefibEvent));
        }

        [Fact]
        public void IndexTrendAndSettingRecordsComeBackByteForByte()
        {
            AssertRoundTrips(
                R(new TrendEvent(), RecordId.TrendEvent),
                R(new CaseListIndex(), RecordId.CaseListIndex),
                R(new DataChannelConfiguration(), RecordId.DataChannelConfiguration),
                R(new TraceConfiguration(), RecordId.TraceConfiguration),
                R(new AEDSingleAnalysis(), RecordId.AEDSingleAnalysis),
                R(new AEDContinuousAnalysis(), RecordId.AEDContinuousAnalysis));
        }

        /// <summary>
        /// Record versions other than the current one that the readers take, and the FRAM record:
        /// each is written and read with one layout and sized to it.
        /// </summary>
        [Fact]
        public void OtherRecordVersionsComeBackByteForByte()
        {
            // Builds a prepare step that sets only the header's record version; it runs after
            // Fill, so the seeded values stay.
            Action<DomainDataRecord> v(ushort version) => r => r.Header.RecordVersion = version;
            AssertRoundTrips(
                R(new CaseSummary(), RecordId.CaseSummary, v(5)),
                R(new DeviceConfiguration(), RecordId.DeviceConfiguration, v(3)),
                R(new Ecg12LeadDisclosure(), RecordId.Ecg12LeadDisclosure, v(4)),
                R(new Ecg12Lead(), RecordId.Ecg12Lead, v(6)),
                R(new SystemCounters(), RecordId.SystemCounters, v(3)),
                R(new SystemLog(), RecordId.SystemLog, v(3)),
                R(new TrendEvent(), RecordId.TrendEvent, v(8)),
                R(new SnapshotReport(2), RecordId.SnapshotReport, r => { v(12)(r); WaveformsAtTheEnd((SnapshotReport)r); }),
                R(new FRAM(), RecordId.FRAM, r => { ((FRAM)r).RecordVersion = 1; ((FRAM)r).RecordCount = 2; ((FRAM)r).StartOfOpenSpace = 900; }));
        }

        /// <summary>
        /// A version 6 new case record has the version 5 layout: it is read without a length error
        /// and keeps exactly its own bytes.
        /// </summary>
        [Fact]
        public void NewCaseOfVersion6ReadsWithTheVersion5Layout()
        {
            NewCase newCase = new NewCase();
            newCase.Header = new StandardHeader();
            newCase.Header.RecordId = RecordId.NewCase;
            newCase.Header.RecordVersion = 5;
            newCase.UniqueCaseId = "CASE-6";
            // Written with version 5. The header is then parsed separately and changed to 6, so
            // the same bytes are read as a version 6 record.
            byte[] record = NewCaseTdrMapper.ToBinary(newCase);
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(record, 0);
            header.RecordVersion = 6;
            MediaRecord mediaRecord = new MediaRecord();

            // The body is read from StandardHeader.ByteCount with the changed header; any length
            // error would show up in mediaRecord.Exceptions.
            NewCase read = NewCaseTdrMapper.FromBinary(header, record, StandardHeader.ByteCount, mediaRecord);
            Assert.Empty(mediaRecord.Exceptions);
            Assert.Equal("CASE-6", read.UniqueCaseId);
            // The kept bytes must be exactly the body after the header, with nothing added or cut.
            Assert.Equal(record.Skip(StandardHeader.ByteCount), read.OriginalBinary);
        }

        /// <summary>
        /// A version 2 analysis describes its statement length field once, so the fifteen
        /// statements that follow it end at the end of the record.
        /// </summary>
        [Fact]
        public void Version2AnalysisDescriptorsEndAtTheEndOfTheRecord()
        {
            Ecg12Lead ecg = new Ecg12Lead();
            ecg.Header = new StandardHeader();
            ecg.Header.RecordVersion = 6;
            Ecg12LeadAnalysis analysis = new Ecg12LeadAnalysis(ecg);
            // Both lengths are set to 140, so all fifteen statements have the same width.
            analysis.MaxStatementLength = 140;
            analysis.AnalysisStatementLength = 140;

            List<BinaryDescriptor> list = Ecg12LeadAnalysisTdrMapper.GetBinaryDescriptor(analysis);
            // Exactly one descriptor is expected for the statement length field.
            Assert.Single(list, d => d.RawTitle == Ecg12LeadAnalysisTdrMapper.TdrTitleAnalysisStatementLength);
            BinaryDescriptor last = list.Last();
            Assert.Equal("Analysis Statement 15", last.RawTitle);
            // The last descriptor must end exactly at ByteCount_v2, the end of a version 2
            // analysis.
            Assert.Equal(Ecg12LeadAnalysisTdrMapper.ByteCount_v2, last.StartByte + last.ByteCount);
        }

        /// <summary>
        /// Samples written with either difference compression are read back as they were.
        /// </summary>
        [Fact]
        public void CompressedWaveformSamplesReadBackAsWritten()
        {
            ContinuousWaveform container = new ContinuousWaveform(1);
            container.Header = new StandardHeader();
            container.Header.RecordVersion = ContinuousWaveform.CurrentRecordVersion;
            // The values move both up and down (97 to 220 is +123, 220 to 100 is −120), so the
            // difference encodings must store changes of either sign.
            short[] values = { 100, 97, 220, 100, 60 };
            foreach (byte compression in new[] { WaveformDataElement.CompressionAmplitude, WaveformDataElement.CompressionAmplitudeTenBit })
            {
                WaveformDataElement element = new WaveformDataElement(container);
                element.Compression = compression;
                element.NumberOfDataRecords = (ushort)values.Length;
                element.Samples = values.Select((value, i) => { WaveformDataRecord sample = new WaveformDataRecord(); sample.Data.Data24 = value; sample.Data.Status24 = (byte)(i % 2); return sample; }).ToArray();
                List<Exception> exceptions = new List<Exception>();

                // Each compression is written with ToBinary and read straight back, with a fresh
                // MediaRecord for the read.
                WaveformDataElement read = WaveformDataElementTdrMapper.FromBinary(WaveformDataElementTdrMapper.ToBinary(element, ref exceptions), 0, container, new MediaRecord());
                Assert.Equal(values, read.Samples.Select(sample => sample.Data.Data24));
                // The alternating status values must survive the compression as well as the sample
                // values.
                Assert.Equal(element.Samples.Select(sample => sample.Data.Status24), read.Samples.Select(sample => sample.Data.Status24));
            }
        }

        /// <summary>
        /// Text longer than its fixed-width field is cut to it; shorter text is padded with zeros
        /// and read back as written.
        /// </summary>
        [Fact]
        public void TextIsCutToItsFieldAndReadBackToItsEnd()
        {
            DeviceConfiguration configuration = new DeviceConfiguration();
            configuration.Header = new StandardHeader();
            configuration.Header.RecordId = RecordId.DeviceConfiguration;
            configuration.Header.RecordVersion = DeviceConfiguration.CurrentRecordVersion;
            // The serial number is longer than its field, so it comes back cut to
            // SizeOfDeviceSerialNumber characters.
            configuration.DeviceSerialNumber = "SN-0123456789-ABCDEFGH";
            configuration.Facility = "General";
            // A null string is written as an empty field and read back as "", not null.
            configuration.Hc08Version = null;

            DeviceConfiguration read = DeviceConfigurationTdrMapper.FromBinary(DeviceConfigurationTdrMapper.ToBinary(configuration), 0);
            Assert.Equal("SN-0123456789-ABCDEFGH".Substring(0, DeviceConfiguration.SizeOfDeviceSerialNumber), read.DeviceSerialNumber);
            Assert.Equal("General", read.Facility);
            Assert.Equal("", read.Hc08Version);
        }

        /// <summary>
        /// The patient fields are written Blowfish-encrypted with the 16 header bytes from the date
        /// time on as key, and read back plain; a read record written again gives the same bytes.
        /// Version 2 patient elements (192 bytes) are whole Blowfish blocks; version 3 ones (212
        /// bytes) are not and are refused.
        /// </summary>
        [Fact]
        public void EncryptedPatientDataIsWrittenEncryptedAndReadPlain()
        {
            PatientData patientData = new PatientData();
            patientData.Header = new StandardHeader();
            patientData.Header.RecordId = RecordId.PatientData;
            patientData.Header.RecordVersion = 2;
            patientData.Header.DateTime = 0x5A0B1C2D;
            patientData.Header.ElapsedTime = 987;
            patientData.Header.MillisecondMarker = 0x1122334455667788;
            patientData.Patient = new PatientDataElement(patientData);
            patientData.Patient.PatientId = "P-0042";
            patientData.Patient.LastName = "Smith";
            patientData.Patient.FirstName = "Anna";
            patientData.Patient.MiddleName = "B";
            patientData.Patient.Age = 61;
            patientData.Patient.RoomNumber = "12A";

            // True asks the mapper to write the patient fields encrypted.
            byte[] record = PatientDataTdrMapper.ToBinary(patientData, true);

            byte[] key = StandardHeaderTdrMapper.EncryptionKey(patientData.Header);
            // The key must be the 16 record bytes starting at offset 12, taken from the header.
            Assert.Equal(record.Skip(12).Take(16), key);
            byte[] body = record.Skip(StandardHeader.ByteCount).ToArray();
            byte[] lastName = ConversionUtil.GetUnicodeBytes("Smith", 5);
            // Searches the body at every offset for the 16-bit Unicode bytes of "Smith" at width
            // 5; not finding them shows that the name is not stored as plain text.
            Assert.False(Enumerable.Range(0, body.Length - lastName.Length).Any(i => body.Skip(i).Take(lastName.Length).SequenceEqual(lastName)));

            // Decrypts the body block by block with BouncyCastle's Blowfish engine and the same
            // key; each 8-byte block is processed on its own. The version 2 element's 192 bytes
            // are 24 whole blocks.
            Org.BouncyCastle.Crypto.Engines.BlowfishEngine blowfish = new Org.BouncyCastle.Crypto.Engines.BlowfishEngine();
            blowfish.Init(false, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
            byte[] plain = new byte[body.Length];
            for (int i = 0; i < body.Length; i += 8)
            {
                blowfish.ProcessBlock(body, i, plain, i);
            }
            // In the decrypted body, the last name is expected at offset 40, in a 20-byte field.
            Assert.Equal("Smith", ConversionUtil.GetUnicodeString(plain, 40, 20));

            // A copy is passed so that record stays untouched for the byte comparison after the
            // read.
            PatientData read = PatientDataTdrMapper.FromBinary(null, (byte[])record.Clone(), 0, true);
            Assert.Equal("P-0042", read.Patient.PatientId);
            Assert.Equal("Smith", read.Patient.LastName);
            Assert.Equal("Anna", read.Patient.FirstName);
            Assert.Equal((ushort)61, read.Patient.Age);
            Assert.Equal("12A", read.Patient.RoomNumber);
            // Writing the read record again with the same header key must give the same bytes,
            // since each block is encrypted on its own with that key.
            Assert.Equal(record, PatientDataTdrMapper.ToBinary(read, true));

            // A version 3 element is 212 bytes, which is 26 blocks plus 4 bytes, so encryption is
            // refused with ApplicationException.
            patientData.Header.RecordVersion = 3;
            Assert.Throws<ApplicationException>(() => PatientDataTdrMapper.ToBinary(patientData, true));
        }
    }
}
