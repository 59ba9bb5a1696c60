/*
 * Wraps a TrendDataElement for transfer and display. It can be built from a domain object or
 * parsed from a byte buffer, and it exposes binary, XML and descriptor forms by handing the
 * wrapped element to TrendDataElementTdrMapper and TrendDataElementXmlMapper. DisplayAttributes
 * reads the data element version from the element's container and picks one of two builders, so
 * one DTO renders both older and newer record layouts. Both builders skip any channel whose state
 * is 1, which ChannelStateDisplay shows as "Off". Readings are formatted by the
 * ChannelDisplayValue overloads, which scale raw integers by the current data channel
 * configuration or by a fallback multiplier the caller supplies.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Xml.Linq;

using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /// <summary>
    /// Every accessor reads through the wrapped TrendDataElement, so it must be set, by a
    /// non-default constructor or the property, before OriginalBinary or TotalByteCount is read.
    /// Those two dereference it directly and throw NullReferenceException while it is null.
    /// </summary>
    public class TrendDataElementDto : DtoBase
    {
        /// <summary>
        /// The parameterless constructor leaves this null. DisplayAttributes tolerates that and
        /// returns an empty list, but the other accessors do not.
        /// </summary>
        public TrendDataElement TrendDataElement { get; set; }

        /// <summary>
        /// Backing store for TagTitleDictionary. It stays null until the property is first read,
        /// and the same instance is then returned on every later read.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;
        /// <summary>
        /// Maps a tag name to a readable title, with one entry: "PatMode" to "Patient Mode". The
        /// dictionary is built on the first read, and callers get the live instance, so any Add
        /// they make is seen by every later reader.
        /// </summary>
        public static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // A null field is the only signal that the dictionary has not been built yet.
                if (sTagTitleDictionary == null)
                {
                    // The field is assigned before the Add below. That ordering matters because
                    // the Add goes through the property getter again, which now finds a non-null
                    // field and returns it instead of starting another initialisation.
                    sTagTitleDictionary = new Dictionary<string, string>();
                    // Reads the property rather than the field. This works only because the line
                    // above has already stored the new instance.
                    TagTitleDictionary.Add("PatMode", "Patient Mode");
                }
                return sTagTitleDictionary;
            }
        }

        // -----------------------------------------------------------------
        //                                                        Constructors
        // -----------------------------------------------------------------

        public TrendDataElementDto()
            : base()
        {

        }

        /// <summary>
        /// Wraps an existing domain element without copying it. Later writes through OriginalBinary
        /// change that same object.
        /// </summary>
        public TrendDataElementDto(TrendDataElement trendDataElement)
            : this()
        {
            TrendDataElement = trendDataElement;
        }

        /// <summary>
        /// Builds the element by parsing buf from offset. The container and media record are passed
        /// along to the parser, and TotalByteCount and the version checks later read the element's
        /// Container.
        /// </summary>
        public TrendDataElementDto(byte[] buf, int offset,
                DomainDataRecord container, MediaRecord mediaRecord)
            : this()
        {
            // All parsing is done by TrendDataElementTdrMapper.FromBinary. This DTO only keeps
            // what that call returns.
            TrendDataElement =
                TrendDataElementTdrMapper.FromBinary(buf, offset, container, mediaRecord);
        }

        // -----------------------------------------------------------------
        //                                                          Accessors
        // -----------------------------------------------------------------

        public byte[] OriginalBinary
        {
            // Passes straight through to the wrapped element. This is the stored byte array, which
            // is a separate thing from the Binary property that serialises again on each read.
            get
            {
                return TrendDataElement.OriginalBinary;
            }
            // Writes land on the wrapped element itself, so any other holder of the same
            // TrendDataElement sees the new array.
            set
            {
                TrendDataElement.OriginalBinary = value;
            }
        }

        /// <summary>
        /// A new XElement is produced on every read. Nothing is cached, so changes to the wrapped
        /// element show up on the next read.
        /// </summary>
        public XElement Xml
        {
            get
            {
                // The XML layout is decided entirely by TrendDataElementXmlMapper.ToXml.
                return TrendDataElementXmlMapper.ToXml(TrendDataElement);
            }
        }

        /// <summary>
        /// Serialises the current state of the element on every read. Unlike OriginalBinary, this
        /// reflects edits made since the element was parsed.
        /// </summary>
        public byte[] Binary
        {
            get
            {
                // The byte layout comes from TrendDataElementTdrMapper.ToBinary.
                return TrendDataElementTdrMapper.ToBinary(TrendDataElement);
            }
        }

        /// <summary>
        /// Returns the field-by-field binary descriptors for the element, built again from the
        /// mapper on each read.
        /// </summary>
        public List<BinaryDescriptor> Tdr
        {
            get
            {
                // Each call builds a new list, so changing the returned list does not affect later
                // reads.
                return TrendDataElementTdrMapper.GetBinaryDescriptor(TrendDataElement);
            }
        }

        /// <summary>
        /// The size is taken from the element's Container, not from the element's own field values.
        /// </summary>
        public int TotalByteCount
        {
            get
            {
                // Throws NullReferenceException if TrendDataElement is null, because Container is
                // read before the mapper is called.
                return TrendDataElementTdrMapper.ByteCount(TrendDataElement.Container);
            }
        }
        // -----------------------------------------------------------------
        //                                                    Display Accessors
        // -----------------------------------------------------------------

        public List<DisplayAttribute> DisplayAttributes
        {
            // Selects the row builder by data element version. Any version above V4 uses the
            // V5-and-later layout, and everything else, including V1 to V4, uses the older layout.
            get
            {
                // Starts empty, so a null TrendDataElement yields an empty list rather than an
                // exception.
                List<DisplayAttribute> list = new List<DisplayAttribute>();
                // The version is read from the container on each call. The same element renders
                // differently if it is attached to a container of another version.
                if (TrendDataElement != null)
                    if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV4)
                        list = GetDisplayAttributesV5Plus();
                    else
                        list = GetDisplayAttributesV4Minus();
                // Each call builds a new list, so callers may change it freely.
                return list;
            }
        }

        /// <summary>
        /// Builds rows for layouts up to V4. Each reading is shown in every unit the record stores,
        /// as separate rows, and the code also checks against V1 and V3 to add rows that only later
        /// versions carry.
        /// </summary>
        private List<DisplayAttribute> GetDisplayAttributesV4Minus()
        {
            List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

            // Patient Mode is added first and unconditionally, whatever the channel states are.
            displayAttributes.Add(new DisplayAttribute("Trend Data", 1,
                "Patient Mode", TrendDataElement.PatientMode.ToString()));
            // The shared CO2 units row is emitted once when either CO2 channel is active. It is
            // not repeated inside each channel block.
            if ((TrendDataElement.Etco2ChannelState != 1) || (TrendDataElement.Fico2ChannelState != 1))
            {
                displayAttributes.Add(new DisplayAttribute("CO2", 1,
                    "Original Display Units", DisplayUnits(TrendDataElement.Co2OriginalDisplayUnits)));
            }

            // Holds the data channel id for each value in turn. Each value therefore looks up its
            // own scaling in the channel configuration.
            ushort units;
            // State 1 means "Off" in ChannelStateDisplay, so an off channel contributes no rows at
            // all. The same test gates every channel block below.
            if (TrendDataElement.Etco2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("ETCO2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Etco2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("ETCO2", 2,
                    "Data Flags", DataFlags(TrendDataElement.Etco2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("ETCO2", 3,
                    "Alarming", YesNo(TrendDataElement.Etco2Alarming)));

                // Value1, Value2 and Value3 each hold the reading in a different unit. Pairing
                // each with its own channel id lets the configuration scale them differently, and
                // with no configured multiplier each one falls back to 1, so a raw 38 prints as
                // "38.0".
                units = DataChannelUnitType.IdCo2MmHgNum; // mmHg display units
                displayAttributes.Add(new DisplayAttribute("ETCO2", 4,
                    "CO2 mmHg", ChannelDisplayValue(units, TrendDataElement.Etco2Value1, TrendDataElement.Etco2DataFlags)));
                units = DataChannelUnitType.IdCo2KpaNum; // kPa display units
                displayAttributes.Add(new DisplayAttribute("ETCO2", 5,
                    "CO2 kPa", ChannelDisplayValue(units, TrendDataElement.Etco2Value2, TrendDataElement.Etco2DataFlags)));
                units = DataChannelUnitType.IdCo2PercentNum; // Percent display units
                displayAttributes.Add(new DisplayAttribute("ETCO2", 6,
                    "CO2 %", ChannelDisplayValue(units, TrendDataElement.Etco2Value3, TrendDataElement.Etco2DataFlags)));
            }
            // Same structure as ETCO2. The FICO2 rows use the FICO2 flags, alarm and values, but
            // the same three unit channel ids.
            if (TrendDataElement.Fico2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("FICO2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Fico2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("FICO2", 2,
                    "Data Flags", DataFlags(TrendDataElement.Fico2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("FICO2", 3,
                    "Alarming", YesNo(TrendDataElement.Fico2Alarming)));
                units = DataChannelUnitType.IdCo2MmHgNum; // mmHg display units
                displayAttributes.Add(new DisplayAttribute("FICO2", 4,
                    "CO2 mmHg", ChannelDisplayValue(units, TrendDataElement.Fico2Value1, TrendDataElement.Fico2DataFlags)));
                units = DataChannelUnitType.IdCo2KpaNum; // kPa display units
                displayAttributes.Add(new DisplayAttribute("FICO2", 5,
                    "CO2 kPa", ChannelDisplayValue(units, TrendDataElement.Fico2Value2, TrendDataElement.Fico2DataFlags)));
                units = DataChannelUnitType.IdCo2PercentNum; // Percent display units
                displayAttributes.Add(new DisplayAttribute("FICO2", 6,
                    "CO2 %", ChannelDisplayValue(units, TrendDataElement.Fico2Value3, TrendDataElement.Fico2DataFlags)));
            }

            // Tracks the order number within the current group. Each block that uses it resets it,
            // so nothing carries over from one block to the next.
            int displayOrder;
            // NIBP always gets its original display units row at order 1 when the channel is
            // active. Unlike CO2 and IBP, there is no shared header test, because there is only
            // one NIBP channel.
            if (TrendDataElement.NibpChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("NIBP", 1,
                    "Original Display Units", DisplayUnits(TrendDataElement.NibpOriginalDisplayUnits)));
                // The NIBP time row exists only for versions above V1. For V1 records order 2 is
                // left empty.
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV1)
                {
                    // The global TdrProperties.UseLocalTime setting decides between local time and
                    // UTC. The UTC form gets a " UTC" suffix, so the two can be told apart in the
                    // output.
                    if (TdrProperties.UseLocalTime)
                        displayAttributes.Add(new DisplayAttribute("NIBP", 2,
                            "NIBP Time", TrendDataElement.LocalNibpTime.ToString()));
                    else
                        displayAttributes.Add(new DisplayAttribute("NIBP", 2,
                            "NIBP Time", TrendDataElement.UtcNibpTime.ToString() +
                                         " UTC"));
                }
                // Order 3 is the first free slot after units (1) and time (2).
                displayOrder = 3;
                // Only versions above V3 carry a display format. When it is present, order 3 holds
                // the format and order 4 is skipped, so the flag rows start at 5; otherwise they
                // start at 3.
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
                {
                    displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                        "Display Format", NibpDisplayFormat(TrendDataElement.NibpDisplayFormat)));
                    displayOrder++; // BP mmHg/kPa not used for V4 format
                }
                // Each flag and alarm row takes the next order number. From a start of 5 they run
                // to 12 and leave displayOrder at 13; from a start of 3 they end at 10 and leave
                // it at 11.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Channel State", ChannelStateDisplay(TrendDataElement.NibpChannelState)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Status", NibpStatusDisplay(TrendDataElement)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.NibpSystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.NibpSystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.NibpDiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.NibpDiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.NibpMapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.NibpMapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder,
                    "Systolic mmHg", ChannelDisplayValue(TrendDataElement.NibpSystolicValue1,
                                                         TrendDataElement.NibpSystolicDataFlags)));
                // No increment happens here: every value row is an offset from the same
                // displayOrder.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder+2,
                    "Diastolic mmHg", ChannelDisplayValue(
                         TrendDataElement.NibpDiastolicValue1,
                         TrendDataElement.NibpDiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder+4,
                    "MAP mmHg", ChannelDisplayValue(
                         TrendDataElement.NibpMapValue1,
                         TrendDataElement.NibpMapDataFlags)));
                // The kPa rows fill the odd offsets 1, 3 and 5 between the mmHg rows. Value1 and
                // Value2 both go through the unscaled overload, so each prints as a plain integer.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder+1,
                    "Systolic kPa", ChannelDisplayValue(TrendDataElement.NibpSystolicValue2,
                                                        TrendDataElement.NibpSystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder+3,
                    "Diastolic kPa", ChannelDisplayValue(
                         TrendDataElement.NibpDiastolicValue2,
                         TrendDataElement.NibpDiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder+5,
                    "MAP kPa", ChannelDisplayValue(
                         TrendDataElement.NibpMapValue2,
                         TrendDataElement.NibpMapDataFlags)));
            }

            // One shared IBP units row is shown when any of the three IBP channels is active.
            if ((TrendDataElement.Ibp1ChannelState != 1) ||
                (TrendDataElement.Ibp2ChannelState != 1) ||
                (TrendDataElement.Ibp3ChannelState != 1))
            {
                displayAttributes.Add(new DisplayAttribute("IBP", 1,
                    "Original Display Units", DisplayUnits(TrendDataElement.IbpOriginalDisplayUnits)));
            }

            // The three IBP blocks are identical apart from the channel's fields and the default
            // source tag ("P1", "P2", "P3") passed to IbpSourceLabel.
            if (TrendDataElement.Ibp1ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("IBP 1", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Ibp1ChannelState)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", 2,
                    "Source", IbpSourceLabel(TrendDataElement.Ibp1SourceLabel, "P1")));
                // Orders 1 and 2 are taken by state and source. When the version is above V3,
                // format takes 3, order 4 is skipped, the flags run 5 to 10, and the values take
                // 11 to 16; at V3 or below the flags run 3 to 8 and the values 9 to 14.
                displayOrder = 3;
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
                {
                    displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                        "Display Format", IbpDisplayFormat(TrendDataElement.Ibp1DisplayFormat)));
                    displayOrder++; // BP mmHg/kPa not used for V4 format
                }
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.Ibp1SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.Ibp1SystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.Ibp1DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.Ibp1DiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.Ibp1MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.Ibp1MapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder,
                    "Systolic mmHg", ChannelDisplayValue(TrendDataElement.Ibp1SystolicValue1,
                                                         TrendDataElement.Ibp1SystolicDataFlags)));
                // Same interleaving as NIBP: even offsets hold the mmHg rows and odd offsets hold
                // the kPa rows.
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder+2,
                    "Diastolic mmHg", ChannelDisplayValue(
                         TrendDataElement.Ibp1DiastolicValue1,
                         TrendDataElement.Ibp1DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder+4,
                    "MAP mmHg", ChannelDisplayValue(
                         TrendDataElement.Ibp1MapValue1,
                         TrendDataElement.Ibp1MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder+1,
                    "Systolic kPa", ChannelDisplayValue(TrendDataElement.Ibp1SystolicValue2,
                                                        TrendDataElement.Ibp1SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder+3,
                    "Diastolic kPa", ChannelDisplayValue(
                         TrendDataElement.Ibp1DiastolicValue2,
                         TrendDataElement.Ibp1DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder+5,
                    "MAP kPa", ChannelDisplayValue(
                         TrendDataElement.Ibp1MapValue2,
                         TrendDataElement.Ibp1MapDataFlags)));
            }
            // Mirrors the IBP 1 block for the second pressure channel.
            if (TrendDataElement.Ibp2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("IBP 2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Ibp2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", 2,
                    "Source", IbpSourceLabel(TrendDataElement.Ibp2SourceLabel, "P2")));
                // Restarted at 3 because this is a separate group; the final value of IBP 1 is not
                // reused.
                displayOrder = 3;
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
                {
                    displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                        "Display Format", IbpDisplayFormat(TrendDataElement.Ibp2DisplayFormat)));
                    displayOrder++; // BP mmHg/kPa not used for V4 format
                }
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.Ibp2SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.Ibp2SystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.Ibp2DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.Ibp2DiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.Ibp2MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.Ibp2MapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder,
                    "Systolic mmHg", ChannelDisplayValue(TrendDataElement.Ibp2SystolicValue1,
                                                         TrendDataElement.Ibp2SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder+2,
                    "Diastolic mmHg", ChannelDisplayValue(
                         TrendDataElement.Ibp2DiastolicValue1,
                         TrendDataElement.Ibp2DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder+4,
                    "MAP mmHg", ChannelDisplayValue(
                         TrendDataElement.Ibp2MapValue1,
                         TrendDataElement.Ibp2MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder+1,
                    "Systolic kPa", ChannelDisplayValue(TrendDataElement.Ibp2SystolicValue2,
                                                        TrendDataElement.Ibp2SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder+3,
                    "Diastolic kPa", ChannelDisplayValue(
                         TrendDataElement.Ibp2DiastolicValue2,
                         TrendDataElement.Ibp2DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder+5,
                    "MAP kPa", ChannelDisplayValue(
                         TrendDataElement.Ibp2MapValue2,
                         TrendDataElement.Ibp2MapDataFlags)));
            }
            // Mirrors the IBP 1 block for the third pressure channel.
            if (TrendDataElement.Ibp3ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("IBP 3", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Ibp3ChannelState)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", 2,
                    "Source", IbpSourceLabel(TrendDataElement.Ibp3SourceLabel, "P3")));
                displayOrder = 3;
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV3)
                {
                    displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                        "Display Format", IbpDisplayFormat(TrendDataElement.Ibp3DisplayFormat)));
                    displayOrder++; // BP mmHg/kPa not used for V4 format
                }
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.Ibp3SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.Ibp3SystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.Ibp3DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.Ibp3DiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.Ibp3MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.Ibp3MapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder,
                    "Systolic mmHg", ChannelDisplayValue(TrendDataElement.Ibp3SystolicValue1,
                                                         TrendDataElement.Ibp3SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder+2,
                    "Diastolic mmHg", ChannelDisplayValue(
                         TrendDataElement.Ibp3DiastolicValue1,
                         TrendDataElement.Ibp3DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder+4,
                    "MAP mmHg", ChannelDisplayValue(
                         TrendDataElement.Ibp3MapValue1,
                         TrendDataElement.Ibp3MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder+1,
                    "Systolic kPa", ChannelDisplayValue(TrendDataElement.Ibp3SystolicValue2,
                                                        TrendDataElement.Ibp3SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder+3,
                    "Diastolic kPa", ChannelDisplayValue(
                         TrendDataElement.Ibp3DiastolicValue2,
                         TrendDataElement.Ibp3DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder+5,
                    "MAP kPa", ChannelDisplayValue(
                         TrendDataElement.Ibp3MapValue2,
                         TrendDataElement.Ibp3MapDataFlags)));
            }
            // The SpO2 value sits at order 5. Order 4 is not used in this group.
            if (TrendDataElement.Spo2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("SpO2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Spo2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("SpO2", 2,
                    "Data Flags", DataFlags(TrendDataElement.Spo2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("SpO2", 3,
                    "Alarming", YesNo(TrendDataElement.Spo2Alarming)));
                // The saturation value is scaled through the configuration for this channel id. If
                // no multiplier is configured there, the fallback is 1, so a raw 97 prints as
                // "97.0".
                units = DataChannelUnitType.IdSpo2PlethNum; // Digital percentage
                displayAttributes.Add(new DisplayAttribute("SpO2", 5,
                    "SpO2 %", ChannelDisplayValue(units, TrendDataElement.Spo2SaturationValue, TrendDataElement.Spo2DataFlags)));
            }
            // Respiration leaves order 4 free between the alarm-active row and the data flags.
            if (TrendDataElement.RespChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Respiration", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.RespChannelState)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 2,
                    "Source", RespSourceLabel(TrendDataElement.RespSourceLabel)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 3,
                    "No Breath Alarm Active", YesNo(TrendDataElement.RespNoBreathAlarmActive)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 5,
                    "Data Flags", DataFlags(TrendDataElement.RespDataFlags)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 6,
                    "Alarming", YesNo(TrendDataElement.RespAlarming)));
                // Uses the overload without a channel id, so the breath count is never scaled and
                // prints as a plain integer followed by the unit text for units 0.
                displayAttributes.Add(new DisplayAttribute("Respiration", 7,
                    "Breaths/Min", ChannelDisplayValue(TrendDataElement.RespValue,
                                                       TrendDataElement.RespDataFlags)));
            }
            // Heart rate uses orders 1 to 5 with no gaps. Its value also goes through the unscaled
            // overload.
            if (TrendDataElement.HeartRateChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.HeartRateChannelState)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 2,
                    "Source", HeartRateSourceLabel(TrendDataElement.HeartRateSourceLabel)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 3,
                    "Data Flags", DataFlags(TrendDataElement.HeartRateDataFlags)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 4,
                    "Alarming", YesNo(TrendDataElement.HeartRateAlarming)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 5,
                    "Beats/Min", ChannelDisplayValue(TrendDataElement.HeartRateValue,
                                                       TrendDataElement.HeartRateDataFlags)));
            }
            // Each temperature is stored twice: Value1 is shown through the Fahrenheit channel id
            // and Value2 through the Celsius channel id, so each can have its own configured
            // scaling.
            if (TrendDataElement.Temperature1ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Temperature1ChannelState)));
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 2,
                    "Source", TemperatureSourceLabel(TrendDataElement.Temperature1SourceLabel, "T1")));
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 3,
                    "Data Flags", DataFlags(TrendDataElement.Temperature1DataFlags)));
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 4,
                    "Alarming", YesNo(TrendDataElement.Temperature1Alarming)));
                // If the Fahrenheit channel has no multiplier configured, the fallback is 1, and a
                // raw 986 prints as "986.0".
                units = DataChannelUnitType.IdTemperatureFNum; // Fahrenheit
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 5, 
                    "Temperature °F", ChannelDisplayValue(units, TrendDataElement.Temperature1Value1, TrendDataElement.Temperature1DataFlags)));
                units = DataChannelUnitType.IdTemperatureCNum; // Celsius
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 6,
                    "Temperature °C", ChannelDisplayValue(units, TrendDataElement.Temperature1Value2, TrendDataElement.Temperature1DataFlags)));
            }
            // Same as Temperature 1, using the T2 fields and the default source tag "T2".
            if (TrendDataElement.Temperature2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Temperature2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 2,
                    "Source", TemperatureSourceLabel(TrendDataElement.Temperature2SourceLabel, "T2")));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 3,
                    "Data Flags", DataFlags(TrendDataElement.Temperature2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 4,
                    "Alarming", YesNo(TrendDataElement.Temperature2Alarming)));
                units = DataChannelUnitType.IdTemperatureFNum; // Fahrenheit
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 5,
                    "Temperature °F", ChannelDisplayValue(units, TrendDataElement.Temperature2Value1, TrendDataElement.Temperature2DataFlags)));
                units = DataChannelUnitType.IdTemperatureCNum; // Celsius
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 6,
                    "Temperature °C", ChannelDisplayValue(units, TrendDataElement.Temperature2Value2, TrendDataElement.Temperature2DataFlags)));
            }
            // The delta channel has no source row, so order 2 is absent from this group.
            if (TrendDataElement.TemperatureDeltaChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.TemperatureDeltaChannelState)));
                // The rows below use orders 3 to 6, matching the numbering of the other
                // temperature groups.
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 3,
                    "Data Flags", DataFlags(TrendDataElement.TemperatureDeltaDataFlags)));
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 4,
                    "Alarming", YesNo(TrendDataElement.TemperatureDeltaAlarming)));
                units = DataChannelUnitType.IdTemperatureFNum; // Fahrenheit
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 5,
                    "Temperature °F", ChannelDisplayValue(units, 
                          TrendDataElement.TemperatureDeltaValue1, TrendDataElement.TemperatureDeltaDataFlags)));
                units = DataChannelUnitType.IdTemperatureCNum; // Celsius
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 6,
                    "Temperature °C", ChannelDisplayValue(units, 
                          TrendDataElement.TemperatureDeltaValue2, TrendDataElement.TemperatureDeltaDataFlags)));
            }
            // Channels in state 1 contribute nothing, so a record with every channel off yields
            // just the Patient Mode row.
            return displayAttributes;
        } // End GetDisplayAttributes

        /// <summary>
        /// Builds rows for layouts above V4. Each reading appears once, in the unit recorded as its
        /// original display unit, and extra rows are added for versions above V5 and V6.
        /// </summary>
        private List<DisplayAttribute> GetDisplayAttributesV5Plus()
        {
            List<DisplayAttribute> displayAttributes = new List<DisplayAttribute>();

            // Patient Mode is always the first row, as in the older layout.
            displayAttributes.Add(new DisplayAttribute("Trend Data", 1,
                "Patient Mode", TrendDataElement.PatientMode.ToString()));
            // LTA state exists only for versions above V6 and takes order 2 in the Trend Data
            // group.
            if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
                displayAttributes.Add(new DisplayAttribute("Trend Data", 2,
                    "LTA State", TrendDataElement.LtaState.ToString()));

            // The CO2 unit choice is made once, before both CO2 blocks, and shared by them. The
            // default is the mmHg channel with a fallback multiplier of 1.
            ushort displayUnits = DataChannelUnitType.IdCo2MmHgNum; // mmHg
            uint multiplyBy = 1;
            // For kPa, the fallback becomes 10. When the configuration gives no multiplier for the
            // kPa channel, a raw 53 prints as "5.3".
            if (TrendDataElement.Co2OriginalDisplayUnits == Definitions.UnitsKpa) // kPa
            {
                displayUnits = DataChannelUnitType.IdCo2KpaNum;
                multiplyBy = 10;
            }
            // Percent also uses a fallback of 10, so a raw 50 prints as "5.0". If neither test
            // matches, the mmHg defaults set above are kept.
            if (TrendDataElement.Co2OriginalDisplayUnits == Definitions.UnitsPercent) // %
            {
                displayUnits = DataChannelUnitType.IdCo2PercentNum;
                multiplyBy = 10;
            }
            // ETCO2 now shows a single Value row instead of one row per unit, and there is no
            // separate units row.
            if (TrendDataElement.Etco2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("ETCO2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Etco2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("ETCO2", 2,
                    "Data Flags", DataFlags(TrendDataElement.Etco2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("ETCO2", 3,
                    "Alarming", YesNo(TrendDataElement.Etco2Alarming)));
                // Passes the original units code so that DisplayUnits adds the matching suffix. A
                // multiplier in the channel configuration still takes precedence over multiplyBy.
                displayAttributes.Add(new DisplayAttribute("ETCO2", 4,
                    "Value", 
                     ChannelDisplayValue(displayUnits, TrendDataElement.Etco2Value1, TrendDataElement.Etco2DataFlags, 
                                         TrendDataElement.Co2OriginalDisplayUnits, multiplyBy)));
            }
            // FICO2 reuses the displayUnits and multiplyBy chosen for CO2. These must still hold
            // the CO2 values here, because the NIBP block below overwrites them.
            if (TrendDataElement.Fico2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("FICO2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Fico2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("FICO2", 2,
                    "Data Flags", DataFlags(TrendDataElement.Fico2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("FICO2", 3,
                    "Alarming", YesNo(TrendDataElement.Fico2Alarming)));
                displayAttributes.Add(new DisplayAttribute("FICO2", 4,
                    "Value",
                     ChannelDisplayValue(displayUnits, TrendDataElement.Fico2Value1, TrendDataElement.Fico2DataFlags,
                                         TrendDataElement.Co2OriginalDisplayUnits, multiplyBy)));
                // The Display FICO2 flag row exists only for versions above V6.
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV6)
                    displayAttributes.Add(new DisplayAttribute("FICO2", 5,
                        "Display FICO2", YesNo(TrendDataElement.Fico2Display)));

            }

            // Each NIBP and IBP block below resets this before using it.
            int displayOrder;
            // There is no units row at order 1 and no version check on the time. Every layout
            // handled here carries the NIBP time.
            if (TrendDataElement.NibpChannelState != 1)
            {
                // Same local-time or UTC choice as in the older layout, driven by
                // TdrProperties.UseLocalTime.
                if (TdrProperties.UseLocalTime)
                    displayAttributes.Add(new DisplayAttribute("NIBP", 2,
                        "NIBP Time", TrendDataElement.LocalNibpTime.ToString()));
                else
                    displayAttributes.Add(new DisplayAttribute("NIBP", 2,
                        "NIBP Time", TrendDataElement.UtcNibpTime.ToString() +
                                     " UTC"));
                // Order numbers run as follows: format 3, order 4 skipped, state 5, status 6, the
                // flag and alarm rows 7 to 12, and the values start at 13.
                displayOrder = 3;
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Display Format", NibpDisplayFormat(TrendDataElement.NibpDisplayFormat)));
                displayOrder++; // BP mmHg/kPa not used for V4 format
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Channel State", ChannelStateDisplay(TrendDataElement.NibpChannelState)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Status", NibpStatusDisplay(TrendDataElement)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.NibpSystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.NibpSystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.NibpDiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.NibpDiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.NibpMapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.NibpMapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayUnits = 42; // mmHg display units
                // The unit choice is overwritten here for NIBP. It is keyed on
                // NibpOriginalDisplayUnits equal to 2, and any other code keeps the first id.
                if (TrendDataElement.NibpOriginalDisplayUnits == 2) // kPa 
                    displayUnits = 50; // kPa display units
                // The fallback multiplier is 10 unless the units code is 2, in which case it is 1.
                // With no configured multiplier, a raw 1205 prints as "120.5" in the first case
                // and as "1205.0" in the second.
                multiplyBy = 10;
                if (TrendDataElement.NibpOriginalDisplayUnits == 2) // kPa 
                    multiplyBy = 1; 
                // Only three value rows remain, at 13, 15 and 17. Orders 14, 16 and 18 are not
                // used in this layout.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder,
                    "Systolic", ChannelDisplayValue(displayUnits, TrendDataElement.NibpSystolicValue1,
                         TrendDataElement.NibpSystolicDataFlags, TrendDataElement.NibpOriginalDisplayUnits, multiplyBy)));
                // Diastolic uses the same unit id, fallback and units code as systolic, so all
                // three NIBP values are shown in one unit.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder+2,
                    "Diastolic", ChannelDisplayValue(displayUnits, TrendDataElement.NibpDiastolicValue1,
                         TrendDataElement.NibpDiastolicDataFlags, TrendDataElement.NibpOriginalDisplayUnits, multiplyBy)));
                // Like the two rows above, MAP is scaled by the configured multiplier for
                // displayUnits when one exists, and otherwise by multiplyBy.
                displayAttributes.Add(new DisplayAttribute("NIBP", displayOrder + 4,
                    "MAP", ChannelDisplayValue(displayUnits, TrendDataElement.NibpMapValue1,
                         TrendDataElement.NibpMapDataFlags, TrendDataElement.NibpOriginalDisplayUnits, multiplyBy)));
            }

            // The structure matches NIBP, but there is no status row and no time row. State and
            // source take orders 1 and 2.
            if (TrendDataElement.Ibp1ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("IBP 1", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Ibp1ChannelState)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", 2,
                    "Source", IbpSourceLabel(TrendDataElement.Ibp1SourceLabel, "P1")));
                // Format is at 3, order 4 is skipped, and the flags and alarms fill 5 to 10. The
                // values then land on 11, 13 and 15.
                displayOrder = 3;
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Display Format", IbpDisplayFormat(TrendDataElement.Ibp1DisplayFormat)));
                displayOrder++; // BP mmHg/kPa not used for V4 format
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.Ibp1SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.Ibp1SystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.Ibp1DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.Ibp1DiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.Ibp1MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.Ibp1MapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayUnits = 43;
                // All three IBP channels read the single shared IbpOriginalDisplayUnits. When it
                // equals 2, this channel's own alternative id is selected.
                if (TrendDataElement.IbpOriginalDisplayUnits == 2) // kPa 
                    displayUnits = 18;
                // Same fallback rule as NIBP: 10 unless the units code is 2, in which case it is
                // 1.
                multiplyBy = 10;
                if (TrendDataElement.IbpOriginalDisplayUnits == 2) // kPa 
                    multiplyBy = 1; 
                // Systolic, diastolic and MAP are each taken from Value1 only.
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder,
                    "Systolic", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp1SystolicValue1,
                         TrendDataElement.Ibp1SystolicDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder + 2,
                    "Diastolic", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp1DiastolicValue1,
                         TrendDataElement.Ibp1DiastolicDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
                displayAttributes.Add(new DisplayAttribute("IBP 1", displayOrder + 4,
                    "MAP", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp1MapValue1,
                         TrendDataElement.Ibp1MapDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
            }
            // Mirrors the IBP 1 block for channel 2, with its own alternative unit id.
            if (TrendDataElement.Ibp2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("IBP 2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Ibp2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", 2,
                    "Source", IbpSourceLabel(TrendDataElement.Ibp2SourceLabel, "P2")));
                displayOrder = 3;
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Display Format", IbpDisplayFormat(TrendDataElement.Ibp2DisplayFormat)));
                displayOrder++; // BP mmHg/kPa not used for V4 format
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.Ibp2SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.Ibp2SystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.Ibp2DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.Ibp2DiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.Ibp2MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.Ibp2MapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayUnits = 43;
                // The alternative unit id for channel 2 is chosen here.
                if (TrendDataElement.IbpOriginalDisplayUnits == 2) // kPa 
                    displayUnits = 19;
                multiplyBy = 10;
                if (TrendDataElement.IbpOriginalDisplayUnits == 2) // kPa 
                    multiplyBy = 1; 
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder,
                    "Systolic", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp2SystolicValue1,
                                                        TrendDataElement.Ibp2SystolicDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder + 2,
                    "Diastolic", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp2DiastolicValue1,
                         TrendDataElement.Ibp2DiastolicDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
                displayAttributes.Add(new DisplayAttribute("IBP 2", displayOrder + 4,
                    "MAP", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp2MapValue1,
                         TrendDataElement.Ibp2MapDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
            }
            // Mirrors the IBP 1 block for channel 3, with its own alternative unit id.
            if (TrendDataElement.Ibp3ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("IBP 3", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Ibp3ChannelState)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", 2,
                    "Source", IbpSourceLabel(TrendDataElement.Ibp3SourceLabel, "P3")));
                displayOrder = 3;
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Display Format", IbpDisplayFormat(TrendDataElement.Ibp3DisplayFormat)));
                displayOrder++; // BP mmHg/kPa not used for V4 format
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Systolic Data Flags", DataFlags(TrendDataElement.Ibp3SystolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Systolic Alarming", YesNo(TrendDataElement.Ibp3SystolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Diastolic Data Flags", DataFlags(TrendDataElement.Ibp3DiastolicDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "Diastolic Alarming", YesNo(TrendDataElement.Ibp3DiastolicAlarming)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "MAP Data Flags", DataFlags(TrendDataElement.Ibp3MapDataFlags)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder++,
                    "MAP Alarming", YesNo(TrendDataElement.Ibp3MapAlarming)));
                // Despite the non-transitive implication, the displayOrder values
                // are used and incremented out of this same order.
                displayUnits = 43;
                // The alternative unit id for channel 3 is chosen here.
                if (TrendDataElement.IbpOriginalDisplayUnits == 2) // kPa 
                    displayUnits = 20;
                multiplyBy = 10;
                if (TrendDataElement.IbpOriginalDisplayUnits == 2) // kPa 
                    multiplyBy = 1; 
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder,
                    "Systolic", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp3SystolicValue1,
                                                        TrendDataElement.Ibp3SystolicDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder + 2,
                    "Diastolic", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp3DiastolicValue1,
                         TrendDataElement.Ibp3DiastolicDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
                displayAttributes.Add(new DisplayAttribute("IBP 3", displayOrder + 4,
                    "MAP", ChannelDisplayValue(displayUnits, TrendDataElement.Ibp3MapValue1,
                         TrendDataElement.Ibp3MapDataFlags, TrendDataElement.IbpOriginalDisplayUnits, multiplyBy)));
            }
            // The SpCo, SpMet and SpHb rows are nested inside this block, so they appear only when
            // the SpO2 channel is active.
            if (TrendDataElement.Spo2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("SpO2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Spo2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("SpO2", 2,
                    "Data Flags", DataFlags(TrendDataElement.Spo2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("SpO2", 3,
                    "Alarming", YesNo(TrendDataElement.Spo2Alarming)));
                // Percent units are passed without a fallback, so the four-argument overload uses
                // 1. A raw 97 with no configured multiplier prints as "97.0".
                displayAttributes.Add(new DisplayAttribute("SpO2", 5,
                    "Value", ChannelDisplayValue(DataChannelUnitType.IdSpo2PlethNum, TrendDataElement.Spo2SaturationValue, 
                                                  TrendDataElement.Spo2DataFlags, Definitions.UnitsPercent)));
                // The extra pulse-oximetry groups exist only for versions above V5. Each group
                // starts its own order numbering.
                if (TrendDataElementTdrMapper.DataElementVersion(TrendDataElement.Container) > TdrConstants.TrendDataElement.TrendDataElementV5)
                {
                    displayAttributes.Add(new DisplayAttribute("SpCo", 1,
                        "Monitoring", TrendDataElement.SpCoMonitoring.ToString()));
                    displayAttributes.Add(new DisplayAttribute("SpCo", 2,
                        "Data Flags", DataFlags(TrendDataElement.SpCoDataFlags)));
                    displayAttributes.Add(new DisplayAttribute("SpCo", 3,
                        "Alarming", YesNo(TrendDataElement.SpCoAlarming)));
                    // SpCo uses the default fallback of 1.
                    displayAttributes.Add(new DisplayAttribute("SpCo", 5,
                        "Value", ChannelDisplayValue(DataChannelUnitType.IdSpcoPercent, TrendDataElement.SpCoValue,
                                                      TrendDataElement.SpCoDataFlags, Definitions.UnitsPercent)));
                    displayAttributes.Add(new DisplayAttribute("SpMet", 1,
                        "Monitoring", TrendDataElement.SpMetMonitoring.ToString()));
                    displayAttributes.Add(new DisplayAttribute("SpMet", 2,
                        "Data Flags", DataFlags(TrendDataElement.SpMetDataFlags)));
                    displayAttributes.Add(new DisplayAttribute("SpMet", 3,
                        "Alarming", YesNo(TrendDataElement.SpMetAlarming)));
                    // SpMet alone passes an explicit fallback of 10. With no configured
                    // multiplier, a raw 15 prints as "1.5".
                    displayAttributes.Add(new DisplayAttribute("SpMet", 5,
                        "Value", ChannelDisplayValue(DataChannelUnitType.IdSpmetPercent, TrendDataElement.SpMetValue,
                                                      TrendDataElement.SpMetDataFlags, Definitions.UnitsPercent, 10)));
                    // The SpHb group is ordered alarming, data flags, value at 1 to 3. This
                    // differs from the SpCo and SpMet groups.
                    displayAttributes.Add(new DisplayAttribute("SpHb", 1,
                        "Alarming", YesNo(TrendDataElement.SpHbAlarming)));
                    displayAttributes.Add(new DisplayAttribute("SpHb", 2,
                        "Data Flags", DataFlags(TrendDataElement.SpHbDataFlags)));
                    displayAttributes.Add(new DisplayAttribute("SpHb", 3,
                        "Value", ChannelDisplayValue(DataChannelUnitType.IdSphbPercent, TrendDataElement.SpHbValue,
                                                      TrendDataElement.SpHbDataFlags, Definitions.UnitsPercent)));
                }
            }
            // Same rows and order numbers as the older layout. Only the value row now passes a
            // units code.
            if (TrendDataElement.RespChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Respiration", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.RespChannelState)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 2,
                    "Source", RespSourceLabel(TrendDataElement.RespSourceLabel)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 3,
                    "No Breath Alarm Active", YesNo(TrendDataElement.RespNoBreathAlarmActive)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 5,
                    "Data Flags", DataFlags(TrendDataElement.RespDataFlags)));
                displayAttributes.Add(new DisplayAttribute("Respiration", 6,
                    "Alarming", YesNo(TrendDataElement.RespAlarming)));
                // Uses the unscaled overload with an explicit units code, so the count prints as
                // an integer followed by the suffix for that code.
                displayAttributes.Add(new DisplayAttribute("Respiration", 7,
                    "Value", ChannelDisplayValue(TrendDataElement.RespValue,
                                                       TrendDataElement.RespDataFlags, (ushort)Definitions.UnitsBreathsPerMin)));
            }
            // Same as respiration: the value is unscaled and the beats-per-minute units code is
            // passed for the suffix.
            if (TrendDataElement.HeartRateChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.HeartRateChannelState)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 2,
                    "Source", HeartRateSourceLabel(TrendDataElement.HeartRateSourceLabel)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 3,
                    "Data Flags", DataFlags(TrendDataElement.HeartRateDataFlags)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 4,
                    "Alarming", YesNo(TrendDataElement.HeartRateAlarming)));
                displayAttributes.Add(new DisplayAttribute("Heart Rate", 5,
                    "Value", ChannelDisplayValue(TrendDataElement.HeartRateValue,
                                                       TrendDataElement.HeartRateDataFlags, (ushort)Definitions.UnitsBeatsPerMin)));
            }
            // One temperature channel id is chosen for both probes and the delta.
            ushort dataChannel = DataChannelUnitType.IdTemperatureFNum; // Fahrenheit unless Celsius is the 2nd display choice
            // Celsius is used only when the original display units equal UnitsCentigrade. Every
            // other code keeps Fahrenheit.
            if (TrendDataElement.TemperatureOriginalDisplayUnits == Definitions.UnitsCentigrade)
                dataChannel = DataChannelUnitType.IdTemperatureCNum; // Celsius
            // Only Value1 is shown now. Value2 is ignored in this layout.
            if (TrendDataElement.Temperature1ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Temperature1ChannelState)));
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 2,
                    "Source", TemperatureSourceLabel(TrendDataElement.Temperature1SourceLabel, "T1")));
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 3,
                    "Data Flags", DataFlags(TrendDataElement.Temperature1DataFlags)));
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 4,
                    "Alarming", YesNo(TrendDataElement.Temperature1Alarming)));
                // The fallback is 1 unless the configuration for the chosen channel gives a
                // multiplier. Under a multiplier of 10, a raw 372 reads "37.2".
                displayAttributes.Add(new DisplayAttribute("Temperature 1", 5,
                    "Value", 
                     ChannelDisplayValue(dataChannel, TrendDataElement.Temperature1Value1, TrendDataElement.Temperature1DataFlags,
                                         TrendDataElement.TemperatureOriginalDisplayUnits)));
            }
            // Same as Temperature 1, using the T2 fields and the default source tag "T2".
            if (TrendDataElement.Temperature2ChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.Temperature2ChannelState)));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 2,
                    "Source", TemperatureSourceLabel(TrendDataElement.Temperature2SourceLabel, "T2")));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 3,
                    "Data Flags", DataFlags(TrendDataElement.Temperature2DataFlags)));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 4,
                    "Alarming", YesNo(TrendDataElement.Temperature2Alarming)));
                displayAttributes.Add(new DisplayAttribute("Temperature 2", 5,
                    "Value", 
                     ChannelDisplayValue(dataChannel, TrendDataElement.Temperature2Value1, TrendDataElement.Temperature2DataFlags,
                                         TrendDataElement.TemperatureOriginalDisplayUnits)));
            }
            // As in the older layout, order 2 is left out because the delta has no source.
            if (TrendDataElement.TemperatureDeltaChannelState != 1)
            {
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 1,
                    "Channel State", ChannelStateDisplay(TrendDataElement.TemperatureDeltaChannelState)));
                // Keeps orders 3 to 5, so the delta lines up with the other temperature groups.
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 3,
                    "Data Flags", DataFlags(TrendDataElement.TemperatureDeltaDataFlags)));
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 4,
                    "Alarming", YesNo(TrendDataElement.TemperatureDeltaAlarming)));
                displayAttributes.Add(new DisplayAttribute("Temperature Delta", 5,
                    "Value", 
                     ChannelDisplayValue(dataChannel, TrendDataElement.TemperatureDeltaValue1, TrendDataElement.TemperatureDeltaDataFlags,
                                         TrendDataElement.TemperatureOriginalDisplayUnits)));
            }
            // As with the older builder, a record whose channels are all in state 1 yields only
            // the Trend Data rows.
            return displayAttributes;
        } // End GetDisplayAttributes

        /// <summary>
        /// Codes 0, 1 and 2 map to On, Off and Error. Every other value, including an unset field,
        /// becomes "Invalid" rather than throwing.
        /// </summary>
        public string ChannelStateDisplay(ushort channelState)
        {
            switch (channelState)
            {
                case 0: return "On";
                case 1: return "Off";
                case 2: return "Error";
                default: return "Invalid";
            }
        }

        /// <summary>
        /// Combines the raw status word with three decoded flags. For example, status 18 that is
        /// new and suspect but not in progress gives "0x0012 (Is New, Splat)".
        /// </summary>
        public string NibpStatusDisplay(TrendDataElement trend)
        {
            StringBuilder text = new StringBuilder();
            // The X4 format pads to at least four upper-case hex digits.
            text.Append(string.Format("0x{0:X4} (", trend.NibpStatus));
            // The new/not-new text is always present, so the parenthesised part is never empty.
            text.Append(trend.NibpIsNew ? "Is New" : "Is Not New");
            // Each optional flag adds its own ", " separator, and an absent flag adds nothing.
            text.Append(trend.NibpIsSuspect ? ", Splat" : "");
            text.Append(trend.NibpInProgress ? ", In Progress" : "");
            text.Append(")");
            return text.ToString();
        }

        /// <summary>
        /// Known codes 1 to 3 get named formats. Any other code, such as 7, comes back as "Unknown
        /// (7)", so the raw number stays visible.
        /// </summary>
        public string NibpDisplayFormat(ushort displayFormat)
        {
            // The unknown text is built first and is only replaced by a matching case.
            string format = string.Format("Unknown ({0})", displayFormat);
            switch (displayFormat)
            {
                case 1:
                    format = "BP Format S D M (1)";
                    break;
                case 2:
                    format = "BP Format S D (2)";
                    break;
                case 3:
                    format = "BP Format M S D (3)";
                    break;
            };
            return format;
        }

        /// <summary>
        /// Same mapping as NibpDisplayFormat, plus code 4, which NIBP treats as unknown.
        /// </summary>
        public string IbpDisplayFormat(ushort displayFormat)
        {
            string format = string.Format("Unknown ({0})", displayFormat);
            switch (displayFormat)
            {
                case 1:
                    format = "BP Format S D M (1)";
                    break;
                case 2:
                    format = "BP Format S D (2)";
                    break;
                case 3:
                    format = "BP Format M S D (3)";
                    break;
                // Code 4 is valid only for IBP. The same code sent through NibpDisplayFormat
                // prints "Unknown (4)".
                case 4:
                    format = "BP Format M (4)";
                    break;
            };
            return format;
        }

        /// <summary>
        /// Scaled form with no units code. It passes units 0, so the unit suffix is whatever
        /// DisplayUnits returns for 0.
        /// </summary>
        public string ChannelDisplayValue(ushort dataChannel, short value, byte dataFlags)
        {
            return ChannelDisplayValue(dataChannel, value, dataFlags, 0);
        }

        /// <summary>
        /// Supplies a fallback multiplier of 1 for ordinary channels. For the 0xFFFF channel it
        /// supplies 0xFFFFFFFF, which the five-argument overload rejects, so a caller using 0xFFFF
        /// must call that overload directly with its own multiplier.
        /// </summary>
        public string ChannelDisplayValue(ushort dataChannel, short value, byte dataFlags, ushort units)
        {
            uint defaultValue = dataChannel != 0xFFFF ? 1U : 0xFFFFFFFF;
            return ChannelDisplayValue(dataChannel, value, dataFlags, units, defaultValue);
        }

        /// <summary>
        /// Converts a raw reading to text. Data flag 0 means scale and print; flags 1 to 3 give "",
        /// "---" or "+++"; any other flag value also yields "".
        /// </summary>
        public string ChannelDisplayValue(ushort dataChannel, short value, byte dataFlags, ushort units, uint defaultValue)
        {
            // If the DirectMultiplier data channel is used, a value for defaultValue MUST be supplied
            // Only a programming issue will result in this expression being true
            if (dataChannel == 0xFFFF && defaultValue == 0xFFFFFFFF)
            {
                throw new ApplicationException("Program error: a direct multiplier data channel was selected, but no multipier was supplied");
            }

            // Stays empty for any flag value that no case matches.
            string text = "";
            // The configuration is read from TdrProperties on every call, so the scaling follows
            // whatever configuration is current at that moment.
            Dictionary<ushort, DataChannel> dataChannels = TdrProperties.CurrentDataChannelConfigurations.DataChannels;
            // The flags decide whether the value is printed at all. Off-scale and
            // not-yet-available readings never reach the scaling code.
            switch (dataFlags)
            {
                case 0: // None
                    // Starts at 1, but every path below assigns multiplier before it is used.
                    uint multiplier = 1;
                    // Channel 0xFFFF skips the lookup and always uses the supplied multiplier. An
                    // id that is missing from the configuration also falls back to it.
                    if (dataChannel != 0xFFFF && dataChannels.ContainsKey(dataChannel))
                    {
                        byte scalarType = dataChannels[dataChannel].ScalarType;
                        // A configured channel overrides the caller's multiplier only when its
                        // scalar type is Multiplier. Any other scalar type falls back to
                        // defaultValue.
                        multiplier = scalarType == DataChannel.ScalarTypeMultiplier
                                   ? dataChannels[dataChannel].Scalar
                                   : defaultValue;
                    }
                    else
                    {
                        // Here the fallback is the only source of the multiplier. With the default
                        // of 1, the fraction is always ".0".
                        multiplier = defaultValue;
                    }
                    // Integer division and remainder split the raw reading into whole and
                    // fractional parts. With multiplier 10, a value of 372 prints as "37.2". With
                    // multiplier 1, it prints as "372.0" because the remainder is always 0. The
                    // fraction is zero-padded, so with multiplier 100 a value of 705 prints as
                    // "7.05". The sign is applied once, ahead of the whole part.
                    long absValue = Math.Abs((long)value);
                    // Casting to long before Math.Abs keeps short.MinValue representable. A raw
                    // -32768 with multiplier 10 therefore prints as "-3276.8".
                    string sign = value < 0 ? "-" : "";
                    text = string.Format("{0}{1}.{2} {3}", sign, absValue / multiplier,
                                         (absValue % multiplier).ToString().PadLeft((multiplier - 1).ToString().Length, '0'),
                                         DisplayUnits(units));
                    break;
                case 1: // Value not available yet
                    // A reading that is not available yet is shown as an empty cell, not as zero.
                    text = "";
                    break;
                case 2: // Off scale low
                    text = "---";
                    break;
                case 3: // Off scale high
                    text = "+++";
                    break;
            }
            return text;
        }

        /// <summary>
        /// Unscaled form with units code 0, so the suffix is whatever DisplayUnits gives for 0.
        /// </summary>
        public string ChannelDisplayValue(short value, byte dataFlags)
        {
            return ChannelDisplayValue(value, dataFlags, 0);
        }

        /// <summary>
        /// Prints the raw value as a whole number with no scaling and no configuration lookup.
        /// Flags 1 to 3 and unmatched flags behave as in the scaled overload.
        /// </summary>
        public string ChannelDisplayValue(short value, byte dataFlags, ushort units)
        {
            string text = "";
            switch (dataFlags)
            {
                case 0: // None
                    // No decimal point is added here. A value of 72 prints as "72" followed by a
                    // space and the unit text.
                    text = string.Format("{0} {1}", value, DisplayUnits(units));
                    break;
                case 1: // Value not available yet
                    text = "";
                    break;
                case 2: // Off scale low
                    text = "---";
                    break;
                case 3: // Off scale high
                    text = "+++";
                    break;
            }
            return text;
        }
    }
}
