/*
 * Decodes one fixed-layout device check record from a seekable stream and turns its raw fields
 * into readiness verdicts and display strings. The constructor records where the record starts,
 * checks the sequence number against its complement, reads every field at a fixed offset from that
 * start, and verifies a byte-sum checksum for format 1. A finally block then copies the bytes it
 * passed over into RawData. Derived properties combine the PD, ECG, battery charger, pad and defib
 * test bit words into composite states such as BatteryStatus, ElectrodeState, _30JSelfTest and
 * ReadyStatus, while label properties map codes to resource strings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SDR=RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Binary serialization carries all parsed fields and RawData, but _LogisticsInfo is marked
    /// NonSerialized, so a deserialized copy reports a null LogisticsInfo until SetLogisticsInfo is
    /// called again.
    /// </summary>
    [Serializable]
    public class DeviceCheckRecord : IDeviceCheckRecord
    {
        #region Private Fields

        // These values are populated from device logistics file
        [NonSerialized]
        private DefibLogisticsInfo _LogisticsInfo;

        /// <summary>
        /// Null only if the reader never advanced past the start; otherwise it holds the bytes the
        /// constructor passed over, for example 120 for a format 2 record.
        /// </summary>
        private byte[] _RawData;
        private string _DeviceSerialNumber;
        /// <summary>
        /// Base for every SeekTo call, including the rewinds in ReadCheckSum and in the finally
        /// block, so it must not change once the first field has been read.
        /// </summary>
        private long _StartPosition;
        /// <summary>
        /// Read little-endian from offset 0; it is also put into the checksum-mismatch message so a
        /// failing record can be identified.
        /// </summary>
        private uint _SequenceNumber;
        /// <summary>
        /// Only 1 has a label of its own in RecordFormatIdLabel, so a parsed format 2 record still
        /// shows the unknown label.
        /// </summary>
        private byte _RecordFormatId;
        private System.DateTime _RecordCreationTime;
        /// <summary>
        /// Labelled automatic (0), manual (1) or POST (2); the value 0 is also what TestAborted and
        /// isPowerOn test, so the same defib status bits read differently for other check types.
        /// </summary>
        private uint _DeviceCheckType;
        /// <summary>
        /// Zero forces ReadyStatus to Fail before any other check; 1 is labelled pass, and any
        /// other value is labelled unknown yet lets ReadyStatus go on to the detailed checks.
        /// </summary>
        private byte _OverallPassFailStatus;
        private bool _ResetDuringCheck;
        private bool _WatchdogResetDuringCheck;
        private string _McuSoftwareVersion;
        private string _BootVersion;
        private byte _BoardVersion;
        private byte _CpldVersion;
        private string _FpgaVersion;
        private ushort _AutoReadinessTestCfgSetting;
        private ushort _ReadinessTestTimeCfgSetting;
        private ushort _PrintReadinessTestResultsCfgSetting;
        private ushort _EnableReadinessTestAlertCfgSetting;
        /// <summary>
        /// Any nonzero value, even one outside the labelled 0 to 2, makes BasicPadsOrPaddles false.
        /// </summary>
        private byte _OneStepPadzInstalledCfgSetting;
        private byte _PdSubId;
        private byte _PdCcpVersion;
        private byte _PdHdweVersion;
        private byte _PdCpldVersion;
        private string _PdAppSoftwareVersion;
        /// <summary>
        /// PD self-test byte with bit 0 for defib, bit 1 for pace and bit 2 for engine failure; the
        /// value 0xFF is read as an MCU timeout rather than as individual bits.
        /// </summary>
        private byte _PdSelfTestResults;
        private uint _PdPowerOnSelfTestStatusMsgRcvd_msec;
        private byte _EcgCcpVersion;
        private byte _EcgHdweVersion;
        private byte _EcgCpldVersion;
        private byte _EcgPrimaryBootLoaderVersion;
        private byte _EcgSecondaryBootLoaderVersion;
        private ushort _EcgBootVersion;
        private ushort _EcgPrimaryAppSoftwareVersion;
        private ushort _EcgSecondaryAppSoftwareVersion;
        /// <summary>
        /// ECG self-test word; 0xFFFF is the timeout value, otherwise bits 1, 2, 4 to 9 and 11 to
        /// 15 each have their own property below.
        /// </summary>
        private ushort _EcgSelfTestResults;
        private bool _AcConnected;
        private bool _BatteryInstalled;
        /// <summary>
        /// Holds the unsigned 16-bit value read at offset 72 widened to int, so it ranges from 0 to
        /// 65535.
        /// </summary>
        private int _BatteryVoltage_mv;
        /// <summary>
        /// A runtime below 90 makes BatteryStatus report Low or Charging, depending on AC power.
        /// </summary>
        private ushort _BatteryAvgRttsd_minutes;
        /// <summary>
        /// 32-bit charger word from offset 76; bits 4, 5, 8, 9, 11 to 13, 15 to 18, 20 and 24 to 31
        /// each have a flag property.
        /// </summary>
        private uint _BatteryChargerStatus;
        private byte _ElectrodePlatform;
        private byte _ElectrodeId;
        private byte _ElectrodePatientType;
        private byte _PediatricSetting;
        private bool _MonitorWhilePacingEnabled;
        private bool _CprSensorConnected;
        /// <summary>
        /// Only bits 7 (wrong pad), 6 (ID chip unreadable), 4 (condition below threshold) and 3
        /// (expired) are decoded, but any set bit still makes RSeriesPadNoErrors false.
        /// </summary>
        private byte _RSeriesPadErrorBitFlags;
        private byte _RSeriesPadPlatformId;
        private byte _RSeriesPadPatientType;
        private byte _RSeriesPadConfig;
        private byte _RSeriesPadRevision;
        /// <summary>
        /// Kept for display; ElectrodeCondition relies on error bit 4 rather than comparing this
        /// with the sensor voltage.
        /// </summary>
        private int _RSeriesPadThresholdVoltage_mv;
        /// <summary>
        /// DateTime.MinValue when the stored day or month is zero, which
        /// RSeriesPadExpirationDateShortDateString turns into an empty string.
        /// </summary>
        private DateTime _RSeriesPadExpirationDate;
        private byte _RSeriesPadManufacturingLine;
        /// <summary>
        /// Holds the byte-swapped value of the four bytes at offsets 101 to 104.
        /// </summary>
        private uint _RSeriesPadSerialNumber;
        private DateTime _RSeriesPadManufactureDate;
        private bool _RSeriesPadAuthenticationCodeCorrect;
        private ushort _RSeriesPadConditionSensorVoltage_mv;
        /// <summary>
        /// Defib test word whose bits 15 down to 3 are decoded by the properties near the end;
        /// several of them are reported only inside or only outside the power-on case chosen by
        /// isPowerOn.
        /// </summary>
        private ushort _DefibTestStatusBitFlags;
        /// <summary>
        /// This and the next two words are kept exactly as read from offsets 114, 116 and 118, with
        /// no scaling applied.
        /// </summary>
        private ushort _DefibTestEnergyDelivered_dJ;
        private ushort _DefibTestAveragePatientCurrent_dA;
        private ushort _DefibTestAveragePatientImpedance_dOhm;
        /// <summary>
        /// Only set by ReadCheckSum, so it stays 0 for format 2 records and empty slots.
        /// </summary>
        private uint _CheckSum;
        #endregion

        #region Constructor
        /// <summary>
        /// Expects the reader positioned at the first byte of a record on a seekable stream. Throws
        /// ApplicationException for a sequence complement mismatch, a checksum mismatch or an
        /// unsupported format id, and the reader's own exception if the stream ends inside the
        /// record; the finally block runs in every case.
        /// </summary>
        public DeviceCheckRecord(string DeviceSerialNumber, BinaryReader reader)
        {
            try
            {
                // The serial number comes from the caller, not from the record bytes, and is not
                // checked here.
                _DeviceSerialNumber = DeviceSerialNumber;
                // Every offset passed to SeekTo is relative to this position, so it must be
                // captured before any read; the record may start anywhere in the stream.
                _StartPosition = reader.BaseStream.Position;
                // Reads offsets 0 to 7 and throws on a complement mismatch before any later offset
                // is touched.
                RecordHeader1(reader);
                // A zero sequence number marks an empty slot: parsing stops after the header,
                // IsValid reports false, and the finally block still captures the eight header
                // bytes as RawData.
                if (_SequenceNumber == 0)
                {
                    return;
                }
                // Each field is read by absolute offset from the record start rather than
                // sequentially, so gaps in the layout (such as offsets 21, 41-43, 61, 83-87, 109)
                // are skipped and a field can be moved without shifting the others.
                SeekTo(reader, 8);
                // The format id is read before the shared fields but only acted on after them, so
                // formats 1 and 2 decode offsets 9 to 119 identically.
                _RecordFormatId = reader.ReadByte();
                // Offsets 9 to 23: creation time, check type, overall status and the two reset
                // flags.
                RecordHeader2(reader);
                // Offsets 24 to 119: versions, configuration, PD, ECG, power, electrode, pad and
                // defib test fields.
                RecordData(reader);
                // Only format 1 is checksummed; format 2 is accepted with the shared fields
                // already decoded and no checksum check, and any other id throws after all fields
                // were read.
                switch (_RecordFormatId)
                {
                    case 0x01:
                        // Sums bytes 0 to 119, compares the result with the word at offset 120,
                        // and leaves the stream at offset 124.
                        RecordFormat1Data(reader);
                        break;

                    case 0x02: // Report Format 2 - R Series
                        // Nothing follows the shared fields for format 2, so the stream is left at
                        // offset 120 for the finally block.
                        break;

                    default:
                        // Thrown only after offsets 0 to 119 were decoded; the message carries the
                        // unsupported id.
                        throw new ApplicationException(string.Format(SDR.Resources.FmtUnsupportedRecordFormatId, _RecordFormatId));
                }
            }
            finally
            {
                // Runs even when parsing throws, so RawData holds whatever span was read, up to
                // the farthest position the reader reached. With format 1 the checksum loop ends
                // at offset 120 and the stream is then moved past the checksum, so the captured
                // length is 124.
                int length = (int)(reader.BaseStream.Position - _StartPosition);
                if (length > 0)
                {
                    // The stream is left at the end of the captured bytes, which is where a caller
                    // reading the next record continues from.
                    SeekTo(reader, 0);
                    _RawData = reader.ReadBytes(length);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier logistics info with a new object built from the four values; it is
        /// not part of the parsed record and is not serialized.
        /// </summary>
        public void SetLogisticsInfo(string Location, string ServiceStatus,
            bool RalberenServiceLoaner, DateTime DateSentForService)
        {
            _LogisticsInfo = new DefibLogisticsInfo(Location, ServiceStatus, RalberenServiceLoaner, DateSentForService);
        }

        /// <summary>
        /// Clears the logistics info so LogisticsInfo returns null again, the same state as a
        /// freshly parsed or deserialized record.
        /// </summary>
        public void SetLogisticsInfoNull()
        {
            _LogisticsInfo = null;
        }
        #endregion

        /// <summary>
        /// Returned by the _30JSelfTest property
        /// </summary>
        public enum _30JSelfTestResults
        {
            /// <summary>
            /// The first four values describe an executed test; the two NotDone values and
            /// UnhandledCondition describe a test that did not run, as decided by _30JSelfTest.
            /// </summary>
            OK, Aborted, Interrupted, Fail,
            NotDonePaddleFault, NotDoneNoTestConnector, UnhandledCondition
        };

        #region Public Properties
        /// <summary>
        /// Null until SetLogisticsInfo is called.
        /// </summary>
        public DefibLogisticsInfo LogisticsInfo
        {
            get { return _LogisticsInfo; }
        }

        /// <summary>
        /// Self-test results derived from this record
        /// </summary>
        public DefibSelfTestResults SelfTestResults
        {
            get
            {
                // Builds a new DefibSelfTestResults around this record on every access, so each
                // read yields a separate object.
                return new DefibSelfTestResults(this);
            }
        }

        /// <summary>
        /// Turns _30JSelfTest into two display strings and a pass flag. Result is set for every
        /// state except UnhandledCondition, OneStepCableResult only for OK and the two NotDone
        /// states, and Passed only for OK; unmatched cases keep the empty strings and false
        /// assigned first.
        /// </summary>
        public void Get30JSelfTestResults(out string Result,
            out string OneStepCableResult, out bool Passed)
        {
            Passed = false;
            Result = OneStepCableResult = String.Empty;

            // Evaluated once so both switches below see the same state and the defib status bits
            // are decoded a single time.
            _30JSelfTestResults r = _30JSelfTest;
            switch (r)
            {
                case _30JSelfTestResults.OK:
                    Passed = true;
                    Result = SDR.Resources._30JSelfTestOK;
                    break;
                case _30JSelfTestResults.Aborted:
                    Result = SDR.Resources._30JSelfTestAborted;
                    break;
                case _30JSelfTestResults.Interrupted:
                    Result = SDR.Resources._30JSelfTestInterrupted;
                    break;
                case _30JSelfTestResults.Fail:
                    Result = SDR.Resources._30JSelfTestFail;
                    break;
                // Both not-done states share one Result text; the second switch is what tells a
                // paddle fault from a missing test connector.
                case _30JSelfTestResults.NotDonePaddleFault:
                case _30JSelfTestResults.NotDoneNoTestConnector:
                    Result = SDR.Resources._30JSelfTestNotDone;
                    break;
            }
            switch (r)
            {
                case _30JSelfTestResults.OK:
                    OneStepCableResult = SDR.Resources.OneStepCableOK;
                    break;
                case _30JSelfTestResults.NotDoneNoTestConnector:
                    OneStepCableResult = SDR.Resources._30JSelfTestNoTestConnector;
                    break;
                case _30JSelfTestResults.NotDonePaddleFault:
                    OneStepCableResult = SDR.Resources._30JSelfTestPaddleFault;
                    break;
            }
        }

        /// <summary>
        /// Reports the pad state for display. Example: a Connected pad with all pad error bits
        /// clear gives Ready, the connected text, Expired false, the stored expiry date and a good
        /// condition; state Unknown leaves Status empty, ReadyState NotReady and ExpirationDate at
        /// MinValue.
        /// </summary>
        public void GetElectrodeResults(out ReadyStates ReadyState,
            out string Status, out bool Expired, out DateTime ExpirationDate,
            out bool ConditionGood, out string Condition)
        {
            // Read once because ElectrodeState recomputes from the pad bits on every access.
            ElectrodeStates eleState = ElectrodeState;

            ReadyState = ReadyStates.NotReady;
            Status = String.Empty;
            // Starts as good and only a Replace condition clears it, so the Unknown condition of a
            // pad that is not connected still reports ConditionGood true.
            ConditionGood = true;
            Condition = String.Empty;

            // Expired and Connected are the only valid cases for further reporting, every other state only has a
            // status message and not ready. This is because you can't tell anything else by reading the data
            // accessible through evmefen when this is the case
            if (eleState == ElectrodeStates.NotConnected)
            {
                Status = SDR.Resources.ElectrodeNotConnected;
            }
            else if (eleState == ElectrodeStates.IdFail)
            {
                Status = SDR.Resources.ElectrodeIdFail;
            }
            else
            if (eleState == ElectrodeStates.Expired)
            {
                Status = SDR.Resources.ElectrodeExpired;
            }
            else if (eleState == ElectrodeStates.Connected)
            {
                Status = SDR.Resources.ElectrodeConnected;
                ReadyState = ReadyStates.Ready;
            }
            // Set outside the chain above so it is assigned on every path.
            Expired = (eleState == ElectrodeStates.Expired);

            if ((eleState == ElectrodeStates.Expired) || (eleState == ElectrodeStates.Connected))
            {
                // For an expired or connected pad this is the stored date, which may itself be
                // MinValue when the record holds a zero day or month.
                ExpirationDate = RSeriesPadExpirationDate;
            }
            else
            {
                ExpirationDate = DateTime.MinValue;
            }

            ElectrodeConditions eleCondition = ElectrodeCondition;
            // ElectrodeCondition is Unknown for every state but Connected, so for an expired pad
            // neither case matches and Condition stays empty.
            switch (eleCondition)
            {
                case ElectrodeConditions.Replace:
                    Condition = SDR.Resources.ElectrodeConditionReplace;
                    ConditionGood = false;
                    break;
                case ElectrodeConditions.Good:
                    Condition = SDR.Resources.ElectrodeConditionGood;
                    break;
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Shifts an int by n, so n must be below 32; with n of 31 the mask is negative and widens
        /// to all high bits of a long, but val is a uint so the test still isolates bit 31.
        /// </summary>
        bool IsBitSet(uint val, byte n)
        {
            // Example: IsBitSet(0xC0, 7) masks with 0x80 and returns true, while IsBitSet(0x40, 7)
            // returns false. Byte and ushort arguments widen to uint, so asking for a bit above
            // their width returns false.
            return (val & (0x1 << n)) != 0L;
        }
        #endregion
        #region Store all raw data as property
        /// <summary>
        /// Returns the stored array itself rather than a copy, so changes made through it alter
        /// this record's captured bytes.
        /// </summary>
        public byte[] RawData 
        { 
            get 
            {
                return _RawData;
            }
        }
        #endregion
        #region Parse Report Format 1 Fields

        void RecordHeader1(BinaryReader reader)
        {
            // Seeks even though the constructor has just taken the current position as the start,
            // keeping every header read offset-based like the other fields.
            SeekTo(reader, 0);
            // Header layout: a 32-bit sequence number at offset 0 followed by its bitwise
            // complement at offset 4, both read as little-endian by BinaryReader.
            _SequenceNumber = reader.ReadUInt32();

            SeekTo(reader, 4);
            uint _SequenceNumberReverse = reader.ReadUInt32();
            // The complement is computed in unsigned arithmetic, so it is defined for every
            // sequence number, including 0xFFFFFFFF whose complement is 0.
            uint reverseSeqNum = ~_SequenceNumber;

            // The complement is only checked for non-zero sequence numbers, so an empty slot with
            // any bytes at offset 4 is not rejected. Example: sequence 1 requires 0xFFFFFFFE at
            // offset 4.
            if ((_SequenceNumber != 0) && (_SequenceNumberReverse != reverseSeqNum))
            {
                // The message carries the stored sequence number, the value found at offset 4 and
                // the expected complement.
                throw new ApplicationException(string.Format(SDR.Resources.FmtRecordSequenceNumberMismatch,
                    _SequenceNumber, _SequenceNumberReverse, reverseSeqNum));
            }
        }

        /// <summary>
        /// Reads two bytes as major then minor, giving for example "MCU 3.12" for bytes 3 and 12;
        /// the stream advances by two bytes.
        /// </summary>
        string SwVersion(BinaryReader reader, bool isMcu)
        {
            byte x = reader.ReadByte();
            byte y = reader.ReadByte();

            // Only the MCU version gets a prefix; BootVersion, FpgaVersion and
            // PdAppSoftwareVersion come out as bare major.minor.
            string prefix = isMcu ? "MCU " : "";

            // The minor part is not zero-padded, so bytes 3 and 5 give 3.5 and bytes 3 and 50 give
            // 3.50.
            return string.Format("{0}{1}.{2}", prefix, x, y);
        }

        /// <summary>
        /// Format 1 adds no fields beyond the shared layout; its only extra step is the checksum.
        /// </summary>
        void RecordFormat1Data(BinaryReader reader)
        {
            ReadCheckSum(reader);
        }

        /// <summary>
        /// Each helper seeks to its own offsets, so their order does not change the values read;
        /// what matters is that all of them finish before ReadCheckSum rewinds the stream.
        /// </summary>
        void RecordData(BinaryReader reader)
        {
            MiscCheckInfo(reader);

            McuCbbVersionInfo(reader);

            ReadinessTestCfgInfo(reader);

            PdInfo(reader);

            EcgInfo(reader);

            PowerStatus(reader);

            ElectrodeStatus(reader);

            RSeriesPadStatus(reader);

            DefibTestStatus(reader);
        }

        void RecordHeader2(BinaryReader reader)
        {
            // Offset 9 follows the format id byte at offset 8.
            SeekTo(reader, 9);
            // The creation time occupies seven bytes from offset 9, ending at offset 15, just
            // before the check type at 16.
            _RecordCreationTime = DeviceCheckParser.MakeDateTimeFrom7Bytes(reader);

            SeekTo(reader, 16);
            // Check type is a full 32-bit little-endian word even though only 0 to 2 have labels.
            _DeviceCheckType = reader.ReadUInt32();

            SeekTo(reader, 20);
            // A single byte; offset 21 is never read.
            _OverallPassFailStatus = reader.ReadByte();

            SeekTo(reader, 22);
            // Bits 15 and 14 of the 16-bit word at offset 22 flag a reset and a watchdog reset
            // during the check; both feed isPowerOn, which gates several defib test flags.
            ushort miscCheckInfo = reader.ReadUInt16();
            _ResetDuringCheck = IsBitSet(miscCheckInfo, 15);
            _WatchdogResetDuringCheck = IsBitSet(miscCheckInfo, 14);
        }

        void MiscCheckInfo(BinaryReader reader)
        {
            // MCU version bytes at 24 and 25, then boot version bytes at 26 and 27.
            SeekTo(reader, 24);
            _McuSoftwareVersion = SwVersion(reader, true);
            SeekTo(reader, 26);
            _BootVersion = SwVersion(reader, false);
        }

        void McuCbbVersionInfo(BinaryReader reader)
        {
            // Board and CPLD versions are single raw bytes at 28 and 29; the FPGA version is
            // formatted from bytes 30 and 31.
            SeekTo(reader, 28);
            _BoardVersion = reader.ReadByte();
            SeekTo(reader, 29);
            _CpldVersion = reader.ReadByte();
            SeekTo(reader, 30);
            _FpgaVersion = SwVersion(reader, false);
        }

        void ReadinessTestCfgInfo(BinaryReader reader)
        {
            // Four 16-bit settings at offsets 32, 34, 36 and 38, then a single byte at 40.
            SeekTo(reader, 32);
            _AutoReadinessTestCfgSetting = reader.ReadUInt16();
            SeekTo(reader, 34);
            _ReadinessTestTimeCfgSetting = reader.ReadUInt16();
            SeekTo(reader, 36);
            _PrintReadinessTestResultsCfgSetting = reader.ReadUInt16();
            SeekTo(reader, 38);
            _EnableReadinessTestAlertCfgSetting = reader.ReadUInt16();
            SeekTo(reader, 40);
            _OneStepPadzInstalledCfgSetting = reader.ReadByte();
        }

        void PdInfo(BinaryReader reader)
        {
            // PD block at offsets 44 to 55; offset 51 is not read and the 32-bit millisecond count
            // occupies 52 to 55.
            SeekTo(reader, 44);
            _PdSubId = reader.ReadByte();
            SeekTo(reader, 45);
            _PdCcpVersion = reader.ReadByte();
            SeekTo(reader, 46);
            _PdHdweVersion = reader.ReadByte();
            SeekTo(reader, 47);
            _PdCpldVersion = reader.ReadByte();
            SeekTo(reader, 48);
            _PdAppSoftwareVersion = SwVersion(reader, false);
            SeekTo(reader, 50);
            _PdSelfTestResults = reader.ReadByte();
            SeekTo(reader, 52);
            _PdPowerOnSelfTestStatusMsgRcvd_msec = reader.ReadUInt32();
        }

        void EcgInfo(BinaryReader reader)
        {
            // ECG block at offsets 56 to 69; offset 61 is not read, and the 16-bit values start at
            // 62.
            SeekTo(reader, 56);
            _EcgCcpVersion = reader.ReadByte();
            SeekTo(reader, 57);
            _EcgHdweVersion = reader.ReadByte();
            SeekTo(reader, 58);
            _EcgCpldVersion = reader.ReadByte();
            SeekTo(reader, 59);
            _EcgPrimaryBootLoaderVersion = reader.ReadByte();
            SeekTo(reader, 60);
            _EcgSecondaryBootLoaderVersion = reader.ReadByte();
            SeekTo(reader, 62);
            _EcgBootVersion = reader.ReadUInt16();
            SeekTo(reader, 64);
            _EcgPrimaryAppSoftwareVersion = reader.ReadUInt16();
            SeekTo(reader, 66);
            _EcgSecondaryAppSoftwareVersion = reader.ReadUInt16();
            SeekTo(reader, 68);
            _EcgSelfTestResults = reader.ReadUInt16();
        }

        void PowerStatus(BinaryReader reader)
        {
            SeekTo(reader, 70);
            byte x = reader.ReadByte();
            // Example: a power byte of 0xC0 sets both AC connected and battery installed, 0x40
            // sets only battery installed; bits 0 to 5 are ignored and offset 71 is not read.
            _AcConnected = IsBitSet(x, 7);
            _BatteryInstalled = IsBitSet(x, 6);
            SeekTo(reader, 72);
            _BatteryVoltage_mv = reader.ReadUInt16();
            SeekTo(reader, 74);
            _BatteryAvgRttsd_minutes = reader.ReadUInt16();
            SeekTo(reader, 76);
            // All 32 bits are kept; individual flags are decoded later by the charger properties.
            _BatteryChargerStatus = reader.ReadUInt32();
        }

        void ElectrodeStatus(BinaryReader reader)
        {
            SeekTo(reader, 80);
            // Platform, id and patient type are raw codes at 80, 81 and 82; their labels and the
            // pad checks interpret them.
            _ElectrodePlatform = reader.ReadByte();
            SeekTo(reader, 81);
            _ElectrodeId = reader.ReadByte();
            SeekTo(reader, 82);
            _ElectrodePatientType = reader.ReadByte();
            SeekTo(reader, 88);
            _PediatricSetting = reader.ReadByte();
            SeekTo(reader, 89);
            byte x = reader.ReadByte();
            // Any nonzero byte counts as enabled, so 0x01 and 0xFF both give true.
            _MonitorWhilePacingEnabled = x == 0 ? false : true;
            SeekTo(reader, 90);
            x = reader.ReadByte();
            _CprSensorConnected = x == 0 ? false : true;
        }

        // Report Format 1.15
        void RSeriesPadStatus(BinaryReader reader)
        {
            // Pad block at offsets 91 to 111 in the order error flags, platform, patient type,
            // config, revision, threshold, expiry date, line, serial, manufacture date,
            // authentication byte, condition voltage.
            SeekTo(reader, 91);
            _RSeriesPadErrorBitFlags = reader.ReadByte();
            SeekTo(reader, 92);
            _RSeriesPadPlatformId = reader.ReadByte();
            SeekTo(reader, 93);
            _RSeriesPadPatientType = reader.ReadByte();
            SeekTo(reader, 94);
            _RSeriesPadConfig = reader.ReadByte();
            SeekTo(reader, 95);
            _RSeriesPadRevision = reader.ReadByte();
            SeekTo(reader, 96);
            // The stored byte is in 5 mV steps, so a raw 200 gives 1000 mV; the range is 0 to 1275
            // mV.
            _RSeriesPadThresholdVoltage_mv = reader.ReadByte() * 5;
            SeekTo(reader, 97);
            // Three bytes at 97-99, day, month, year; the serial number read sits between this and
            // the manufacture date at 105.
            _RSeriesPadExpirationDate = GetElectrodeDateFromBytes(reader);
            SeekTo(reader, 100);
            _RSeriesPadManufacturingLine = reader.ReadByte();
            // Reads its own offset 101 after the manufacturing line at 100, so the call order here
            // does not affect the result.
            ReadRSeriesPadSerialNumber(reader);
            SeekTo(reader, 105);
            // Same three-byte day, month, year layout as the expiry date, and the same MinValue
            // result for a zero day or month.
            _RSeriesPadManufactureDate = GetElectrodeDateFromBytes(reader);
            SeekTo(reader, 108);

            byte x = reader.ReadByte();
            // Any nonzero byte counts as a correct code.
            _RSeriesPadAuthenticationCodeCorrect = (x != 0);
            SeekTo(reader, 110);

            // The raw count is scaled by 5000/1024 mV per count and then divided by 8. Example: a
            // raw 1024 gives 5000 / 8 = 625 mV. The cast truncates any fraction.
            double conditionSensorVoltage = reader.ReadUInt16();
            conditionSensorVoltage = conditionSensorVoltage * (5.0 * 1000.0 / 1024.0) / 8; // convert bit to millivolts
            // The largest raw value, 65535, gives about 39999.4 mV, which truncates to 39999 and
            // fits the ushort.
            _RSeriesPadConditionSensorVoltage_mv = (ushort)conditionSensorVoltage;
        }

        void DefibTestStatus(BinaryReader reader)
        {
            SeekTo(reader, 112);
            // Bit word first, then three measured values; all four are stored as read.
            _DefibTestStatusBitFlags = reader.ReadUInt16();
            SeekTo(reader, 114);
            _DefibTestEnergyDelivered_dJ = reader.ReadUInt16();

            SeekTo(reader, 116);
            _DefibTestAveragePatientCurrent_dA = reader.ReadUInt16();

            SeekTo(reader, 118);
            _DefibTestAveragePatientImpedance_dOhm = reader.ReadUInt16();
        }

        /// <summary>
        /// Called only for format 1. The four-byte checksum at offset 120 must equal the two's
        /// complement of the byte sum of offsets 0 to 119, so the bytes plus the checksum add to
        /// zero modulo 2^32.
        /// </summary>
        void ReadCheckSum(BinaryReader reader)
        {
            // The stored checksum is read first, then the stream is rewound so the same bytes can
            // be summed.
            SeekTo(reader, 120);
            _CheckSum = reader.ReadUInt32();

            SeekTo(reader, 0);
            uint sum = 0;
            // The sum is unsigned and wraps modulo 2^32, which the negation below relies on.
            // Example: a byte sum of 300 requires a stored checksum of 0xFFFFFED4.
            for (int i = 0; i < 120; i++)
            {
                // Each byte adds 0 to 255, so 120 bytes sum to at most 30600 and the running total
                // cannot wrap before the negation.
                sum += reader.ReadByte();
            }
            SeekTo(reader, 124);
            sum = 0 - sum;
            if (_CheckSum != sum)
            {
                // The message carries the stored checksum, the computed one and the sequence
                // number of the failing record.
                throw new ApplicationException(string.Format(SDR.Resources.FmtChecksumMismatchInRecord,
                    _CheckSum, sum, _SequenceNumber));
            }
        }
        #endregion
        #region Derived Properties

        /// <summary>
        /// Only an automatic check (type 0) in which a reset or watchdog reset occurred counts
        /// here; this selects between the power-on and non-power-on meanings of the defib status
        /// bits.
        /// </summary>
        bool isPowerOn()
        {
            if (_DeviceCheckType == 0)
            {
                // Either reset flag is enough. Example: check type 0 with only the watchdog flag
                // set gives true; check type 1 with both flags set gives false.
                if (_ResetDuringCheck || _WatchdogResetDuringCheck)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pad serial number is stored with its byte order reversed relative to the
        /// little-endian read, so the four bytes are swapped. Example: bytes 12 34 56 78 read as
        /// 0x78563412 and become 0x12345678. Zero stays zero.
        /// </summary>
        void ReadRSeriesPadSerialNumber(BinaryReader reader)
        {
            SeekTo(reader, 101);
            uint _RSeriesPadSN = reader.ReadUInt32();
            // Each masked byte lands in a distinct byte position, so the additions never carry and
            // act like a bitwise OR.
            _RSeriesPadSerialNumber = (_RSeriesPadSN == 0) ? 0
                : ((_RSeriesPadSN & 0xFF) << 24) +
                 ((_RSeriesPadSN & 0xFF00) << 8) +
                 ((_RSeriesPadSN & 0xFF0000) >> 8) +
                 ((_RSeriesPadSN & 0xFF000000) >> 24);
        }

        /// <summary>
        /// Consumes three bytes, day, month, year, with the year as an offset from 2000. A zero day
        /// or month yields DateTime.MinValue, meaning no date; other out-of-range values such as
        /// month 13 make the DateTime constructor throw.
        /// </summary>
        DateTime GetElectrodeDateFromBytes(BinaryReader reader)
        {
            int day = reader.ReadByte();
            int month = reader.ReadByte();
            int year = reader.ReadByte();
            // Only a zero day or month is treated as no date; the year byte is not checked, and
            // its 0 to 255 range gives years 2000 to 2255.
            if (day == 0 || month == 0)
            {
                return DateTime.MinValue;
            }
            else
            {
                // Day 31 with month 2, or month 13, make this constructor throw
                // ArgumentOutOfRangeException, which propagates out of the record constructor.
                return new DateTime(year + 2000, month, day);
            }
        }

        void SeekTo(BinaryReader reader, long offset)
        {
            // Setting Position needs a seekable stream; on a non-seekable one this throws
            // NotSupportedException.
            reader.BaseStream.Position = _StartPosition + offset;
        }

        /// <summary>
        /// False for an empty slot, where only the header was parsed and all other fields keep
        /// their defaults.
        /// </summary>
        public bool IsValid { get { return _SequenceNumber != 0; } }

        /// <summary>
        /// Returns the serial number that was passed to the constructor.
        /// </summary>
        public string DeviceSerialNumber
        {
            get
            {
                return _DeviceSerialNumber;
            }
        }

        public uint SequenceNumber { get { return _SequenceNumber; } }

        public byte RecordFormatId { get { return _RecordFormatId; } }
        /// <summary>
        /// Only format 1 has a name; a parsed format 2 record shows the unknown label.
        /// </summary>
        public string RecordFormatIdLabel
        {
            get
            {
                switch (_RecordFormatId)
                {
                    case 0x01:
                        return SDR.Resources.InitialMcuRelease;
                }
                return SDR.Resources.Unknown;
            }
        }

        public DateTime RecordCreationTime { get { return _RecordCreationTime; } }

        public uint DeviceCheckType { get { return _DeviceCheckType; } }
        /// <summary>
        /// Codes above 2 show the unknown label but are stored unchanged.
        /// </summary>
        public string DeviceCheckTypeLabel
        {
            get
            {
                switch (_DeviceCheckType)
                {
                    case 0:
                        return SDR.Resources.Automatic;
                    case 1:
                        return SDR.Resources.Manual;
                    case 2:
                        return SDR.Resources.POST;
                }
                return SDR.Resources.Unknown;
            }
        }

        /// <summary>
        /// Recomputes the whole ReadyStatus chain on each access.
        /// </summary>
        public bool Ready { get { return ReadyStatus == ReadyStates.Ready; } }

        /// <summary>
        /// Both flags come from the same computed state, so Aborted, Interrupted, the NotDone
        /// states and UnhandledCondition make each of them false.
        /// </summary>
        public bool _30JSelfTestOk { get { return _30JSelfTest == _30JSelfTestResults.OK; } }
        public bool _30JSelfTestFail { get { return _30JSelfTest == _30JSelfTestResults.Fail; } }
        /// <summary>
        /// Executed results take priority: passed, then aborted, then interrupted, else failed.
        /// Only when the test did not run do the paddle and impedance faults decide why, and
        /// anything else is unhandled.
        /// </summary>
        public _30JSelfTestResults _30JSelfTest
        {
            get
            {
                // Example: defib bits 0xC000 (executed and passed) give OK, 0x8000 gives Fail, and
                // 0x0800 alone gives NotDonePaddleFault. A manual check with bits 15 and 13 set
                // gives Fail, because TestAborted only counts for check type 0.
                if (TestExecuted)
                {
                    if (TestPassed)
                    {
                        return _30JSelfTestResults.OK;
                    }
                    if (TestAborted)
                    {
                        return _30JSelfTestResults.Aborted;
                    }
                    // Interrupted needs isPowerOn, so it is only reached for an automatic check
                    // that saw a reset.
                    if (TestInterrupted)
                    {
                        return _30JSelfTestResults.Interrupted;
                    }
                    return _30JSelfTestResults.Fail;
                }
                // next, check for not done
                if (PaddleFault)
                {
                    // Checked before the impedance fault, so with bits 11 and 10 both set the
                    // result is NotDonePaddleFault.
                    return _30JSelfTestResults.NotDonePaddleFault;
                }
                if (PatientImpedanceFault)
                {
                    return _30JSelfTestResults.NotDoneNoTestConnector;
                }
                return _30JSelfTestResults.UnhandledCondition;
            }
        }

        /// <summary>
        /// A set engine failure bit fails both defib and pace. A 0xFF timed-out byte has bit 0 set,
        /// so a timeout also counts as a defib and pace failure here even though the PdSelfTest
        /// flags exclude it.
        /// </summary>
        public bool DefibOk { get { return (!PdSelfTestPdEngineFailed && !IsBitSet(_PdSelfTestResults, 0)); } }
        public bool DefibFail { get { return !DefibOk; } }
        /// <summary>
        /// Mirrors DefibOk with bit 1. Example: a PD byte of 0x02 fails pace only, 0x04 fails both
        /// defib and pace through the engine bit, and 0xFF fails both through bits 0 and 1 even
        /// though the engine flag is masked.
        /// </summary>
        public bool PaceOk { get { return (!PdSelfTestPdEngineFailed && !IsBitSet(_PdSelfTestResults, 1)); } }
        public bool PaceFail { get { return !PaceOk; } }
        public bool EcgOk
        {
            get
            {
                // Only memory error, invalid flash id and watchdog reset make the ECG fail; the
                // other self-test bits are reported but do not affect readiness. A 0xFFFF timeout
                // has these bits set, so it counts as a failure.
                return !IsBitSet(_EcgSelfTestResults, 1)
                    && !IsBitSet(_EcgSelfTestResults, 9)
                    && !IsBitSet(_EcgSelfTestResults, 11);
            }
        }
        public bool EcgFail { get { return !EcgOk; } }

        /// <summary>
        /// Charging is the only battery state ReadyStatus rejects.
        /// </summary>
        public bool BatteryReadyStateCharging { get { return BatteryStatus == BatteryStates.Charging; } }
        /// <summary>
        /// True for NotInstalled, Fail and Low; Charging and OK give false.
        /// </summary>
        public bool BatteryReadyStateFailed
        {
            get
            {
                // Battery Fail and low are two of the three cases for third red X on the PC.
                return (BatteryStatus == BatteryStates.NotInstalled || BatteryStatus == BatteryStates.Fail ||
                        BatteryStatus == BatteryStates.Low);
            }
        }
        /// <summary>
        /// Adult pads here means R series pads with a readable ID and no wrong-pad error, whose
        /// electrode id is 1 to 4 or whose patient type is 1; an id of 0 with adult patient type is
        /// rejected.
        /// </summary>
        bool adultPadzInstalled()
        {
            if (RSeriesPadWrongPadError)
            {
                return false;
            }
            if (RSeriesPadIdChipDetectedUnableToReadValidData)
            {
                return false;
            }
            // Paddles (1), AED+ (2) and any other platform code do not count as adult pads here.
            if (ElectrodePlatform != 0) // R series?
            {
                return false;
            }
            // Example: id 3 with any patient type passes, id 0 with patient type 0 fails, and id 9
            // passes only when the patient type is 1.
            if ((ElectrodeId < 1 || ElectrodeId > 4) &&
                ElectrodePatientType != 1) //not pediatic
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The order matters: a wrong-pad error reports not connected even if the ID chip also
        /// failed, and the expiry bit is only consulted for accepted pads.
        /// </summary>
        public ElectrodeStates ElectrodeState
        {
            get
            {
                if (RSeriesPadWrongPadError)
                {
                    return ElectrodeStates.NotConnected;
                }
                if (RSeriesPadIdChipDetectedUnableToReadValidData)
                {
                    return ElectrodeStates.IdFail;
                }
                // Bits 7 and 6 are known to be clear here, so an Unknown result means the pad
                // failed adultPadzInstalled, for instance on the paddle or AED+ platform.
                if (adultPadzInstalled())
                {
                    if (RSeriesPadExpirationDateReachedOrExceeded)
                    {
                        return ElectrodeStates.Expired;
                    }
                    return ElectrodeStates.Connected;
                }
                return ElectrodeStates.Unknown;
            }
        }

        /// <summary>
        /// Labels the state passed in, not this record's own state; values outside the enum get the
        /// general unknown text.
        /// </summary>
        public string ElectrodeStateLabel(ElectrodeStates state)
        {
            switch (state)
            {
                case ElectrodeStates.Connected:
                    return SDR.Resources.ElectrodeStateConnected;

                case ElectrodeStates.Expired:
                    return SDR.Resources.ElectrodeStateExpired;

                case ElectrodeStates.IdFail:
                    return SDR.Resources.ElectrodeStateIdFail;

                case ElectrodeStates.NotConnected:
                    return SDR.Resources.ElectrodeStateNotConnected;

                case ElectrodeStates.Unknown:
                    return SDR.Resources.ElectrodeStateUnknown;

                default:
                    return SDR.Resources.Unknown;
            }
        }

        /// <summary>
        /// Condition is only judged for connected, unexpired pads; expired, unknown or failed pads
        /// always report Unknown.
        /// </summary>
        public ElectrodeConditions ElectrodeCondition
        {
            get
            {
                if (ElectrodeState == ElectrodeStates.Connected)
                {
                    // Relies on pad error bit 4 as reported in the record; the stored sensor
                    // voltage and threshold are not compared here.
                    if (RSeriesPadConditionSensorVoltageBelowThreshold)
                    {
                        return ElectrodeConditions.Replace;
                    }
                    return ElectrodeConditions.Good;
                }
                return ElectrodeConditions.Unknown;
            }
        }

        /// <summary>
        /// Unknown and any other value share the unknown-condition text.
        /// </summary>
        public string ElectrodeConditionLabel(ElectrodeConditions condition)
        {
            switch (condition)
            {
                case ElectrodeConditions.Good:
                    return SDR.Resources.ElectrodeConditionGood;
                case ElectrodeConditions.Replace:
                    return SDR.Resources.ElectrodeConditionReplace;
            }

            return SDR.Resources.ElectrodeConditionUnknown;
        }

        /// <summary>
        /// Any non-zero one-step padz setting excludes this path, including values outside the
        /// labelled range. R series pads only qualify with config 0; paddles and AED+ qualify
        /// regardless of electrode id.
        /// </summary>
        public bool BasicPadsOrPaddles
        {
            get
            {
                // CPR/MWP, also 0 value indicates no padz config done
                bool oneStepPadz = _OneStepPadzInstalledCfgSetting != 0;
                // Example: setting 0 with platform 0 and pad config 1 gives false, platform 1 with
                // any config gives true, and setting 2 gives false for every platform.
                return !oneStepPadz &&
                    ((ElectrodePlatform == 0 && RSeriesPadConfig == 0) ||  // R platform, basic pads
                    (ElectrodePlatform == 1) || //paddles
                    (ElectrodePlatform == 2)); // AED+ system
            }
        }

        /// <summary>
        /// An overall status of 0 is a hard Fail regardless of the individual results; any other
        /// value, including ones outside 0 and 1, falls through to the detailed checks. A battery
        /// that is low or not installed does not block readiness here, only a charging one does,
        /// and AC must be connected.
        /// </summary>
        public ReadyStates ReadyStatus
        {
            get
            {
                // Overall Pass/Fail status
                if (OverallPassFailStatus == 0)
                {
                    return ReadyStates.Fail;
                }

                // Ready needs either good pad condition or basic pads/paddles, so paddles can be
                // ready without any pad condition data.
                if (DefibOk && PaceOk && EcgOk && AcConnected && _30JSelfTestOk &&
                        !BatteryReadyStateCharging &&
                        // Use old 7.xx rule: electrode condition good OR basic pads/paddles
                        ((ElectrodeCondition == ElectrodeConditions.Good) || BasicPadsOrPaddles))
                {
                    // Example: overall status 1, PD byte 0, ECG word 0, AC connected, defib bits
                    // 0xC000, runtime 120 minutes and paddles on platform 1 with a padz setting of
                    // 0 reach this line; the same record with AC disconnected falls to NotReady.
                    return ReadyStates.Ready;
                }
                // Reached for a passing or unlabelled overall status combined with at least one
                // failed condition above.
                return ReadyStates.NotReady;
            }
        }

        public string ReadyStatusLabel
        {
            get
            {
                // Recomputes ReadyStatus rather than caching it.
                switch (ReadyStatus)
                {
                    case ReadyStates.Fail:
                        return SDR.Resources.FailAllCaps;
                    case ReadyStates.NotReady:
                        return SDR.Resources.NotReadyAllCaps;
                    case ReadyStates.Ready:
                        return SDR.Resources.ReadyAllCaps;
                    default:
                        return SDR.Resources.Unknown;
                }
            }
        }

        public byte OverallPassFailStatus { get { return _OverallPassFailStatus; } }
        public string OverallPassFailStatusLabel
        {
            get
            {
                // Values other than 0 and 1 show the unknown label, although ReadyStatus treats
                // them like a pass.
                switch (_OverallPassFailStatus)
                {
                    case 0x00:
                        return SDR.Resources.Fail;
                    case 0x01:
                        return SDR.Resources.Pass;
                }
                return SDR.Resources.Unknown;
            }
        }

        public bool ResetDuringCheck { get { return _ResetDuringCheck; } }
        public bool WatchdogResetDuringCheck { get { return _WatchdogResetDuringCheck; } }

        /// <summary>
        /// Builds a new list on each access; it is empty when neither reset flag from offset 22 is
        /// set.
        /// </summary>
        public List<string> MiscCheckInfoErrors
        {
            get
            {
                List<string> errors = new List<string>();
                if (ResetDuringCheck)
                {
                    errors.Add(SDR.Resources.MiscCheckInfoResetOccurredDuringCheck);
                }
                if (WatchdogResetDuringCheck)
                {
                    errors.Add(SDR.Resources.MiscCheckInfoWatchdogResetOccurredDuringCheck);
                }
                return errors;
            }
        }

        public string McuSoftwareVersion { get { return _McuSoftwareVersion; } }
        public string BootVersion { get { return _BootVersion; } }
        public byte BoardVersion { get { return _BoardVersion; } }
        public byte CpldVersion { get { return _CpldVersion; } }
        public string FpgaVersion { get { return _FpgaVersion; } }

        public ushort AutoReadinessTestCfgSetting { get { return _AutoReadinessTestCfgSetting; } }
        public string AutoReadinessTestCfgSettingLabel
        {
            get
            {
                // Only 0 and 1 have labels; other codes show the unknown text.
                switch (_AutoReadinessTestCfgSetting)
                {
                    case 0x00:
                        return SDR.Resources.Off;
                    case 0x01:
                        return SDR.Resources.OnceADay;
                }
                return SDR.Resources.Unknown;
            }
        }

        public ushort ReadinessTestTimeCfgSetting { get { return _ReadinessTestTimeCfgSetting; } }
        public string ReadinessTestTimeCfgSettingLabel
        {
            get
            {
                // Codes 0 to 5 map to the six hour labels; 6 and above show unknown.
                switch (_ReadinessTestTimeCfgSetting)
                {
                    case 0:
                        return SDR.Resources._12AM;
                    case 1:
                        return SDR.Resources._1AM;
                    case 2:
                        return SDR.Resources._2AM;
                    case 3:
                        return SDR.Resources._3AM;
                    case 4:
                        return SDR.Resources._4AM;
                    case 5:
                        return SDR.Resources._5AM;
                }
                return SDR.Resources.Unknown;
            }
        }

        public ushort PrintReadinessTestResultsCfgSetting { get { return _PrintReadinessTestResultsCfgSetting; } }
        public string PrintReadinessTestResultsCfgSettingLabel
        {
            get
            {
                // Codes 0, 1 and 2 map to no, yes and only-if-fail; others show unknown.
                switch (_PrintReadinessTestResultsCfgSetting)
                {
                    case 0:
                        return SDR.Resources.No;
                    case 1:
                        return SDR.Resources.Yes;
                    case 2:
                        return SDR.Resources.OnlyIfFail;
                }
                return SDR.Resources.Unknown;
            }
        }

        public ushort EnableReadinessTestAlertCfgSetting { get { return _EnableReadinessTestAlertCfgSetting; } }
        public string EnableReadinessTestAlertCfgSettingLabel
        {
            get
            {
                // Only 0 has a label, so any nonzero setting shows unknown.
                switch (_EnableReadinessTestAlertCfgSetting)
                {
                    case 0:
                        return SDR.Resources.No;
                }
                return SDR.Resources.Unknown;
            }
        }

        public byte OneStepPadzInstalledCfgSetting { get { return _OneStepPadzInstalledCfgSetting; } }
        public string OneStepPadzInstalledCfgSettingLabel
        {
            get
            {
                // Codes 0 to 2 are labelled; BasicPadsOrPaddles only distinguishes zero from
                // nonzero.
                switch (_OneStepPadzInstalledCfgSetting)
                {
                    case 0:
                        return SDR.Resources.No;
                    case 1:
                        return SDR.Resources.Base;
                    case 2:
                        return SDR.Resources.CprMwpComplete;
                }
                return SDR.Resources.Unknown;
            }
        }

        public byte PdSubId { get { return _PdSubId; } }
        public byte PdCcpVersion { get { return _PdCcpVersion; } }
        public byte PdHdweVersion { get { return _PdHdweVersion; } }
        public byte PdCpldVersion { get { return _PdCpldVersion; } }
        public string PdAppSoftwareVersion { get { return _PdAppSoftwareVersion; } }

        /// <summary>
        /// 0xFF is a sentinel for no reply from the MCU, so the individual bits are ignored when it
        /// is present.
        /// </summary>
        public bool PdSelfTestNoErrors { get { return _PdSelfTestResults == 0x00; } }
        /// <summary>
        /// Each PD bit property below checks this first, so a timeout does not also appear as
        /// individual failures in those flags or in PdSelfTestErrors.
        /// </summary>
        public bool PdSelfTestMcuTimedOut { get { return _PdSelfTestResults == 0xFF; } }
        public bool PdSelfTestDefibFailed { get { return !PdSelfTestMcuTimedOut && IsBitSet(_PdSelfTestResults, 0); } }
        public bool PdSelfTestPaceFailed { get { return !PdSelfTestMcuTimedOut && IsBitSet(_PdSelfTestResults, 1); } }
        public bool PdSelfTestPdEngineFailed
        { get { return !PdSelfTestMcuTimedOut && IsBitSet(_PdSelfTestResults, 2); } }

        /// <summary>
        /// Example: 0x05 lists defib then engine failure; 0xFF lists only the timeout; 0x08 lists
        /// nothing, although PdSelfTestNoErrors is false for it.
        /// </summary>
        public List<string> PdSelfTestErrors
        {
            get
            {
                List<string> errors = new List<string>();
                if (PdSelfTestMcuTimedOut)
                {
                    errors.Add(SDR.Resources.PdSelfTestMcuTimedOut);
                }
                else
                {
                    if (PdSelfTestDefibFailed)
                    {
                        errors.Add(SDR.Resources.PdSelfTestDefibFailed);
                    }
                    if (PdSelfTestPaceFailed)
                    {
                        errors.Add(SDR.Resources.PdSelfTestPaceFailed);
                    }
                    if (PdSelfTestPdEngineFailed)
                    {
                        errors.Add(SDR.Resources.PdSelfTestPdEngineFailed);
                    }
                }
                return errors;
            }
        }

        /// <summary>
        /// Returns the resource text itself, independent of this record's data.
        /// </summary>
        public string PdSelfTestPdEngineFailedLabel { get { return SDR.Resources.PdSelfTestPdEngineFailed; } }

        public uint PdPowerOnSelfTestStatusMsgRcvd_msec { get { return _PdPowerOnSelfTestStatusMsgRcvd_msec; } }

        public byte EcgCcpVersion { get { return _EcgCcpVersion; } }
        public byte EcgHdweVersion { get { return _EcgHdweVersion; } }
        public byte EcgCpldVersion { get { return _EcgCpldVersion; } }
        public byte EcgPrimaryBootLoaderVersion { get { return _EcgPrimaryBootLoaderVersion; } }
        public byte EcgSecondaryBootLoaderVersion { get { return _EcgSecondaryBootLoaderVersion; } }
        public ushort EcgBootVersion { get { return _EcgBootVersion; } }
        public ushort EcgPrimaryAppSoftwareVersion { get { return _EcgPrimaryAppSoftwareVersion; } }
        public ushort EcgSecondaryAppSoftwareVersion { get { return _EcgSecondaryAppSoftwareVersion; } }

        /// <summary>
        /// True only for an all-zero word; a word with only bits 0, 3 or 10 set has no named
        /// property, so it is neither no-errors nor listed in EcgSelfTestErrors.
        /// </summary>
        public bool EcgSelfTestNoErrors { get { return _EcgSelfTestResults == 0x0000; } }

        /// <summary>
        /// 0xFFFF is the timeout sentinel for the ECG word; every bit helper below returns false
        /// when it is present.
        /// </summary>
        public bool EcgSelfTestMcuTimedOut { get { return _EcgSelfTestResults == 0xFFFF; } }
        public string EcgSelfTestMcuTimedOutLabel { get { return SDR.Resources.EcgSelfTestMcuTimedOut; } }

        /// <summary>
        /// Every named ECG bit goes through here, so the timeout word 0xFFFF reports each of them
        /// as clear.
        /// </summary>
        bool EcgSelfTestIsBitSet(byte b) { return !EcgSelfTestMcuTimedOut && IsBitSet(_EcgSelfTestResults, b); }

        /// <summary>
        /// Bit numbers match the ECG self-test word read at offset 68; bits 1, 9 and 11 are the
        /// ones EcgOk also tests directly.
        /// </summary>
        public bool EcgSelfTestMemoryErrorOccurred { get { return EcgSelfTestIsBitSet(1); } }
        public bool EcgSelfTestWatchdogHardwareTestFailed { get { return EcgSelfTestIsBitSet(2); } }
        public bool EcgSelfTestPrimaryBootProgramCorrupted { get { return EcgSelfTestIsBitSet(4); } }
        public bool EcgSelfTestSecondaryBootProgramCorrupted { get { return EcgSelfTestIsBitSet(5); } }
        public bool EcgSelfTestPrimaryAppProgramCorrupted { get { return EcgSelfTestIsBitSet(6); } }
        public bool EcgSelfTestSecondaryAppProgramCorrupted { get { return EcgSelfTestIsBitSet(7); } }
        public bool EcgSelfTestSecondaryAppRunning { get { return EcgSelfTestIsBitSet(8); } }
        public bool EcgSelfTestInvalidFlashMemoryId { get { return EcgSelfTestIsBitSet(9); } }
        public bool EcgSelfTestWatchdogResetOccurred { get { return EcgSelfTestIsBitSet(11); } }
        public bool EcgSelfTestEcgLeadGainCalibrationError { get { return EcgSelfTestIsBitSet(12); } }
        public bool EcgSelfTestSigmaDeltaSupplyOutOfRange { get { return EcgSelfTestIsBitSet(13); } }
        public bool EcgSelfTestPrimaryCalibrationDataCorrupted { get { return EcgSelfTestIsBitSet(14); } }
        public bool EcgSelfTestSecondaryCalibrationDataCorrupted { get { return EcgSelfTestIsBitSet(15); } }

        /// <summary>
        /// Entries follow a fixed order that differs from bit order. Example: word 0x0202 (bits 1
        /// and 9) lists the invalid flash id before the memory error; 0xFFFF lists only the
        /// timeout.
        /// </summary>
        public List<string> EcgSelfTestErrors
        {
            get
            {
                List<string> errors = new List<string>();
                if (EcgSelfTestMcuTimedOut)
                {
                    errors.Add(SDR.Resources.EcgSelfTestMcuTimedOut);
                }
                else
                {
                    if (EcgSelfTestInvalidFlashMemoryId)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestInvalidFlashMemoryId);
                    }
                    if (EcgSelfTestEcgLeadGainCalibrationError)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestLeadGainCalibrationError);
                    }
                    if (EcgSelfTestMemoryErrorOccurred)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestMemoryErrorOccurrred);
                    }
                    if (EcgSelfTestPrimaryAppProgramCorrupted)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestPrimaryAppProgramCorrupted);
                    }
                    if (EcgSelfTestPrimaryBootProgramCorrupted)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestPrimaryBootProgramCorrupted);
                    }
                    if (EcgSelfTestPrimaryCalibrationDataCorrupted)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestPrimaryCalibrationDataCorrupted);
                    }
                    if (EcgSelfTestSecondaryAppProgramCorrupted)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestSecondaryAppProgramCorrupted);
                    }
                    if (EcgSelfTestSecondaryAppRunning)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestSecondaryAppRunning);
                    }
                    if (EcgSelfTestSecondaryBootProgramCorrupted)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestSecondaryBootProgramCorrupted);
                    }
                    if (EcgSelfTestSecondaryCalibrationDataCorrupted)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestSecondaryCalibrationDataCorrupted);
                    }
                    if (EcgSelfTestSigmaDeltaSupplyOutOfRange)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestSigmaDeltaSupplyOutOfRange);
                    }
                    if (EcgSelfTestWatchdogHardwareTestFailed)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestWatchdogHardwareTestFailed);
                    }
                    if (EcgSelfTestWatchdogResetOccurred)
                    {
                        errors.Add(SDR.Resources.EcgSelfTestWatchdogResetOccurred);
                    }
                }
                return errors;
            }
        }

        public bool AcConnected { get { return _AcConnected; } }
        public string AcConnectedLabel
        {
            get
            {
                if (AcConnected)
                {
                    return SDR.Resources.AcConnectedLabelConnected;
                }
                else
                {
                    return SDR.Resources.AcConnectedLabelNotConnected;
                }
            }
        }
        public bool BatteryInstalled { get { return _BatteryInstalled; } }
        public string BatteryInstalledLabel
        {
            get
            {
                if (BatteryInstalled)
                {
                    return SDR.Resources.Installed;
                }
                else
                {
                    return SDR.Resources.NotInstalled;
                }
            }
        }
        /// <summary>
        /// Battery absence is listed before AC absence; a power byte of 0x00 gives both entries,
        /// 0xC0 gives none.
        /// </summary>
        public List<string> PowerStatusErrors {
            get
            {
                List<string> errors = new List<string>();
                if (!BatteryInstalled)
                {
                    errors.Add(SDR.Resources.BatteryNotInstalled);
                }
                if (!AcConnected)
                {
                    errors.Add(SDR.Resources.AcNotConnected);
                }
                return errors;
            }
        }

        public int BatteryVoltage_mv { get { return _BatteryVoltage_mv; } }
        /// <summary>
        /// Exposes the runtime in minutes that BatteryStatus compares with 90.
        /// </summary>
        public ushort BatteryAvgRttsd_min { get { return _BatteryAvgRttsd_minutes; } }
        public uint BatteryChargerStatusBitFlags { get { return _BatteryChargerStatus; } }
        /// <summary>
        /// Each flag tests one bit of the 32-bit charger word. Example: 0x00000030 sets
        /// FullyDischarged and FullyCharged, and 0x01000000 sets BatteryCommErrorAlarm.
        /// </summary>
        public bool FullyDischarged { get { return IsBitSet(_BatteryChargerStatus, 4); } }
        public bool FullyCharged { get { return IsBitSet(_BatteryChargerStatus, 5); } }
        public bool RemainingTimeAlarm { get { return IsBitSet(_BatteryChargerStatus, 8); } }
        public bool RemainingCapacityAlarm { get { return IsBitSet(_BatteryChargerStatus, 9); } }
        public bool TerminateDischargeAlarm { get { return IsBitSet(_BatteryChargerStatus, 11); } }
        public bool OverTempAlarm { get { return IsBitSet(_BatteryChargerStatus, 12); } }
        public bool TerminateChargeAlarm { get { return IsBitSet(_BatteryChargerStatus, 13); } }
        public bool OverChargedAlarm { get { return IsBitSet(_BatteryChargerStatus, 15); } }
        public bool BatteryLowVoltageWarning { get { return IsBitSet(_BatteryChargerStatus, 16); } }
        public bool BatteryLowVoltageShutdown { get { return IsBitSet(_BatteryChargerStatus, 17); } }
        public bool BatteryHighVoltageWarning { get { return IsBitSet(_BatteryChargerStatus, 18); } }
        public bool ChargerCurrentHighWarning { get { return IsBitSet(_BatteryChargerStatus, 20); } }
        public bool BatteryCommErrorAlarm { get { return IsBitSet(_BatteryChargerStatus, 24); } }
        public bool BatteryRemainingCapacityWarning { get { return IsBitSet(_BatteryChargerStatus, 25); } }
        public bool BatteryRemainingCapacityShutdown { get { return IsBitSet(_BatteryChargerStatus, 26); } }
        public bool BatteryReplaceFlag { get { return IsBitSet(_BatteryChargerStatus, 27); } }
        public bool ChargerLowVoltageWarning { get { return IsBitSet(_BatteryChargerStatus, 28); } }
        public bool ChargerHighVoltageWarning { get { return IsBitSet(_BatteryChargerStatus, 29); } }
        public bool RequestedChargerVoltageOutOfRangeWarning { get { return IsBitSet(_BatteryChargerStatus, 30); } }
        public bool RequestedChargerCurrentOutOfRangeWarning { get { return IsBitSet(_BatteryChargerStatus, 31); } }

        /// <summary>
        /// Empty when no flags are set or when only unreported bits (such as 0-3, 5-7, 10, 14, 19,
        /// 21-23) are set. Bit 5, fully charged, is not treated as an error.
        /// </summary>
        public bool BatteryChargerNoErrorsWarnings
        {
            get
            {
                // The zero test only skips building the list; a nonzero word can still give true,
                // such as 0x20 with only fully charged set.
                return (_BatteryChargerStatus == 0) || (BatteryChargerErrorsWarnings.Count == 0);
            }
        }

        /// <summary>
        /// Entries follow ascending bit order. Example: 0x01000010 lists fully discharged, then the
        /// communication alarm; fully charged (bit 5) does not appear here.
        /// </summary>
        public List<string> BatteryChargerErrorsWarnings
        {
            get
            {
                List<string> errors = new List<string>();
                if (FullyDischarged)
                {
                    errors.Add(SDR.Resources.FullyDischarged);
                }
                if (RemainingTimeAlarm)
                {
                    errors.Add(SDR.Resources.RemainingTimeAlarm);
                }
                if (RemainingCapacityAlarm)
                {
                    errors.Add(SDR.Resources.RemainingCapacityAlarm);
                }
                if (TerminateDischargeAlarm)
                {
                    errors.Add(SDR.Resources.TerminateDischargeAlarm);
                }
                if (OverTempAlarm)
                {
                    errors.Add(SDR.Resources.OverTempAlarm);
                }
                if (TerminateChargeAlarm)
                {
                    errors.Add(SDR.Resources.TerminateChargeAlarm);
                }
                if (OverChargedAlarm)
                {
                    errors.Add(SDR.Resources.OverChargedAlarm);
                }
                if (BatteryLowVoltageWarning)
                {
                    errors.Add(SDR.Resources.BatteryLowVoltageWarning);
                }
                if (BatteryLowVoltageShutdown)
                {
                    errors.Add(SDR.Resources.BatteryLowVoltageShutdown);
                }
                if (BatteryHighVoltageWarning)
                {
                    errors.Add(SDR.Resources.BatteryHighVoltageWarning);
                }
                if (ChargerCurrentHighWarning)
                {
                    errors.Add(SDR.Resources.ChargerCurrentHighWarning);
                }
                if (BatteryCommErrorAlarm)
                {
                    errors.Add(SDR.Resources.BatteryCommErrorAlarm);
                }
                if (BatteryRemainingCapacityWarning)
                {
                    errors.Add(SDR.Resources.BatteryRemainingCapacityWarning);
                }
                if (BatteryRemainingCapacityShutdown)
                {
                    errors.Add(SDR.Resources.BatteryRemainingCapacityShutdown);
                }
                if (BatteryReplaceFlag)
                {
                    errors.Add(SDR.Resources.BatteryReplaceFlag);
                }
                if (ChargerLowVoltageWarning)
                {
                    errors.Add(SDR.Resources.ChargerLowVoltageWarning);
                }
                if (ChargerHighVoltageWarning)
                {
                    errors.Add(SDR.Resources.ChargerHighVoltageWarning);
                }
                if (RequestedChargerVoltageOutOfRangeWarning)
                {
                    errors.Add(SDR.Resources.RequestedChargerVoltageOutOfRangeWarning);
                }
                if (RequestedChargerCurrentOutOfRangeWarning)
                {
                    errors.Add(SDR.Resources.RequestedChargerCurrentOutOfRangeWarning);
                }
                return errors;
            }
        }

        /// <summary>
        /// A subset of the charger flags; these four are exactly the ones that make BatteryStatus
        /// report Fail.
        /// </summary>
        public List<string> BatteryChargerFailConditions
        {
            get
            {
                // Can be non-empty while BatteryStatus is NotInstalled, because BatteryStatus
                // checks installation before these flags.
                List<string> conditions = new List<string>();
                if (ChargerCurrentHighWarning)
                {
                    conditions.Add(SDR.Resources.ChargerCurrentHighWarning);
                }
                if (BatteryCommErrorAlarm)
                {
                    conditions.Add(SDR.Resources.BatteryCommErrorAlarm);
                }
                if (ChargerLowVoltageWarning)
                {
                    conditions.Add(SDR.Resources.ChargerLowVoltageWarning);
                }
                if (ChargerHighVoltageWarning)
                {
                    conditions.Add(SDR.Resources.ChargerHighVoltageWarning);
                }
                return conditions;
            }
        }

        /// <summary>
        /// The first matching case wins: not installed, then charger failure, then runtime below 90
        /// minutes split by AC power into Low or Charging. Exactly 90 minutes counts as OK.
        /// </summary>
        public BatteryStates BatteryStatus
        {
            get
            {
                // Example: installed, no fail bits, runtime 60 and AC off gives Low; AC on gives
                // Charging; runtime 90 gives OK regardless of AC.
                if (!BatteryInstalled)
                {
                    return BatteryStates.NotInstalled;
                }
                else
                    if (ChargerHighVoltageWarning ||
                        ChargerLowVoltageWarning ||
                        BatteryCommErrorAlarm ||
                        ChargerCurrentHighWarning)
                {
                    return BatteryStates.Fail;
                }
                else
                    if (BatteryAvgRttsd_min < 90 &&
                        !AcConnected)
                {
                    return BatteryStates.Low;
                }
                else
                    if (BatteryAvgRttsd_min < 90 &&
                        AcConnected)
                {
                    return BatteryStates.Charging;
                }
                else
                {
                    return BatteryStates.OK;
                }
            }
        }

        public byte ElectrodePlatform
        {
            get
            {
                return _ElectrodePlatform;
            }
        }

        public string ElectrodePlatformLabel
        {
            get
            {
                switch (_ElectrodePlatform)
                {
                    case 0:
                        return SDR.Resources.PlatformRSeriesElectrode;
                    case 1:
                        return SDR.Resources.PlatformPaddle;
                    case 2:
                        return SDR.Resources.PlatformAedPlus;
                }
                return SDR.Resources.Unknown;
            }
        }

        public byte ElectrodeId { get { return _ElectrodeId; } }
        public string ElectrodeIdLabel
        {
            get
            {
                // The meaning of the electrode id depends on the platform, so the same id gives a
                // different label per platform.
                switch (_ElectrodePlatform)
                {
                    case 0:
                        return RSeriesElectrodeIdLabel();
                    case 1:
                        return PaddleElectrodeIdLabel();
                    case 2:
                        return AedPlusElectrodeIdLabel();

                    default:
                        return SDR.Resources.Unknown;
                }
            }
        }

        /// <summary>
        /// AED+ ids 0 to 15 are labelled; 16 and above show unknown.
        /// </summary>
        string AedPlusElectrodeIdLabel()
        {
            switch (_ElectrodeId)
            {
                case 0:
                    return SDR.Resources.AedPlusSpare0;
                case 1:
                    return SDR.Resources.AedPlusSpare1;
                case 2:
                    return SDR.Resources.AedPlusSpare2;
                case 3:
                    return SDR.Resources.AedPlusSpare3;
                case 4:
                    return SDR.Resources.AedPlusSpare4;
                case 5:
                    return SDR.Resources.AedPlusSimulator;
                case 6:
                    return SDR.Resources.AedPlusTraining;
                case 7:
                    return SDR.Resources.AedPlusCycleTester;
                case 8:
                    return SDR.Resources.AedPlusMegaCprPulsePed;
                case 9:
                    return SDR.Resources.AedPlusMegaCprPulseAdult;
                case 10:
                    return SDR.Resources.AedPlusMegaCprPed;
                case 11:
                    return SDR.Resources.AedPlusMegaCprAdult;
                case 12:
                    return SDR.Resources.AedPlusMegaPed;
                case 13:
                    return SDR.Resources.AedPlusMegaAdult;
                case 14:
                    return SDR.Resources.AedPlusStatPadzPed;
                case 15:
                    return SDR.Resources.AedPlusStatPadzAdult;
                default:
                    return SDR.Resources.Unknown;
            }
        }

        /// <summary>
        /// Paddle ids 0 to 7 are labelled, listed out of numeric order; higher ids show unknown.
        /// </summary>
        string PaddleElectrodeIdLabel()
        {
            switch (_ElectrodeId)
            {
                case 2:
                    return SDR.Resources.PaddleAutoclavableExternalPaddlesWithoutDischargeButtons;
                case 6:
                    return SDR.Resources.PaddleExternalPaddles;
                case 5:
                    return SDR.Resources.PaddleInternalPaddlesWithDischargeButtons;
                case 4:
                    return SDR.Resources.PaddleInternalPaddlesWithoutDischargeButtons;
                case 0:
                    return SDR.Resources.PaddleNoCable;
                case 1:
                    return SDR.Resources.PaddleNoPadsOrAccessoriesConnected;
                case 7:
                    return SDR.Resources.PaddleSpare;
                case 3:
                    return SDR.Resources.PaddleStatPadz;
                default:
                    return SDR.Resources.Unknown;
            }
        }

        /// <summary>
        /// R series ids 0 to 4 are labelled; ids above 4 show unknown and, unless the patient type
        /// is 1, fail adultPadzInstalled.
        /// </summary>
        string RSeriesElectrodeIdLabel()
        {
            switch (_ElectrodeId)
            {
                case 4:
                    return SDR.Resources.RSeriesElectrode3Lead;
                case 0:
                    return SDR.Resources.RSeriesElectrodeBasic;
                case 2:
                    return SDR.Resources.RSeriesElectrodeBasicCpr;
                case 1:
                    return SDR.Resources.RSeriesElectrodeBasicMwp;
                case 3:
                    return SDR.Resources.RSeriesElectrodeBasicMwpCpr;
                default:
                    return SDR.Resources.Unknown;
            }
        }

        public byte ElectrodePatientType { get { return _ElectrodePatientType; } }
        /// <summary>
        /// Patient type 1 is the value adultPadzInstalled accepts in place of an id from 1 to 4.
        /// </summary>
        public string ElectrodePatientTypeLabel
        {
            get
            {
                switch (_ElectrodePatientType)
                {
                    case 0:
                        return SDR.Resources.Adult;
                    case 1:
                        return SDR.Resources.Pediatric;
                }
                return SDR.Resources.Unknown;
            }
        }

        /// <summary>
        /// Read from offset 88 and labelled like the patient types; it does not feed any derived
        /// state here.
        /// </summary>
        public byte PediatricSetting { get { return _PediatricSetting; } }
        public string PediatricSettingLabel
        {
            get
            {
                switch (_PediatricSetting)
                {
                    case 0:
                        return SDR.Resources.Adult;
                    case 1:
                        return SDR.Resources.Pediatric;
                }
                return SDR.Resources.Unknown;
            }
        }

        public bool MonitorWhilePacingEnabled { get { return _MonitorWhilePacingEnabled; } }

        public bool CprSensorConnected { get { return _CprSensorConnected; } }

        /// <summary>
        /// Any set bit makes this false, including bits 0 to 2 and 5, which RSeriesPadErrors does
        /// not list.
        /// </summary>
        public bool RSeriesPadNoErrors { get { return _RSeriesPadErrorBitFlags == 0; } }
        public byte RSeriesPadErrorBitFlags { get { return _RSeriesPadErrorBitFlags; } }

        /// <summary>
        /// Entries follow descending bit order: wrong pad, ID chip, condition, expiry.
        /// </summary>
        public List<string> RSeriesPadErrors
        {
            get
            {
                List<string> errors = new List<string>();
                if (RSeriesPadWrongPadError)
                {
                    errors.Add(SDR.Resources.RSeriesPadWrongPadError);
                }
                if (RSeriesPadIdChipDetectedUnableToReadValidData)
                {
                    errors.Add(SDR.Resources.RSeriesPadIdChipDetectedUnableToReadValidData);
                }
                if (RSeriesPadConditionSensorVoltageBelowThreshold)
                {
                    errors.Add(SDR.Resources.RSeriesPadConditionSensorVoltageBelowThreshold);
                }
                if (RSeriesPadExpirationDateReachedOrExceeded)
                {
                    errors.Add(SDR.Resources.RSeriesPadExpirationDateReachedOrExceeded);
                }
                return errors;
            }
        }

        /// <summary>
        /// Bit 7 outranks every other pad check, since ElectrodeState reports NotConnected whenever
        /// it is set.
        /// </summary>
        public bool RSeriesPadWrongPadError { get { return IsBitSet(_RSeriesPadErrorBitFlags, 7); } }
        public bool RSeriesPadIdChipDetectedUnableToReadValidData { get { return IsBitSet(_RSeriesPadErrorBitFlags, 6); } }
        public bool RSeriesPadConditionSensorVoltageBelowThreshold { get { return IsBitSet(_RSeriesPadErrorBitFlags, 4); } }
        public bool RSeriesPadExpirationDateReachedOrExceeded { get { return IsBitSet(_RSeriesPadErrorBitFlags, 3); } }

        public byte RSeriesPadPlatformId { get { return _RSeriesPadPlatformId; } }
        public byte RSeriesPadPatientType { get { return _RSeriesPadPatientType; } }
        public string RSeriesPadPatientTypeLabel
        {
            get
            {
                switch (_RSeriesPadPatientType)
                {
                    case 0:
                        return SDR.Resources.Adult;
                    case 1:
                        return SDR.Resources.Pediatric;
                }
                return SDR.Resources.Unknown;
            }
        }

        public byte RSeriesPadConfig { get { return _RSeriesPadConfig; } }
        /// <summary>
        /// Only config 0 counts as basic pads in BasicPadsOrPaddles; configs 1 to 3 are labelled
        /// but do not qualify.
        /// </summary>
        public string RSeriesPadConfigLabel
        {
            get
            {
                switch (_RSeriesPadConfig)
                {
                    case 0:
                        return SDR.Resources.RSeriesPadConfigBasic;
                    case 1:
                        return SDR.Resources.RSeriesPadConfigBasicMwp;
                    case 2:
                        return SDR.Resources.RSeriesPadConfigBasicCpr;
                    case 3:
                        return SDR.Resources.RSeriesPadConfigBasicMwpCpr;
                }
                return SDR.Resources.Unknown;
            }
        }
        public byte RSeriesPadRevision { get { return _RSeriesPadRevision; } }
        public int RSeriesPadThresholdVoltage_mv { get { return _RSeriesPadThresholdVoltage_mv; } }
        public DateTime RSeriesPadExpirationDate { get { return _RSeriesPadExpirationDate; } }
        /// <summary>
        /// ToShortDateString uses the current culture, so the text depends on the machine's
        /// regional settings.
        /// </summary>
        public string RSeriesPadExpirationDateShortDateString
        {
            get
            {
                // MinValue marks a missing date from GetElectrodeDateFromBytes and is shown as an
                // empty string.
                if (_RSeriesPadExpirationDate > DateTime.MinValue)
                {
                    return _RSeriesPadExpirationDate.ToShortDateString();
                }
                else
                {
                    return String.Empty;
                }
            }
        }
        public byte RSeriesPadManufacturingLine { get { return _RSeriesPadManufacturingLine; } }
        public uint RSeriesPadSerialNumber { get { return _RSeriesPadSerialNumber; } }
        /// <summary>
        /// Holds DateTime.MinValue when the stored day or month is zero, with no empty-string form
        /// like the expiry date has.
        /// </summary>
        public DateTime RSeriesPadManufactureDate { get { return _RSeriesPadManufactureDate; } }
        public bool RSeriesPadAuthenticationCodeCorrect { get { return _RSeriesPadAuthenticationCodeCorrect; } }
        public ushort RSeriesPadConditionSensorVoltage_mv { get { return _RSeriesPadConditionSensorVoltage_mv; } }
        public ushort DefibTestStatusBitFlags { get { return _DefibTestStatusBitFlags; } }

        public bool TestExecuted { get { return IsBitSet(_DefibTestStatusBitFlags, 15); } }
        /// <summary>
        /// Bit 14 only counts when bit 15 is set, so 0x4000 alone is not a pass.
        /// </summary>
        public bool TestPassed { get { return TestExecuted && IsBitSet(_DefibTestStatusBitFlags, 14); } }

        /// <summary>
        /// Aborted is only recognised for automatic checks (type 0); for other check types bit 13
        /// is ignored.
        /// </summary>
        public bool TestAborted { get { return TestExecuted && (_DeviceCheckType == 0)
            && IsBitSet(_DefibTestStatusBitFlags, 13); } }
        /// <summary>
        /// Unlike TestAborted this does not require TestExecuted; it depends only on isPowerOn and
        /// bit 12.
        /// </summary>
        public bool TestInterrupted { get { return isPowerOn() && IsBitSet(_DefibTestStatusBitFlags, 12); } }
        /// <summary>
        /// Paddle and impedance faults are reported whether or not the test ran; _30JSelfTest only
        /// consults them when it did not.
        /// </summary>
        public bool PaddleFault { get { return IsBitSet(_DefibTestStatusBitFlags, 11); } }
        public bool PatientImpedanceFault { get { return IsBitSet(_DefibTestStatusBitFlags, 10); } }
        /// <summary>
        /// Only reported for a test that did not execute.
        /// </summary>
        public bool PowerFault { get { return !TestExecuted && IsBitSet(_DefibTestStatusBitFlags, 9); } }
        /// <summary>
        /// Bits 8 and 5 are reported only in the power-on case and bits 7, 6 and 4 only outside it,
        /// so the same bit pattern yields different errors depending on check type and reset flags.
        /// </summary>
        public bool PostError { get { return isPowerOn() && IsBitSet(_DefibTestStatusBitFlags, 8); } }
        /// <summary>
        /// Reported only when the test was executed and aborted outside a power-on reset case.
        /// </summary>
        public bool ChargeFailedError { get { return !isPowerOn() && TestAborted && IsBitSet(_DefibTestStatusBitFlags, 7); } }
        public bool GeneralDefibError { get { return !isPowerOn() && IsBitSet(_DefibTestStatusBitFlags, 6); } }
        public bool ResetOccurredWhileDefibChargingError
        { get { return isPowerOn() && IsBitSet(_DefibTestStatusBitFlags, 5); } }
        public bool DefibStateError { get { return !isPowerOn() && IsBitSet(_DefibTestStatusBitFlags, 4); } }
        /// <summary>
        /// Reported regardless of execution, check type or reset flags.
        /// </summary>
        public bool ShockDataPipeError { get { return IsBitSet(_DefibTestStatusBitFlags, 3); } }

        /// <summary>
        /// Translates the bit flag representation into a readable description
        /// </summary>
        /// <returns>List of strings that describe error conditions</returns>
        public List<string> DefibTestErrors
        {
            get
            {
                List<string> errors = new List<string>();
                // A skipped test is also not passed, so it always adds both the skipped and failed
                // entries.
                if (!TestExecuted)
                {
                    errors.Add(SDR.Resources.DefibTestSkipped);
                }
                // Example: 0x8000 gives only the failed entry, 0xC000 gives an empty list, and
                // 0x0000 gives skipped and failed.
                if (!TestPassed)
                {
                    errors.Add(SDR.Resources.DefibTestFailed);
                }
                if (TestAborted)
                {
                    errors.Add(SDR.Resources.DefibTestAborted);
                }
                if (TestInterrupted)
                {
                    errors.Add(SDR.Resources.DefibTestInterrupted);
                }
                if (PaddleFault)
                {
                    errors.Add(SDR.Resources.DefibTestPaddleFault);
                }
                if (PatientImpedanceFault)
                {
                    errors.Add(SDR.Resources.DefibTestPatienceImpedanceFault);
                }
                if (PowerFault)
                {
                    errors.Add(SDR.Resources.DefibTestPowerFault);
                }
                if (PostError)
                {
                    errors.Add(SDR.Resources.DefibTestPostError);
                }
                if (ChargeFailedError)
                {
                    errors.Add(SDR.Resources.DefibTestChargeFailedError);
                }
                if (GeneralDefibError)
                {
                    errors.Add(SDR.Resources.DefibTestGeneralDefibError);
                }
                if (ResetOccurredWhileDefibChargingError)
                {
                    errors.Add(SDR.Resources.DefibTestResetOccurredWhileDefibChargingError);
                }
                if (DefibStateError)
                {
                    errors.Add(SDR.Resources.DefibTestDefibStateError);
                }
                if (ShockDataPipeError)
                {
                    errors.Add(SDR.Resources.DefibTestShockDataPipeError);
                }
                return errors;
            }
        }

        public ushort DefibTestEnergyDelivered_dJ { get { return _DefibTestEnergyDelivered_dJ; } }
        public ushort DefibTestAveragePatientCurrent_dA { get { return _DefibTestAveragePatientCurrent_dA; } }
        public ushort DefibTestAveragePatientImpedance_dOhm { get { return _DefibTestAveragePatientImpedance_dOhm; } }
        public uint CheckSum { get { return _CheckSum; } }
        #endregion
    }
}
