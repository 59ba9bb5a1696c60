/*
 * Converts a TrendDataElement between its properties and one of seven fixed-size binary layouts,
 * and lists every field's position and value for inspection. No version is read from the bytes:
 * DataElementVersion derives it from the containing record's type and header version, and
 * ByteCount, the writers, the readers and the descriptor lists all branch on that result, so they
 * must agree field for field. FromBinary reads fields through iPlusPlus, which advances a local
 * offset, records any exception on the MediaRecord, and then keeps the raw block. ToBinary replays
 * that kept block when present and otherwise writes the properties. GetBinaryDescriptor rebuilds
 * the bytes through ToBinary and walks the same field order again.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Maps a TrendDataElement to and from its binary layout. Layouts V1 to V4 share one field
    /// order and V5 to V7 share another. Every version test below uses "&gt;", so the
    /// TrendDataElement version constants are taken to rise with the layout number.
    /// </summary>
    public class TrendDataElementTdrMapper : TdrBase
    {
        /// <summary>
        /// Each size is the sum of the field widths written for that layout. Any field added to or
        /// removed from a writer, reader or descriptor method must be matched here, or CopyBuffer
        /// and the allocation in ToBinary go out of step with the bytes actually produced.
        /// </summary>
        public const int ByteCount_v1 = 170;
        /// <summary>
        /// V2 adds a 2-byte slot and a 4-byte NIBP time to V1's 170 bytes: 170 + 2 + 4 = 176.
        /// </summary>
        public const int ByteCount_v2 = 176;
        /// <summary>
        /// V3 equals V1's 170 plus 2 more patient-mode pad bytes, 2-byte pads after FICO2, SpO2,
        /// Resp and the temperature units (8), and 4 for the NIBP state-and-time pair that replaces
        /// V1's lone state: 170 + 2 + 8 + 4 = 184.
        /// </summary>
        public const int ByteCount_v3 = 184;
        /// <summary>
        /// V4 equals V3's 184 plus a 4-byte NIBP format-and-pad pair and the same 4 bytes for each
        /// of the three IBP channels: 184 + 4 + 12 = 200.
        /// </summary>
        public const int ByteCount_v4 = 200;
        /// <summary>
        /// V5 is smaller than V4 because the V5+ layout keeps only Value1 for ETCO2, FICO2 and
        /// temperature, and only one set of NIBP and IBP values. Check: V7 is 176 bytes, V6 drops
        /// the four-byte FICO2 display/padding pair to give 172, and V5 swaps the 14
        /// SpCO/SpMet/SpHb bytes for a two-byte pad to give 160.
        /// </summary>
        public const int ByteCount_v5 = 160;
        /// <summary>
        /// V6 equals V5's 160 with the 2-byte SpO2 pad replaced by 14 bytes of SpCO, SpMet and SpHb
        /// data: 160 - 2 + 14 = 172.
        /// </summary>
        public const int ByteCount_v6 = 172;
        /// <summary>
        /// V7 equals V6's 172 plus the 4-byte FICO2 display-and-pad pair, and 1 of the 3
        /// patient-mode pad bytes becomes LtaState without changing the size.
        /// </summary>
        public const int ByteCount_v7 = 176;

        /// <summary>
        /// Within this class the title strings are only passed to BinaryDescriptor as labels. None
        /// of them is written into the binary, so changing the text changes only the descriptor
        /// lists built here.
        /// </summary>
        public const string TdrTitlePatientMode = "Patient Mode";
        /// <summary>
        /// Only the V7 descriptor list uses this title, because only the V7 patient-mode block
        /// holds an LtaState byte.
        /// </summary>
        public const string TdrTitleLtaState = "LTA State";
        /// <summary>
        /// In V1 to V4 this units field comes right after the patient-mode block. In V5 and later
        /// it is the first of four grouped units fields.
        /// </summary>
        public const string TdrTitleCo2OriginalDisplayUnits = "Co2 Original Display Units";

        public const string TdrTitleEtco2ChannelState = "Etco2 Channel State";
        public const string TdrTitleEtco2DataFlags = "Etco2 Data Flags";
        public const string TdrTitleEtco2Alarming = "Etco2 Alarming";
        public const string TdrTitleEtco2Value1 = "Etco2 Value1";
        /// <summary>
        /// The ETCO2 Value2 and Value3 titles appear only in the V1 to V4 descriptor list, because
        /// V5 and later keep only Value1.
        /// </summary>
        public const string TdrTitleEtco2Value2 = "Etco2 Value2";
        public const string TdrTitleEtco2Value3 = "Etco2 Value3";

        public const string TdrTitleFico2ChannelState = "Fico2 Channel State";
        public const string TdrTitleFico2DataFlags = "Fico2 Data Flags";
        public const string TdrTitleFico2Alarming = "Fico2 Alarming";
        public const string TdrTitleFico2Value1 = "Fico2 Value1";
        public const string TdrTitleFico2Value2 = "Fico2 Value2";
        public const string TdrTitleFico2Value3 = "Fico2 Value3";
        /// <summary>
        /// Only the V7 descriptor list uses this title.
        /// </summary>
        public const string TdrTitleFico2Display = "Fico2 Display";

        public const string TdrTitleNibpOriginalDisplayUnits = "Nibp Original Display Units";
        /// <summary>
        /// NIBP display format is listed for V4 and for V5 onward. V1 to V3 have no such field.
        /// </summary>
        public const string TdrTitleNibpDisplayFormat = "Nibp Display Format";
        /// <summary>
        /// NIBP time is listed from V2 on. It holds 4 bytes and is read and written as an unsigned
        /// 32-bit value.
        /// </summary>
        public const string TdrTitleNibpTime = "Nibp Time";
        public const string TdrTitleNibpChannelState = "Nibp Channel State";
        /// <summary>
        /// Both descriptor methods list NIBP status through GetDescriptorHex. Every other title
        /// here goes through GetDescriptor.
        /// </summary>
        public const string TdrTitleNibpStatus = "Nibp Status";

        public const string TdrTitleNibpSystolicDataFlags = "Nibp Systolic Data Flags";
        public const string TdrTitleNibpSystolicAlarming = "Nibp Systolic Alarming";

        public const string TdrTitleNibpDiastolicDataFlags = "Nibp Diastolic Data Flags";
        public const string TdrTitleNibpDiastolicAlarming = "Nibp Diastolic Alarming";

        public const string TdrTitleNibpMapDataFlags = "Nibp MAP Data Flags";
        public const string TdrTitleNibpMapAlarming = "Nibp MAP Alarming";

        public const string TdrTitleNibpSystolicValue1 = "Nibp Systolic Value1";
        public const string TdrTitleNibpDiastolicValue1 = "Nibp Diastolic Value1";
        public const string TdrTitleNibpMapValue1 = "Nibp MAP Value1";

        /// <summary>
        /// The Value2 pressure titles are used only for V1 to V4, where each pressure carries two
        /// values.
        /// </summary>
        public const string TdrTitleNibpSystolicValue2 = "Nibp Systolic Value2";
        public const string TdrTitleNibpDiastolicValue2 = "Nibp Diastolic Value2";
        public const string TdrTitleNibpMapValue2 = "Nibp MAP Value2";

        public const string TdrTitleIbpOriginalDisplayUnits = "Ibp Original Display Units";

        public const string TdrTitleIbp1ChannelState = "Ibp1 Channel State";
        /// <summary>
        /// The Ibp display-format titles for the three channels are used in V4 and in every V5+
        /// version.
        /// </summary>
        public const string TdrTitleIbp1SourceLabel = "Ibp1 Source Label";
        public const string TdrTitleIbp1DisplayFormat = "Ibp1 Display Format";

        public const string TdrTitleIbp1SystolicDataFlags = "Ibp1 SystolicData Flags";
        public const string TdrTitleIbp1SystolicAlarming = "Ibp1 Systolic Alarming";

        public const string TdrTitleIbp1DiastolicDataFlags = "Ibp1 Diastolic Data Flags";
        public const string TdrTitleIbp1DiastolicAlarming = "Ibp1 Diastolic Alarming";

        public const string TdrTitleIbp1MapDataFlags = "Ibp1 MAP Data Flags";
        public const string TdrTitleIbp1MapAlarming = "Ibp1 MAP Alarming";

        public const string TdrTitleIbp1SystolicValue1 = "Ibp1 Systolic Value1";
        public const string TdrTitleIbp1DiastolicValue1 = "Ibp1 Diastolic Value1";
        public const string TdrTitleIbp1MapValue1 = "Ibp1 MAP Value1";

        public const string TdrTitleIbp1SystolicValue2 = "Ibp1 Systolic Value2";
        public const string TdrTitleIbp1DiastolicValue2 = "Ibp1 Diastolic Value2";
        public const string TdrTitleIbp1MapValue2 = "Ibp1 MAP Value2";

        public const string TdrTitleIbp2ChannelState = "Ibp2 Channel State";
        public const string TdrTitleIbp2SourceLabel = "Ibp2 Source Label";
        public const string TdrTitleIbp2DisplayFormat = "Ibp2 Display Format";

        public const string TdrTitleIbp2SystolicDataFlags = "Ibp2 SystolicData Flags";
        public const string TdrTitleIbp2SystolicAlarming = "Ibp2 Systolic Alarming";

        public const string TdrTitleIbp2DiastolicDataFlags = "Ibp2 Diastolic Data Flags";
        public const string TdrTitleIbp2DiastolicAlarming = "Ibp2 Diastolic Alarming";

        public const string TdrTitleIbp2MapDataFlags = "Ibp2 MAP Data Flags";
        public const string TdrTitleIbp2MapAlarming = "Ibp2 MAP Alarming";

        public const string TdrTitleIbp2SystolicValue1 = "Ibp2 Systolic Value1";
        public const string TdrTitleIbp2DiastolicValue1 = "Ibp2 Diastolic Value1";
        public const string TdrTitleIbp2MapValue1 = "Ibp2 MAP Value1";

        public const string TdrTitleIbp2SystolicValue2 = "Ibp2 Systolic Value2";
        public const string TdrTitleIbp2DiastolicValue2 = "Ibp2 Diastolic Value2";
        public const string TdrTitleIbp2MapValue2 = "Ibp2 MAP Value2";

        public const string TdrTitleIbp3ChannelState = "Ibp3 Channel State";
        public const string TdrTitleIbp3SourceLabel = "Ibp3 Source Label";
        public const string TdrTitleIbp3DisplayFormat = "Ibp3 Display Format";

        public const string TdrTitleIbp3SystolicDataFlags = "Ibp3 SystolicData Flags";
        public const string TdrTitleIbp3SystolicAlarming = "Ibp3 Systolic Alarming";

        public const string TdrTitleIbp3DiastolicDataFlags = "Ibp3 Diastolic Data Flags";
        public const string TdrTitleIbp3DiastolicAlarming = "Ibp3 Diastolic Alarming";

        public const string TdrTitleIbp3MapDataFlags = "Ibp3 MAP Data Flags";
        public const string TdrTitleIbp3MapAlarming = "Ibp3 MAP Alarming";

        public const string TdrTitleIbp3SystolicValue1 = "Ibp3 Systolic Value1";
        public const string TdrTitleIbp3DiastolicValue1 = "Ibp3 Diastolic Value1";
        public const string TdrTitleIbp3MapValue1 = "Ibp3 MAP Value1";

        public const string TdrTitleIbp3SystolicValue2 = "Ibp3 Systolic Value2";
        public const string TdrTitleIbp3DiastolicValue2 = "Ibp3 Diastolic Value2";
        public const string TdrTitleIbp3MapValue2 = "Ibp3 MAP Value2";

        public const string TdrTitleSpo2ChannelState = "SpO2 Channel State";
        public const string TdrTitleSpo2DataFlags = "SpO2 Data Flags";
        public const string TdrTitleSpo2Alarming = "SpO2 Alarming";
        public const string TdrTitleSpo2SaturationValue = "SpO2 Saturation Value";

        /// <summary>
        /// The SpCO, SpMet and SpHb titles are used only from V6 on, where these fields take the
        /// place of the SpO2 pad.
        /// </summary>
        public const string TdrTitleSpCoMonitoring = "SpCO Monitoring";
        public const string TdrTitleSpCoDataFlags = "SpCO Data Flags";
        public const string TdrTitleSpCoAlarming = "SpCO Alarming";
        public const string TdrTitleSpCoValue = "SpCO Value";

        public const string TdrTitleSpMetMonitoring = "SpMet Monitoring";
        public const string TdrTitleSpMetDataFlags = "SpMet Data Flags";
        public const string TdrTitleSpMetAlarming = "SpMet Alarming";
        public const string TdrTitleSpMetValue = "SpMet Value";

        public const string TdrTitleSpHbDataFlags = "SpHb Data Flags";
        public const string TdrTitleSpHbAlarming = "SpHb Alarming";
        public const string TdrTitleSpHbValue = "SpHb Value";

        public const string TdrTitleRespChannelState = "Resp Channel State";
        /// <summary>
        /// Source labels are read as signed 16-bit values, unlike channel states, which are read
        /// unsigned.
        /// </summary>
        public const string TdrTitleRespSourceLabel = "Resp Source Label";
        public const string TdrTitleRespNoBreathAlarmActive = "Resp No Breath Alarm Active";
        public const string TdrTitleRespDataFlags = "Resp Data Flags";
        public const string TdrTitleRespAlarming = "Resp Alarming";
        public const string TdrTitleRespValue = "Resp Value";

        public const string TdrTitleHeartRateChannelState = "Heart Rate Channel State";
        public const string TdrTitleHeartRateSourceLabel = "Heart Rate Source Label";
        public const string TdrTitleHeartRateDataFlags = "Heart Rate Data Flags";
        public const string TdrTitleHeartRateAlarming = "Heart Rate Alarming";
        public const string TdrTitleHeartRateValue = "Heart Rate Value";

        /// <summary>
        /// The temperature units field follows heart rate in V1 to V4, but sits among the grouped
        /// units fields near the front in V5 and later.
        /// </summary>
        public const string TdrTitleTemperatureOriginalDisplayUnits = "Temperature Original Display Units";

        public const string TdrTitleTemperature1ChannelState = "Temperature1 Channel State";
        public const string TdrTitleTemperature1SourceLabel = "Temperature1 Source Label";
        public const string TdrTitleTemperature1DataFlags = "Temperature1 Data Flags";
        public const string TdrTitleTemperature1Alarming = "Temperature1 Alarming";
        public const string TdrTitleTemperature1Value1 = "Temperature1 Value1";
        /// <summary>
        /// The Temperature Value2 titles apply only to V1 to V4. The V5+ temperature blocks carry
        /// Value1 only.
        /// </summary>
        public const string TdrTitleTemperature1Value2 = "Temperature1 Value2";

        public const string TdrTitleTemperature2ChannelState = "Temperature2 Channel State";
        public const string TdrTitleTemperature2SourceLabel = "Temperature2 Source Label";
        public const string TdrTitleTemperature2DataFlags = "Temperature2 Data Flags";
        public const string TdrTitleTemperature2Alarming = "Temperature2 Alarming";
        public const string TdrTitleTemperature2Value1 = "Temperature2 Value1";
        public const string TdrTitleTemperature2Value2 = "Temperature2 Value2";

        public const string TdrTitleTemperatureDeltaChannelState = "Temperature Delta Channel State";
        public const string TdrTitleTemperatureDeltaDataFlags = "Temperature Delta Data Flags";
        public const string TdrTitleTemperatureDeltaAlarming = "Temperature Delta Alarming";
        public const string TdrTitleTemperatureDeltaValue1 = "Temperature Delta Value1";
        /// <summary>
        /// The delta block has no source label in either layout, which makes it 2 bytes shorter
        /// than each temperature channel.
        /// </summary>
        public const string TdrTitleTemperatureDeltaValue2 = "Temperature Delta Value2";

        /// <summary>
        /// The descriptor list uses this one title for every padding field, so several entries in a
        /// list can share it.
        /// </summary>
        public const string TdrTitlePadding = "Padding";

        /// <summary>
        /// Allocates exactly ByteCount for the container's layout version and fills it from offset
        /// 0. A null element yields an empty array and nothing is written.
        /// </summary>
        public static byte[] ToBinary(TrendDataElement dobj)
        {
            // The size comes from the container, not from OriginalBinary, so a V4 container gets
            // 200 bytes and a V7 one 176. A null Container matches none of the tested record
            // types, so it maps to V7 and gets 176 bytes.
            byte[] buf = dobj != null ? new byte[TotalByteCount(dobj.Container)] : new byte[0];

            // The overload writes into this same array from position 0. buf is not replaced, so
            // the returned array is the one allocated above.
            ToBinary(dobj, ref buf, 0);

            // For a null element this is a zero-length array, not null.
            return buf;
        }

        /// <summary>
        /// The caller must size buf to hold at least offset plus ByteCount for this container. buf
        /// is passed by ref, but it is only written into and never replaced. A null element leaves
        /// buf unchanged.
        /// </summary>
        public static void ToBinary(TrendDataElement dobj, ref byte[] buf, int offset)
        {
            // The writer's end offset is assigned to this local but is not passed back. A caller
            // that places several elements in one buffer must step by ByteCount(container) itself.
            int thisOffset = offset;

            if (dobj != null)
            {
                // If the element kept the bytes it was parsed from, they are copied back
                // unchanged. Property edits made after parsing are then never serialized. The copy
                // length is the stored array's length, not ByteCount.
                if (dobj.OriginalBinary != null)
                {
                    // Buffer.BlockCopy throws ArgumentException if buf holds fewer than
                    // OriginalBinary.Length bytes after offset. No version test is made on this
                    // path, so the copied block keeps whatever layout it was parsed with.
                    Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
                    return;
                }

                // V5 and later use a different field order, with the four display-units fields
                // grouped at the front. They cannot share the V4 writer.
                if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV4)
                {
                    // V5, V6 and V7 all take this branch. The V5+ writer tells them apart with
                    // further tests on the same version value.
                    thisOffset = ToBinaryV5Plus(dobj, buf, thisOffset);
                }
                else
                {
                    // V1, V2, V3 and V4 all take this branch. DataElementVersion returns only the
                    // V1 to V7 constants, so no other value reaches here.
                    thisOffset = ToBinaryV4Minus(dobj, buf, thisOffset);
                }
            }
        }

        /// <summary>
        /// Writes the V1 to V4 field order. For V4 this totals 200 bytes. The version tests inside
        /// must mirror FromBinaryV4Minus and GetDescriptorV4Minus exactly, or the offsets shift for
        /// every field that follows.
        /// </summary>
        private static int ToBinaryV4Minus(TrendDataElement dobj, byte[] buf, int thisOffset)
        {
            // iPlusPlus returns the current offset and then advances it by the given width. Each
            // write therefore lands at the next free byte.
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.PatientMode;
            // V3 and later pad the patient mode to 4 bytes, while V1 and V2 pad it to 2.
            // PatientModePadding must hold at least 3 bytes for the V3+ copy.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
                Buffer.BlockCopy(dobj.PatientModePadding, 0, buf, iPlusPlus(ref thisOffset, 3), 3);
            else
                Buffer.BlockCopy(dobj.PatientModePadding, 0, buf, iPlusPlus(ref thisOffset, 1), 1);
            // The Co2 units land at relative offset 4 in V3 and V4 (1 + 3) and at 2 in V1 and V2
            // (1 + 1). Every V1/V2 field after this point therefore sits at least 2 bytes earlier.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Co2OriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Each ETCO2 block here is 10 bytes: a 2-byte state, a flags byte, an alarming byte
            // and three 2-byte values. In V4 it spans offsets 6 to 15.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Etco2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Etco2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Etco2Alarming;
            // Each 2-byte value is copied as exactly 2 bytes from the array that
            // ConversionUtil.GetBytes returns. That array must hold at least 2 bytes, or BlockCopy
            // throws.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Etco2Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Etco2Value2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Etco2Value3), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The FICO2 block repeats the ETCO2 shape, 10 bytes long. In V4 it spans offsets 16 to
            // 25, and in V1 offsets 14 to 23.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Fico2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Fico2Alarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Value2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Value3), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // The two-byte FICO2 pad exists from V3 on. V1 and V2 go straight to the NIBP units
            // field.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // In V4 the NIBP units field starts at 28: 4 patient-mode bytes, 2 Co2 units bytes, 10
            // ETCO2 bytes, 10 FICO2 bytes and the 2-byte pad. In V1 it starts at 24.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpOriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // Only V4 carries the NIBP display format and its pad. This accounts for 4 of the 16
            // bytes between V3 (184) and V4 (200).
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpDisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpPadding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }
            // NIBP channel state and time move between layouts. V3+ writes the state and then a
            // 4-byte time. V2 writes a 2-byte pad, then the time, then the state. V1 has no time
            // field at all. This is why V2 (176) is larger than V1 (170) by 6 bytes.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                // In V3 the state sits at 30 and the time at 32 to 35. In V4, after the 4-byte
                // format pair, they sit at 34 and 36 to 39.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpTime), 0, buf, iPlusPlus(ref thisOffset, 4), 4);
            }
            else if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV1)
            {
                // In V2 this two-byte slot is filled from EndPadding, the same property the V5+
                // layout writes as its final field.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EndPadding), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                // In V2 the time occupies offsets 28 to 31 and the channel state 32 to 33.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpTime), 0, buf, iPlusPlus(ref thisOffset, 4), 4);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }
            else
            {
                // V1 writes only the 2-byte state, so its NIBP status follows directly at offset
                // 28.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }
            // Status follows every NIBP placement: offset 28 in V1, 34 in V2, 36 in V3 and 40 in
            // V4.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpStatus), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The six 1-byte flag and alarming fields, paired as systolic, diastolic and MAP, come
            // before all six 2-byte pressure values.
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpSystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpSystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpDiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpDiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpMapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpMapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpSystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpDiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpMapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The second set of systolic, diastolic and MAP values exists only in V1 to V4. In V4
            // the twelve value bytes span offsets 48 to 59.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpSystolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpDiastolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpMapValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // In this layout one IBP units field covers all three channels and precedes channel 1.
            // It is at offset 60 in V4 and 48 in V1.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.IbpOriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Each IBP channel is 22 bytes in V1 to V3 (2 state, 2 label, 6 flag and alarming
            // bytes, 12 value bytes) and 26 in V4. In V4 channel 1 spans offsets 62 to 87.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // Only V4 inserts a display format and pad after each IBP source label. Across three
            // channels this adds 12 bytes.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1DisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // The flag and alarming bytes come as systolic, diastolic, MAP pairs, the same order
            // used for NIBP above.
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1SystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1SystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1DiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1DiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1MapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1MapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1SystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1DiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1MapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1SystolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1DiastolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1MapValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // IBP2 repeats channel 1's field order and starts at 88 in V4. A change to one
            // channel's order has to be made to all three and mirrored in the reader and the
            // descriptor list.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2DisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2SystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2SystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2DiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2DiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2MapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2MapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2SystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2DiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2MapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2SystolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2DiastolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2MapValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // IBP3 starts at offset 114 in V4 and ends at 139. In V1 the three channels together
            // end at 116.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3DisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3SystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3SystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3DiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3DiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3MapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3MapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3SystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3DiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3MapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3SystolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3DiastolicValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3MapValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // SpO2 is 6 bytes: at offset 140 in V4 and 116 in V1. V1 to V4 write no SpCO, SpMet or
            // SpHb fields, so those properties never reach the bytes for these versions.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Spo2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Spo2Alarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2SaturationValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // From V3 on, a two-byte pad follows the SpO2 value, and the same holds for Resp
            // below. Together with the FICO2, HR and patient-mode pads, this is why V3 drops to
            // 184 bytes when going back to V2's 176 plus the NIBP reshuffle.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // Resp starts at 148 in V4, after the SpO2 pad, and at 122 in V1. The block is 10
            // bytes plus the 2-byte pad from V3 on.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespSourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // The no-breath alarm field is a full 2-byte value written through GetBytes, not a
            // single flag byte.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespNoBreathAlarmActive), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.RespDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.RespAlarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespPadding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // The heart-rate block is 8 bytes: at offset 160 in V4 and 132 in V1.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRateChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRateSourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.HeartRateDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.HeartRateAlarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRateValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // In this layout the temperature units field sits after heart rate, not at the front.
            // The pad that follows it is stored in HeartRatePadding1.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureOriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRatePadding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // Temperature1 is 10 bytes with both values. It starts at 172 in V4 (after the units
            // field at 168 and its pad at 170) and at 142 in V1.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature1DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature1Alarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1Value2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Temperature2 has the same 10-byte shape as Temperature1 and starts at 182 in V4.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature2Alarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2Value2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The delta block has no source label, so it is 8 bytes rather than 10. In V4 it spans
            // offsets 192 to 199, ending exactly at ByteCount_v4.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureDeltaChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.TemperatureDeltaDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.TemperatureDeltaAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureDeltaValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureDeltaValue2), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // The returned offset is the start plus 200 for V4, 184 for V3, 176 for V2 and 170 for
            // V1.
            return thisOffset;
        }

        /// <summary>
        /// Writes the V5 to V7 field order. For V7 the total is 176: 4 bytes of patient mode and
        /// padding, 8 of units, 12 of ETCO2 and FICO2, 4 of FICO2 display and pad, 26 of NIBP, 60
        /// of IBP, 20 of SpO2 and extras, 12 of Resp, 8 of heart rate, 22 of temperatures, and a
        /// 2-byte end pad.
        /// </summary>
        private static int ToBinaryV5Plus(TrendDataElement dobj, byte[] buf, int thisOffset)
        {
            // The patient mode stays at relative offset 0 in both layout families.
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.PatientMode;
            // V7 splits the former 3-byte pad into an LtaState byte and 2 pad bytes. The
            // patient-mode block stays 4 bytes in both branches.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
            {
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.LtaState;
                // V7 writes only the first 2 bytes of PatientModePadding. Any third byte the array
                // holds is not part of the output.
                Buffer.BlockCopy(dobj.PatientModePadding, 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }
            else
            {
                // V5 and V6 copy 3 padding bytes, so PatientModePadding must hold at least 3 bytes
                // for them.
                Buffer.BlockCopy(dobj.PatientModePadding, 0, buf, iPlusPlus(ref thisOffset, 3), 3);
            }
            // The four units fields sit at offsets 4, 6, 8 and 10 in every V5+ version, ahead of
            // all channel data. In V1 to V4 each sits beside its own channel.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Co2OriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpOriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.IbpOriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureOriginalDisplayUnits), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // ETCO2 here is 6 bytes at offset 12. Only Value1 is written, so Etco2Value2 and
            // Etco2Value3 are not part of the V5+ bytes.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Etco2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Etco2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Etco2Alarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Etco2Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // FICO2 is 6 bytes at offset 18. In V5 and V6 the NIBP block follows directly at 24.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Fico2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Fico2Alarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The FICO2 display field and its pad exist only in V7. This is the only size
            // difference from V6: 176 against 172.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Display), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Fico2Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // The NIBP time is always present from V5 on. Here it precedes the display format and
            // channel state, unlike every V1 to V4 order.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpTime), 0, buf, iPlusPlus(ref thisOffset, 4), 4);
            // The display format follows the 4-byte time, at offset 32 in V7 and 28 in V5 and V6.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpDisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // NIBP status sits at offset 36 in V7 and 32 in V5 and V6.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpStatus), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The six flag and alarming bytes keep the same systolic, diastolic, MAP pairing as in
            // V1 to V4.
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpSystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpSystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpDiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpDiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpMapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.NibpMapAlarming;

            // Only Value1 of each pressure is written. The Value2 properties have no place in this
            // layout.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpSystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpDiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpMapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // The V5+ layout keeps one set of NIBP values and ends the block with a pad. The IBP
            // channels below do the same.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NibpPadding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Each IBP channel here is 20 bytes: state, label, format, 6 flag and alarming bytes,
            // 3 values and a pad. Channel 1 starts at 52 in V7 and 48 in V5 and V6.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // The display format follows the source label directly, with no pad. The channel's pad
            // comes at the end of its block instead.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1DisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1SystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1SystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1DiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1DiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1MapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp1MapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1SystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1DiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1MapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // This pad closes channel 1, so channel 2 starts exactly 20 bytes later.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp1Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // IBP2 starts at offset 72 in V7.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2DisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2SystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2SystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2DiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2DiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2MapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp2MapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2SystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2DiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2MapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp2Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // IBP3 starts at offset 92 in V7 and ends at 111, just before SpO2.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3DisplayFormat), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3SystolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3SystolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3DiastolicDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3DiastolicAlarming;

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3MapDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Ibp3MapAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3SystolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3DiastolicValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3MapValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Ibp3Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // SpO2 starts at offset 112 in V7 and 108 in V5 and V6. Its first 6 bytes match the V1
            // to V4 SpO2 block.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Spo2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Spo2Alarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2SaturationValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // V6 and later use the SpO2 pad slot for 14 bytes of SpCO, SpMet and SpHb data. V5
            // writes only the 2-byte pad, giving 160 bytes against V6's 172.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV5)
            {
                // The two monitoring bytes come first, followed by flags, alarming and a 2-byte
                // value for SpCO, SpMet and SpHb in turn: 2 + 4 + 4 + 4 = 14 bytes.
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpCoMonitoring;
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpMetMonitoring;
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpCoDataFlags;
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpCoAlarming;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SpCoValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpMetDataFlags;
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpMetAlarming;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SpMetValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpHbDataFlags;
                buf[iPlusPlus(ref thisOffset, 1)] = dobj.SpHbAlarming;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SpHbValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }
            else
            {
                // In V5 Spo2Padding1 fills the slot, so Resp starts at 116. In V6 the extras move
                // it to 128, and in V7 to 132.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Spo2Padding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            }

            // Resp is 12 bytes in every V5+ version, because its pad is always written here.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespSourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespNoBreathAlarmActive), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.RespDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.RespAlarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // Unlike V1 and V2, where Resp has no pad, the V5+ layout always writes RespPadding1.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RespPadding1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Heart rate is 8 bytes and starts at 144 in V7. No temperature units or pad follow it
            // in this layout.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRateChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRateSourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.HeartRateDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.HeartRateAlarming;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRateValue), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Each temperature channel here is 8 bytes with Value1 only. Temperature1 starts at
            // 152 in V7.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature1DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature1Alarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature1Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // Temperature2 starts at offset 160 in V7.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2ChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2SourceLabel), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature2DataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.Temperature2Alarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Temperature2Value1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            // The delta block is 6 bytes here, Value1 only, and starts at offset 168 in V7.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureDeltaChannelState), 0, buf, iPlusPlus(ref thisOffset, 2), 2);

            buf[iPlusPlus(ref thisOffset, 1)] = dobj.TemperatureDeltaDataFlags;
            buf[iPlusPlus(ref thisOffset, 1)] = dobj.TemperatureDeltaAlarming;

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TemperatureDeltaValue1), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // This final pad makes the V7 total come to 176 bytes.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EndPadding), 0, buf, iPlusPlus(ref thisOffset, 2), 2);
            // The returned offset is the start plus 176 for V7, 172 for V6 and 160 for V5.
            return thisOffset;
        }

        /// <summary>
        /// Parses one element starting at offset. Parse failures are never thrown to the caller.
        /// They are recorded on mediaRecord, and a partly filled element is still returned.
        /// mediaRecord must not be null, or the catch handler itself throws.
        /// </summary>
        public static TrendDataElement FromBinary(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord)
        {
            //
            // Index is incremented through the local use of 'iPlusPlus'.
            //
            int thisOffset = offset;

            // The element is created with its container before any bytes are read, because every
            // version test below reads retval.Container. Fields that a version's layout does not
            // contain keep whatever the constructor gives them.
            var retval = new TrendDataElement(container);

            try
            {
                // The version comes from the container's record type and header, not from the
                // bytes. A container with the wrong type or version is read with the wrong layout,
                // and no exception is raised.
                if (DataElementVersion(retval.Container) > TdrConstants.TrendDataElement.TrendDataElementV4)
                {
                    // V5 to V7 bytes are read by the V5+ reader, whose internal tests mirror
                    // ToBinaryV5Plus.
                    thisOffset = FromBinaryV5Plus(buf, thisOffset, retval);
                }
                else
                {
                    // V1 to V4 bytes are read by the V4-and-below reader.
                    thisOffset = FromBinaryV4Minus(buf, thisOffset, retval);
                }
            }
            catch (Exception e)
            {
                // The exception is recorded, not rethrown. The returned element holds the values
                // read before the failure and constructor defaults for every later field.
                mediaRecord.AddException(e);
            }

            // The raw bytes are kept even when field parsing failed, using ByteCount from the
            // original offset rather than the advanced thisOffset. This is what ToBinary later
            // copies back verbatim. If buf ends before offset plus ByteCount, this step fails
            // separately and is also only recorded.
            try
            {
                CopyBuffer(buf, offset, retval, ByteCount(retval.Container));
            }
            catch (Exception e)
            {
                // A short buffer can add a second entry here for the same element, so one element
                // may record two exceptions on mediaRecord.
                mediaRecord.AddException(e);
            }

            // The caller must advance its own position by ByteCount(container), because the offset
            // the reader reached is not returned.
            return retval;
        }

        /// <summary>
        /// Reads the V1 to V4 order. Its version branches must match ToBinaryV4Minus one for one.
        /// </summary>
        private static int FromBinaryV4Minus(byte[] buf, int thisOffset, TrendDataElement dobj)
        {
            // Reads mirror ToBinaryV4Minus step for step. Each iPlusPlus call here must use the
            // same width as the matching write.
            dobj.PatientMode = buf[iPlusPlus(ref thisOffset, 1)];
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                // PatientModePadding must already be allocated by the TrendDataElement constructor
                // with room for 3 bytes. BlockCopy does not create it.
                Buffer.BlockCopy(buf, iPlusPlus(ref thisOffset, 3), dobj.PatientModePadding, 0, 3);
            }
            else
            {
                // V1 and V2 fill only the first byte of PatientModePadding. Its other bytes keep
                // their constructor values.
                Buffer.BlockCopy(buf, iPlusPlus(ref thisOffset, 1), dobj.PatientModePadding, 0, 1);
            }
            // GetUshort reads 2 bytes at the position iPlusPlus returns. Its byte order must match
            // ConversionUtil.GetBytes in the writer for a property round trip to reproduce the
            // input.
            dobj.Co2OriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // ETCO2 starts at offset 6 in V3 and V4 and at 4 in V1 and V2.
            dobj.Etco2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Etco2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Etco2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            // The measured values and source labels are read as signed 16-bit. Channel states,
            // units, pads and status are read as unsigned.
            dobj.Etco2Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Etco2Value2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Etco2Value3 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // FICO2 is read with three signed values, like ETCO2.
            dobj.Fico2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Fico2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Fico2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Fico2Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Fico2Value2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Fico2Value3 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                // For V1 and V2 this read is skipped, so Fico2Padding1 keeps its constructor
                // value.
                dobj.Fico2Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }

            // NIBP units is read before any NIBP channel field in every V1 to V4 version.
            dobj.NibpOriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                // Only V4 reads these. For V1 to V3, NibpDisplayFormat and NibpPadding1 keep their
                // constructor values.
                dobj.NibpDisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.NibpPadding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }
            // These are the same three NIBP placements as in the writer. In V2 the leading pad
            // goes into EndPadding, so a V2 round trip through properties keeps that byte pair.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                dobj.NibpChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                // GetUint reads the 4-byte time, which is unsigned 32-bit in every version that
                // has it.
                dobj.NibpTime = ConversionUtil.GetUint(buf, iPlusPlus(ref thisOffset, 4));
            }
            else if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV1)
            {
                // The V2 leading slot is stored in EndPadding, which ToBinaryV4Minus writes back
                // to the same slot.
                dobj.EndPadding = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.NibpTime = ConversionUtil.GetUint(buf, iPlusPlus(ref thisOffset, 4));
                dobj.NibpChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }
            else
            {
                // V1 has no time field, so NibpTime keeps its constructor value.
                dobj.NibpChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }
            // Status is read unsigned. The descriptor lists show it in hex.
            dobj.NibpStatus = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // Flag and alarming fields are taken as raw bytes, with no conversion.
            dobj.NibpSystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.NibpSystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.NibpDiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.NibpDiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.NibpMapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.NibpMapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.NibpSystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpDiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpMapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // The Value2 set is read only in this V1 to V4 path.
            dobj.NibpSystolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpDiastolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpMapValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // The one IBP units field precedes channel 1, as in the writer.
            dobj.IbpOriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            // The source label is read signed, while the format and pad that follow in V4 are read
            // unsigned.
            dobj.Ibp1SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                // For V1 to V3, Ibp1DisplayFormat and Ibp1Padding1 keep their constructor values,
                // and the same holds for channels 2 and 3.
                dobj.Ibp1DisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.Ibp1Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }
            // In V4 these six bytes start at offset 70, after the 8-byte header of channel 1 that
            // begins at 62.
            dobj.Ibp1SystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp1SystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp1DiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp1DiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp1MapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp1MapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp1SystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1DiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1MapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Ibp1SystolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1DiastolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1MapValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // IBP2 follows the same read order as channel 1.
            dobj.Ibp2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                dobj.Ibp2DisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.Ibp2Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }
            dobj.Ibp2SystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp2SystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp2DiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp2DiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp2MapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp2MapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp2SystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2DiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2MapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Ibp2SystolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2DiastolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2MapValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // IBP3 ends at offset 139 in V4, where SpO2 begins.
            dobj.Ibp3ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                dobj.Ibp3DisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.Ibp3Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }
            dobj.Ibp3SystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp3SystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp3DiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp3DiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp3MapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp3MapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp3SystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3DiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3MapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Ibp3SystolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3DiastolicValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3MapValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // No SpCO, SpMet or SpHb fields are read in this path, so those properties keep their
            // constructor values for V1 to V4 elements.
            dobj.Spo2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Spo2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Spo2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Spo2SaturationValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                // V1 and V2 skip this read and leave Spo2Padding1 at its constructor value.
                dobj.Spo2Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }

            dobj.RespChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.RespSourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            // The no-breath field is read unsigned, matching the 2 bytes the writer produces.
            dobj.RespNoBreathAlarmActive = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.RespDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.RespAlarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.RespValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                dobj.RespPadding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }

            // Heart rate starts at offset 160 in V4.
            dobj.HeartRateChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.HeartRateSourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.HeartRateDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.HeartRateAlarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.HeartRateValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            // Temperature units is read here, between heart rate and its pad. Moving this read
            // would shift Temperature1 and every field after it.
            dobj.TemperatureOriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                dobj.HeartRatePadding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }

            // Temperature1 is 10 bytes and reads two signed values.
            dobj.Temperature1ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature1SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature1DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature1Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature1Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature1Value2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Temperature2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature2SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature2Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature2Value2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // The delta block ends this layout. Its last value occupies offsets 198 to 199 in V4.
            dobj.TemperatureDeltaChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.TemperatureDeltaDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.TemperatureDeltaAlarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.TemperatureDeltaValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.TemperatureDeltaValue2 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            // For V4 the returned offset is the start plus 200, matching ByteCount_v4 when reading
            // succeeds.
            return thisOffset;
        }

        /// <summary>
        /// Reads the V5 to V7 order. The version tests at the patient-mode block, FICO2 display and
        /// SpO2 extras must stay in the same places as in ToBinaryV5Plus.
        /// </summary>
        private static int FromBinaryV5Plus(byte[] buf, int thisOffset, TrendDataElement dobj)
        {
            // The V5+ reader must stay in step with ToBinaryV5Plus and GetDescriptorV5Plus. A
            // width change in one needs the same change in the other two.
            dobj.PatientMode = buf[iPlusPlus(ref thisOffset, 1)];
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
            {
                // Only V7 reads LtaState. For V5 and V6 it keeps its constructor value.
                dobj.LtaState = buf[iPlusPlus(ref thisOffset, 1)];
                // V7 fills only the first 2 bytes of PatientModePadding, so a third byte keeps its
                // constructor value.
                Buffer.BlockCopy(buf, iPlusPlus(ref thisOffset, 2), dobj.PatientModePadding, 0, 2);
            }
            else
            {
                // V5 and V6 need PatientModePadding to already hold at least 3 bytes, because
                // BlockCopy writes into the existing array.
                Buffer.BlockCopy(buf, iPlusPlus(ref thisOffset, 3), dobj.PatientModePadding, 0, 3);
            }
            // The four units fields are read together at offsets 4 to 11, the grouped order V5+
            // uses.
            dobj.Co2OriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpOriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.IbpOriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.TemperatureOriginalDisplayUnits = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // Only Value1 is read for ETCO2 here. Etco2Value2 and Etco2Value3 keep their
            // constructor values.
            dobj.Etco2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Etco2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Etco2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Etco2Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Fico2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Fico2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Fico2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            // For V5 and V6 the NIBP time follows directly at offset 24.
            dobj.Fico2Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
            {
                // Only V7 reads these two fields. V5 and V6 leave Fico2Display and Fico2Padding1
                // at their constructor values.
                dobj.Fico2Display = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.Fico2Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }

            // The time is read first in this layout's NIBP block, at offset 28 in V7.
            dobj.NibpTime = ConversionUtil.GetUint(buf, iPlusPlus(ref thisOffset, 4));
            dobj.NibpDisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpStatus = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.NibpSystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.NibpSystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.NibpDiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.NibpDiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.NibpMapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.NibpMapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            // Only one value set is read per pressure. The Value2 properties keep their
            // constructor values for V5+ elements.
            dobj.NibpSystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpDiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.NibpMapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            // NibpPadding1 is read in every V5+ version. In V1 to V4 it is read only for V4.
            dobj.NibpPadding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // IBP1 starts at 52 in V7, with no IBP units field before it, because IBP units was
            // read with the grouped units fields.
            dobj.Ibp1ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1DisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1SystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp1SystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp1DiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp1DiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp1MapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp1MapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp1SystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1DiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp1MapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            // Each IBP channel ends with its pad here, unlike V4, where the pad follows the
            // display format.
            dobj.Ibp1Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // IBP2 starts at offset 72 in V7.
            dobj.Ibp2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2DisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2SystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp2SystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp2DiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp2DiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp2MapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp2MapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp2SystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2DiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2MapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp2Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // IBP3 starts at offset 92 in V7.
            dobj.Ibp3ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3DisplayFormat = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Ibp3SystolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp3SystolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp3DiastolicDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp3DiastolicAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp3MapDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Ibp3MapAlarming = buf[iPlusPlus(ref thisOffset, 1)];

            dobj.Ibp3SystolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3DiastolicValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3MapValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Ibp3Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // SpO2 is read at offset 112 in V7, and the version test below then decides what fills
            // the next slot.
            dobj.Spo2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Spo2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Spo2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Spo2SaturationValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // From V6 on, the reader reads the extended oximetry fields and leaves Spo2Padding1
            // unset. For V5 the reverse holds, and those fields keep whatever the constructor gave
            // them.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV5)
            {
                // Reading order must match the writer: both monitoring bytes first, then flags,
                // alarming and value for SpCO, SpMet and SpHb in turn.
                dobj.SpCoMonitoring = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpMetMonitoring = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpCoDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpCoAlarming = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpCoValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.SpMetDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpMetAlarming = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpMetValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
                dobj.SpHbDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpHbAlarming = buf[iPlusPlus(ref thisOffset, 1)];
                dobj.SpHbValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            }
            else
            {
                // For V5 only these 2 pad bytes are read, so Resp starts at offset 116.
                dobj.Spo2Padding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            }

            // Resp is read with its pad in every V5+ version, 12 bytes in all.
            dobj.RespChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.RespSourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.RespNoBreathAlarmActive = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.RespDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.RespAlarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.RespValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.RespPadding1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));

            // Heart rate starts at 144 in V7. No units field follows it in this layout.
            dobj.HeartRateChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.HeartRateSourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.HeartRateDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.HeartRateAlarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.HeartRateValue = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // Temperature1 reads Value1 only. Temperature1Value2 keeps its constructor value for
            // V5+ elements.
            dobj.Temperature1ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature1SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature1DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature1Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature1Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            dobj.Temperature2ChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature2SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.Temperature2DataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature2Alarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.Temperature2Value1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // The delta block starts at offset 168 in V7 and reads Value1 only.
            dobj.TemperatureDeltaChannelState = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.TemperatureDeltaDataFlags = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.TemperatureDeltaAlarming = buf[iPlusPlus(ref thisOffset, 1)];
            dobj.TemperatureDeltaValue1 = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));

            // EndPadding occupies the last 2 bytes: offsets 174 to 175 in V7, 170 to 171 in V6 and
            // 158 to 159 in V5.
            dobj.EndPadding = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
            // The returned offset is the start plus 176, 172 or 160 for V7, V6 or V5.
            return thisOffset;
        }

        /// <summary>
        /// Lists every field with its title, offset, width and value, for inspection of the raw
        /// bytes. Offsets are relative to the start of this element, because the binary is rebuilt
        /// from offset 0. A null element gives an empty list.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(TrendDataElement dobj)
        {
            // The list stays empty for a null element and is returned as-is.
            var retval = new List<BinaryDescriptor>();

            if (dobj != null)
            {
                // When OriginalBinary is present, the bytes shown come from it while the values
                // come from the properties. The two can then differ if a property was changed
                // after parsing.
                byte[] binary = ToBinary(dobj);

                // Offsets start at 0 because binary holds this one element alone, as built by
                // ToBinary(dobj).
                int thisOffset = 0;
                // Every descriptor gets the same uid of 0.
                ulong uid = 0;

                if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV4)
                {
                    // The V5+ list is built in V5+ order, so its offsets line up with
                    // ToBinaryV5Plus output.
                    thisOffset = GetDescriptorV5Plus(dobj, binary, retval, thisOffset, uid);
                }
                else
                {
                    // V1 to V4 elements are listed in the older order, matching ToBinaryV4Minus.
                    thisOffset = GetDescriptorV4Minus(dobj, binary, retval, thisOffset, uid);
                }
            }
            // The final offset from the descriptor methods is not used here. Each descriptor
            // already carries its own start and width.
            return retval;
        }

        /// <summary>
        /// Lists the V1 to V4 fields. Its offsets and version branches must match ToBinaryV4Minus,
        /// or each title points at the wrong bytes.
        /// </summary>
        private static int GetDescriptorV4Minus(TrendDataElement dobj, byte[] binary, List<BinaryDescriptor> descList, int thisOffset, ulong uid)
        {
            // Each call gets the title, the rebuilt bytes, the start from iPlusPlus, the width and
            // the property value. The width passed to GetDescriptor repeats the step given to
            // iPlusPlus, and both must change together.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePatientMode, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.PatientMode, uid));
            // The padding entry is 3 bytes wide in V3 and V4 and 1 byte wide in V1 and V2, the
            // same widths the writer uses.
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 3), 3, dobj.PatientModePadding, uid));
            else
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.PatientModePadding, uid));
            // The Co2 units entry starts at 4 in V3 and V4 and at 2 in V1 and V2.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleCo2OriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Co2OriginalDisplayUnits, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Etco2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Etco2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Etco2Alarming, uid));
            // ETCO2 lists all three values in this layout, 2 bytes each.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Etco2Value1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2Value2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Etco2Value2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2Value3, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Etco2Value3, uid));

            // The FICO2 entries span offsets 16 to 25 in V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Fico2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Fico2Alarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Value1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Value2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Value2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Value3, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Value3, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                // This entry and every other pad share the one Padding title, so titles alone
                // cannot tell the pads apart.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Padding1, uid));
            }

            // The NIBP units entry sits at 28 in V4, matching the writer.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpOriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpOriginalDisplayUnits, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                // Only V4 lists the NIBP display format and its pad.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpDisplayFormat, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpPadding1, uid));
            }
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                // V3 and V4 list the state before the time, at 30 and 32 in V3.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpChannelState, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpTime, binary, iPlusPlus(ref thisOffset, 4), 4, dobj.NibpTime, uid));
            }
            else if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV1)
            {
                // V2's leading slot is listed under the Padding title but shows the EndPadding
                // value, the property this slot is read into and written from.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.EndPadding, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpTime, binary, iPlusPlus(ref thisOffset, 4), 4, dobj.NibpTime, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpChannelState, uid));
            }
            else
            {
                // V1 lists only the NIBP state, so its status entry starts at 28.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpChannelState, uid));
            }
            // NIBP status is the only field listed in hex. The other fields use the plain
            // descriptor.
            descList.Add(BinaryDescriptor.GetDescriptorHex(TrendDataElementTdrMapper.TdrTitleNibpStatus, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpStatus, uid));

            // Six 1-byte entries follow, one for each flag and alarming field.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpSystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpSystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpDiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpDiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpMapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpMapAlarming, uid));

            // The first value set starts at 48 in V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpSystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpDiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpMapValue1, uid));

            // The second value set is listed only in this V1 to V4 path.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpSystolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpDiastolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpMapValue2, uid));

            // The single IBP units entry sits at offset 60 in V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbpOriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.IbpOriginalDisplayUnits, uid));

            // IBP1 entries start at 62 in V4. The format and pad entries that follow exist only in
            // V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1SourceLabel, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1DisplayFormat, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1Padding1, uid));
            }

            // The channel's flag and alarming bytes start at 70 in V4 and at 54 in V1.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1SystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1SystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1DiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1DiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1MapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1MapAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1SystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1DiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1MapValue1, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1SystolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1DiastolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1MapValue2, uid));

            // IBP2 entries start at 88 in V4, 26 bytes after channel 1.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2SourceLabel, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2DisplayFormat, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2Padding1, uid));
            }
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2SystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2SystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2DiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2DiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2MapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2MapAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2SystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2DiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2MapValue1, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2SystolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2DiastolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2MapValue2, uid));

            // IBP3 entries start at 114 in V4 and end at 139.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3SourceLabel, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
            {
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3DisplayFormat, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3Padding1, uid));
            }

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3SystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3SystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3DiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3DiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3MapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3MapAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3SystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3DiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3MapValue1, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3SystolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3DiastolicValue2, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3MapValue2, uid));

            // SpO2 entries start at 140 in V4. This layout has no SpCO, SpMet or SpHb entries.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Spo2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Spo2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Spo2Alarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2SaturationValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Spo2SaturationValue, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Spo2Padding1, uid));
            }

            // Resp entries start at 148 in V4 and at 122 in V1.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespSourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespSourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespNoBreathAlarmActive, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespNoBreathAlarmActive, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.RespDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.RespAlarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespValue, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespPadding1, uid));
            }

            // Heart-rate entries start at 160 in V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRateChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateSourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRateSourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.HeartRateDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.HeartRateAlarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRateValue, uid));

            // The temperature units entry comes after heart rate, at offset 168 in V4, with its
            // pad entry after it.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureOriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureOriginalDisplayUnits, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV2)
            {
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRatePadding1, uid));
            }

            // Temperature1 entries start at 172 in V4 and include both values.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1SourceLabel, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature1DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature1Alarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1Value1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1Value2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1Value2, uid));

            // Temperature2 entries start at 182 in V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2SourceLabel, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature2Alarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2Value1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2Value2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2Value2, uid));

            // The delta entries close the list at 192 to 199 in V4.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureDeltaChannelState, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.TemperatureDeltaDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.TemperatureDeltaAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureDeltaValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaValue2, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureDeltaValue2, uid));
            // The returned offset equals ByteCount for the version, 200 for V4, when the list and
            // the writer agree.
            return thisOffset;
        }

        /// <summary>
        /// Lists the V5 to V7 fields. It must follow ToBinaryV5Plus field for field, including the
        /// V6 and V7 branches.
        /// </summary>
        private static int GetDescriptorV5Plus(TrendDataElement dobj, byte[] binary, List<BinaryDescriptor> descList, int thisOffset, ulong uid)
        {
            // The V5+ list starts with the patient mode at 0, then either LtaState and a 2-byte
            // pad (V7) or a 3-byte pad (V5 and V6). The block is 4 bytes either way.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePatientMode, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.PatientMode, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
            {
                // The LtaState entry is 1 byte at offset 1 and appears only in V7 lists.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleLtaState, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.LtaState, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.PatientModePadding, uid));
            }
            else
            {
                // In V5 and V6 the pad entry spans offsets 1 to 3.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 3), 3, dobj.PatientModePadding, uid));
            }

            // The four units entries sit at offsets 4, 6, 8 and 10.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleCo2OriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Co2OriginalDisplayUnits, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpOriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpOriginalDisplayUnits, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbpOriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.IbpOriginalDisplayUnits, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureOriginalDisplayUnits, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureOriginalDisplayUnits, uid));

            // ETCO2 entries start at 12 and list Value1 only.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Etco2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Etco2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Etco2Alarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleEtco2Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Etco2Value1, uid));

            // FICO2 entries start at 18.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Fico2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Fico2Alarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Value1, uid));

            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
            {
                // The FICO2 display entry at 24 and its pad at 26 appear only in V7 lists.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleFico2Display, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Display, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Fico2Padding1, uid));
            }

            // The NIBP time entry is at 28 in V7 and 24 in V5 and V6.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpTime, binary, iPlusPlus(ref thisOffset, 4), 4, dobj.NibpTime, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpDisplayFormat, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpChannelState, uid));
            // Status is listed in hex here as in the older layout. It sits at 36 in V7.
            descList.Add(BinaryDescriptor.GetDescriptorHex(TrendDataElementTdrMapper.TdrTitleNibpStatus, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpStatus, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpSystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpSystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpDiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpDiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpMapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.NibpMapAlarming, uid));

            // Only the first value set is listed, starting at 44 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpSystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpSystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpDiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpDiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleNibpMapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpMapValue1, uid));
            // The NIBP pad entry at 50 in V7 closes the NIBP block.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.NibpPadding1, uid));

            // IBP1 entries start at 52 in V7 and end with the pad entry at 70.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1SourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1DisplayFormat, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1SystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1SystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1DiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1DiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1MapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp1MapAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1SystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1SystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1DiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1DiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp1MapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1MapValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp1Padding1, uid));

            // IBP2 entries start at 72 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2SourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2DisplayFormat, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2SystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2SystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2DiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2DiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2MapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp2MapAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2SystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2SystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2DiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2DiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp2MapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2MapValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp2Padding1, uid));

            // IBP3 entries start at 92 in V7 and end at 111.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3SourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DisplayFormat, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3DisplayFormat, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3SystolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3SystolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3DiastolicDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3DiastolicAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3MapDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Ibp3MapAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3SystolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3SystolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3DiastolicValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3DiastolicValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleIbp3MapValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3MapValue1, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Ibp3Padding1, uid));

            // SpO2 entries start at 112 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Spo2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Spo2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Spo2Alarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpo2SaturationValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Spo2SaturationValue, uid));
            if (DataElementVersion(dobj.Container) > TdrConstants.TrendDataElement.TrendDataElementV5)
            {
                // From V6 on, eleven entries covering 14 bytes replace the single pad entry. In V7
                // they span offsets 118 to 131.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpCoMonitoring, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpCoMonitoring, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpMetMonitoring, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpMetMonitoring, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpCoDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpCoDataFlags, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpCoAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpCoAlarming, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpCoValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.SpCoValue, uid));

                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpMetDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpMetDataFlags, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpMetAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpMetAlarming, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpMetValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.SpMetValue, uid));

                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpHbDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpHbDataFlags, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpHbAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.SpHbAlarming, uid));
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleSpHbValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.SpHbValue, uid));
            }
            else
            {
                // V5 lists one 2-byte pad entry in place of the extended oximetry fields.
                descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Spo2Padding1, uid));
            }

            // Resp entries start at 132 in V7, 128 in V6 and 116 in V5.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespSourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespSourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespNoBreathAlarmActive, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespNoBreathAlarmActive, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.RespDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.RespAlarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleRespValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespValue, uid));
            // Resp always lists a pad entry in V5 and later.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.RespPadding1, uid));

            // Heart-rate entries start at 144 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRateChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateSourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRateSourceLabel, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.HeartRateDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.HeartRateAlarming, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleHeartRateValue, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.HeartRateValue, uid));

            // Temperature1 entries start at 152 in V7 and list Value1 only.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1SourceLabel, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature1DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature1Alarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature1Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature1Value1, uid));

            // Temperature2 entries start at 160 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2ChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2ChannelState, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2SourceLabel, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2SourceLabel, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2DataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature2DataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2Alarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.Temperature2Alarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperature2Value1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.Temperature2Value1, uid));

            // Delta entries start at 168 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaChannelState, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureDeltaChannelState, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaDataFlags, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.TemperatureDeltaDataFlags, uid));
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaAlarming, binary, iPlusPlus(ref thisOffset, 1), 1, dobj.TemperatureDeltaAlarming, uid));

            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitleTemperatureDeltaValue1, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.TemperatureDeltaValue1, uid));
            // The end pad entry closes the list at 174 to 175 in V7.
            descList.Add(BinaryDescriptor.GetDescriptor(TrendDataElementTdrMapper.TdrTitlePadding, binary, iPlusPlus(ref thisOffset, 2), 2, dobj.EndPadding, uid));
            // The returned offset equals ByteCount for the version: 176, 172 or 160.
            return thisOffset;
        }

        /// <summary>
        /// An element is a single fixed block, so the total size equals ByteCount.
        /// </summary>
        public static int TotalByteCount(DomainDataRecord dobj)
        {
            // TotalByteCount and ByteCount give the same result for every container.
            return (ByteCount(dobj));
        }
        /// <summary>
        /// Maps the layout version to its byte size. Any version not matched below, including an
        /// unexpected one, is sized as V1 at 170 bytes.
        /// </summary>
        public static int ByteCount(DomainDataRecord dobj)
        {
            // Every switch branch assigns retval, so the starting 0 is never returned.
            int retval = 0;

            // The switch matches the constants DataElementVersion returns. For example, a
            // SnapshotReport with header version 6 maps to V4 and gets 200 bytes.
            switch (DataElementVersion(dobj))
            {
                // A TrendEvent with header version 7 or 8, or any record of a type not tested in
                // DataElementVersion, reaches this case and gets 176 bytes.
                case TdrConstants.TrendDataElement.TrendDataElementV7:
                    retval = ByteCount_v7;
                    break;
                case TdrConstants.TrendDataElement.TrendDataElementV6:
                    retval = ByteCount_v6;
                    break;
                case TdrConstants.TrendDataElement.TrendDataElementV5:
                    retval = ByteCount_v5;
                    break;
                case TdrConstants.TrendDataElement.TrendDataElementV4:
                    retval = ByteCount_v4;
                    break;
                case TdrConstants.TrendDataElement.TrendDataElementV3:
                    retval = ByteCount_v3;
                    break;
                case TdrConstants.TrendDataElement.TrendDataElementV2:
                    retval = ByteCount_v2;
                    break;
                // V1 has no case of its own. DataElementVersion returns it for out-of-range
                // TrendEvent and SnapshotReport versions, and such containers get 170 bytes.
                default:
                    retval = ByteCount_v1;
                    break;
            }

            // The value returned here sizes the ToBinary allocation and the block FromBinary
            // keeps, so it must equal the number of bytes the matching writer produces.
            return (retval);
        }

        /// <summary>
        /// Derives the layout version from the record type and header version, since the element
        /// carries no version of its own. Any other record type is treated as V7.
        /// </summary>
        public static ushort DataElementVersion(DomainDataRecord dobj)
        {
            // Every branch assigns retval, so the starting 0 never reaches a caller.
            ushort retval = 0;
            // A null container fails every type test here and falls to the final else, so it is
            // treated as V7.
            if (dobj is Domain.TrendEvent)
            {
                // For TrendEvent, versions below 2 or above 8 fall back to V1, and both 7 and 8
                // map to V7. Versions 2 to 6 map one to one onto V2 to V6.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 8)
                {
                    // For example, a TrendEvent with header version 1 or 9 is read and written as
                    // V1, 170 bytes.
                    retval = TdrConstants.TrendDataElement.TrendDataElementV1;
                }
                else if (dobj.Header.RecordVersion == 8)
                {
                    // Version 8 is tested before the switch and gives the same V7 result as
                    // version 7.
                    retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                }
                else
                {
                    // Only versions 2 to 7 reach this switch, and each maps to the layout of the
                    // same number. Version 5, for example, gives V5, so FromBinary uses the V5+
                    // reader and ByteCount is 160.
                    switch (dobj.Header.RecordVersion)
                    {
                        case 7:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                            break;
                        case 6:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV6;
                            break;
                        case 5:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV5;
                            break;
                        case 4:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV4;
                            break;
                        case 3:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV3;
                            break;
                        case 2:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV2;
                            break;
                        default:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                            break;
                    }
                }
            }
            else if (dobj is Domain.Ecg12Lead)
            {
                // For Ecg12Lead, versions 10 and 11 map to V7, and 7 and 9 map to V6. Header
                // version 8 is tested first and gives V6, matching case 8 in the switch below.
                // Every other version, including those below 7, is treated as V7.
                if (dobj.Header.RecordVersion == 8)
                {
                    // Ecg12Lead results are always V6 or V7, so these elements always use the V5+
                    // reader, writer and descriptor list.
                    retval = TdrConstants.TrendDataElement.TrendDataElementV6;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        // Ecg12Lead versions 10 and 11 give V7 and 176 bytes.
                        case 10:
                        case 11:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                            break;
                        // Ecg12Lead versions 7 to 9 give V6 and 172 bytes.
                        case 7:
                        case 8:
                        case 9:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV6;
                            break;
                        default:
                            // Any other Ecg12Lead version, including 0 or 12 and above, gives V7,
                            // so it is read as 176 bytes in the V7 order.
                            retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                            break;
                    }
                }
            }
            else if (dobj is Domain.SnapshotReport)
            {
                // For SnapshotReport, versions below 2 or above 12 fall back to V1. Versions 10
                // and 12 give V7, 8 and 9 give V6, 5 to 7 give V4, 3 and 4 give V3, and 2 gives
                // V2. Version 11 falls to the default and is read as V7. No SnapshotReport version
                // maps to V5.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 12)
                {
                    // For example, a SnapshotReport with header version 1 or 13 gives V1 and 170
                    // bytes.
                    retval = TdrConstants.TrendDataElement.TrendDataElementV1;
                }
                else if (dobj.Header.RecordVersion == 12)
                {
                    // Version 12 is tested before the switch and gives V7, the same as version 10.
                    retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        // SnapshotReport version 10 gives V7 and 176 bytes.
                        case 10:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                            break;
                        // SnapshotReport versions 8 and 9 give V6 and 172 bytes.
                        case 8:
                        case 9:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV6;
                            break;
                        // SnapshotReport versions 5 to 7 give V4 and 200 bytes, so they take the
                        // V4-and-below paths.
                        case 5:
                        case 6:
                        case 7:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV4;
                            break;
                        // SnapshotReport versions 3 and 4 give V3 and 184 bytes.
                        case 3:
                        case 4:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV3;
                            break;
                        // SnapshotReport version 2 gives V2 and 176 bytes, the same size as V7 but
                        // in the older field order.
                        case 2:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV2;
                            break;
                        default:
                            retval = TdrConstants.TrendDataElement.TrendDataElementV7;
                            break;
                    }
                }
            }
            else
            {
                // Every record type other than TrendEvent, Ecg12Lead and SnapshotReport, and a
                // null container, gets V7 whatever its header version.
                retval = TdrConstants.TrendDataElement.TrendDataElementV7;
            }
            // The result decides the ByteCount size and the choice between the V4-and-below and
            // V5+ paths, and every ">" test inside those methods compares against it.
            return (retval);
        }
    }
}
