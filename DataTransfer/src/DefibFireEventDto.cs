/*
 * Wraps one defibrillator fire event record so it can be moved between XML, a binary record layout
 * and a list of display rows. The record itself is the only stored data, held in DefibFireEvent.
 * Xml, Binary and Tdr are computed from it by mapper classes on every get, and the Xml and Binary
 * setters replace it by parsing. XML tag names and display titles translate through one lazily
 * built static table. Display rows branch on the header's record version: newer records show
 * schedule, error and warning fields with tenth-unit decimals, while the rest show two-phase
 * voltage, energy and time values.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public class DefibFireEventDto : DtoDataRecord
    {
        /// <summary>
        /// Shared by every instance and stays null until TagTitleDictionary is first read.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public DefibFireEvent DefibFireEvent { get; set; }

        public override DomainDataRecord DataRecord
        {
            get { return DefibFireEvent; }
        }

        protected static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                // The table is built once on first use and reused afterwards; Dictionary.Add
                // throws on a repeated key, so each tag may appear only once in this list.
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                    // Keys are XML tag names and values are user-facing titles; GetTitleForTag and
                    // GetTagForTitle both look up through this same table.
                    sTagTitleDictionary.Add("XidCode", "XID Code");
					sTagTitleDictionary.Add("DevEvtCode", "Event Code");
                    sTagTitleDictionary.Add("TreatmentSummary", "Treatment Summary");
                    sTagTitleDictionary.Add("ShockCnt", "Shock Counter");
                    sTagTitleDictionary.Add("InitialCurrent", "Patient Current");
                    sTagTitleDictionary.Add("EnergySel", "Selected Energy Level");
                    sTagTitleDictionary.Add("EnergyDel", "Delivered Energy Level");
                    sTagTitleDictionary.Add("PatientTti", "Patient TTI");
                    sTagTitleDictionary.Add("ChargeTime", "Charge Time");
					sTagTitleDictionary.Add("Phase1StartVoltage","Phase 1 Start Voltage");
					sTagTitleDictionary.Add("Phase1EndVoltage", "Phase 1 End Voltage");
					sTagTitleDictionary.Add("Phase1Energy", "Phase 1 Energy");
					sTagTitleDictionary.Add("Phase1Time", "Phase 1 Time");
					sTagTitleDictionary.Add("Phase2StartVoltage", "Phase 2 Start Voltage");
					sTagTitleDictionary.Add("Phase2EndVoltage", "Phase 2 End Voltage");
					sTagTitleDictionary.Add("Phase2Energy", "Phase 2 Energy");
					sTagTitleDictionary.Add("Phase2Time", "Phase 2 Time");
					sTagTitleDictionary.Add("Schedule", "Schedule");
					sTagTitleDictionary.Add("Errors", "Number of Errors");
					sTagTitleDictionary.Add("Warnings", "Number of Warnings");
                }

                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// Every other constructor chains here; with this one alone DefibFireEvent stays null, and
        /// members that dereference it, such as DisplayName, would throw until a record is
        /// assigned.
        /// </summary>
        public DefibFireEventDto()
        {
        }

        public DefibFireEventDto(DefibFireEvent defibFireEvent)
            : this()
        {
            DefibFireEvent = defibFireEvent;
        }

        public DefibFireEventDto(XElement xe)
            : this()
        {
            // Goes through the Xml setter, which parses the element into a new DefibFireEvent
            // rather than keeping the element.
            Xml = xe;
        }

        public DefibFireEventDto(byte[] buf)
            : this()
        {
            // Goes through the Binary setter, which always parses from offset 0 of the buffer.
            Binary = buf;
        }

        public DefibFireEventDto(byte[] buf, int offset)
            : this()
        {
            // Reads the record starting at offset within a larger buffer, without a separately
            // parsed header.
            DefibFireEvent = DefibFireEventTdrMapper.FromBinary(buf, offset);
        }

        public DefibFireEventDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
			: this()
		{
			// Remembers where the record sits in its source file; the header is parsed by the
			// caller and passed in, so the mapper reads the body at offset.
			FileOffset = fileOffset;
			DefibFireEvent = DefibFireEventTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
		}

        public override string DisplayName
        {
            get { return DefibFireEvent.DisplayName; }
        }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(TagTitleDictionary, title);
        }

        public override byte[] OriginalBinary
        {
            // Forwards to the record, so it throws if no record has been set.
            get { return DefibFireEvent.OriginalBinary; }
            set { DefibFireEvent.OriginalBinary = value; }
        }

        public override XElement Xml
        {
            // Serialized fresh on each read, so edits to the returned element do not change the
            // record; assign it back to apply them.
            get { return DefibFireEventXmlMapper.ToXml(DefibFireEvent, MediaRecord); }
            set { DefibFireEvent = DefibFireEventXmlMapper.FromXml(value, MediaRecord); }
        }

        public override byte[] Binary
        {
            // A new byte array on each read; the setter replaces the whole record rather than
            // patching fields.
            get { return DefibFireEventTdrMapper.ToBinary(DefibFireEvent); }
            set { DefibFireEvent = DefibFireEventTdrMapper.FromBinary(value, 0); }
        }

        public override List<BinaryDescriptor> Tdr
        {
            // Describes the record's binary layout field by field, built from the current record
            // on each read.
            get { return DefibFireEventTdrMapper.GetBinaryDescriptor(DefibFireEvent); }
        }

        public override int TotalByteCount
        {
            // The size is the standard header plus the body of the record's version, as the
            // binary mapper writes it.
            get { return DefibFireEventTdrMapper.TotalByteCount(DefibFireEvent); }
        }

        public override List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                // Each row carries the group name, a position number, a label and a formatted
                // value. Position numbers are not added in ascending order: Patient TTI (8)
                // follows Delivered Energy (9), and in the older branch phase 1 rows take odd
                // numbers 11 to 17 while phase 2 rows take even numbers 12 to 18.
                List<DisplayAttribute> list = new List<DisplayAttribute>();
                list.Add(new DisplayAttribute("Defib Fire Event", 1, "Device Event Code", DefibFireEvent.DeviceEventCode.ToString()));
                // Shows the event type's name followed by the code as eight hex digits, e.g. an
                // XidCode of 255 prints as "(0x000000FF)".
                list.Add(new DisplayAttribute("Defib Fire Event", 2, "XID Code", string.Format("{0} (0x{1:X8})", DefibFireEvent.RecordEventType.DisplayName, DefibFireEvent.XidCode)));
                list.Add(new DisplayAttribute("Defib Fire Event", 3, "Access Level", DefibFireEvent.AccessLevel.ToString()));
                list.Add(new DisplayAttribute("Defib Fire Event", 4, "Treatment Summary", DefibFireEvent.TreatmentSummary.ToString()));
                list.Add(new DisplayAttribute("Defib Fire Event", 5, "Shock Counter", DefibFireEvent.ShockCounter.ToString()));
                if (DefibFireEvent.Header.RecordVersion > 1)
                {
                    // The current is stored in tenths of an ampere and split by integer division
                    // and remainder, e.g. 123 gives "12.3 A"; records not above version 1 get no
                    // row at position 6.
                    list.Add(new DisplayAttribute("Defib Fire Event", 6, "Patient Current", string.Format("{0}.{1} A", DefibFireEvent.InitialCurrent / 10, DefibFireEvent.InitialCurrent % 10)));
                }
                list.Add(new DisplayAttribute("Defib Fire Event", 7, "Selected Energy Level", string.Format("{0} J", DefibFireEvent.SelectedEnergyLevel)));
                if (DefibFireEvent.Header.RecordVersion > 1)
                {
                    list.Add(new DisplayAttribute("Defib Fire Event", 9, "Delivered Energy Level", string.Format("{0}.{1} J", DefibFireEvent.DeliveredEnergyLevel / 10, DefibFireEvent.DeliveredEnergyLevel % 10)));
                }
                else
                {
                    // Records not above version 1 hold whole joules, so no decimal is shown.
                    list.Add(new DisplayAttribute("Defib Fire Event", 9, "Delivered Energy Level", string.Format("{0} J", DefibFireEvent.DeliveredEnergyLevel)));
                }
                if (DefibFireEvent.Header.RecordVersion > 1)
                {
                    list.Add(new DisplayAttribute("Defib Fire Event", 8, "Patient TTI", string.Format("{0}.{1} Ω", DefibFireEvent.PatientTti / 10, DefibFireEvent.PatientTti % 10)));
                }
                else
                {
                    list.Add(new DisplayAttribute("Defib Fire Event", 8, "Patient TTI", string.Format("{0} Ω", DefibFireEvent.PatientTti)));
                }
                if (DefibFireEvent.Header.RecordVersion > 1)
                {
                    list.Add(new DisplayAttribute("Defib Fire Event", 10, "Charge Time", string.Format("{0}.{1} s", DefibFireEvent.ChargeTime / 10, DefibFireEvent.ChargeTime % 10)));
                }
                else
                {
                    // Older records keep charge time in a separate ChargeTime_v1 field in whole
                    // seconds.
                    list.Add(new DisplayAttribute("Defib Fire Event", 10, "Charge Time", string.Format("{0} s", DefibFireEvent.ChargeTime_v1)));
                }
                if (DefibFireEvent.Header.RecordVersion > 1)
                {
                    // Newer records reuse positions 11 to 18 for schedule, error and warning rows,
                    // in place of the phase values shown for older records.
                    list.Add(new DisplayAttribute("Defib Fire Event", 11, "Schedule", DefibFireEvent.Schedule.ToString()));
                    list.Add(new DisplayAttribute("Defib Fire Event", 13, "Number of Errors", DefibFireEvent.NumErrors.ToString()));
                    list.Add(new DisplayAttribute("Defib Fire Event", 15, "Error 1", DefibFireEvent.Error1.ToString()));
                    list.Add(new DisplayAttribute("Defib Fire Event", 17, "Error 2", DefibFireEvent.Error2.ToString()));
                    list.Add(new DisplayAttribute("Defib Fire Event", 14, "Number of Warnings", DefibFireEvent.NumWarnings.ToString()));
                    list.Add(new DisplayAttribute("Defib Fire Event", 16, "Warning 1", DefibFireEvent.Warning1.ToString()));
                    list.Add(new DisplayAttribute("Defib Fire Event", 18, "Warning 2", DefibFireEvent.Warning2.ToString()));
                }
                else
                {
                    // Phase values are stored in tenths and divided as floats, then shown with one
                    // decimal place, e.g. 1234 gives "123.4 V".
                    list.Add(new DisplayAttribute("Defib Fire Event", 11, "Phase 1 Start Voltage", string.Format("{0:F1} V", DefibFireEvent.Phase1StartVoltage / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 13, "Phase 1 End Voltage", string.Format("{0:F1} V", DefibFireEvent.Phase1EndVoltage / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 15, "Phase 1 Energy", string.Format("{0:F1} J", DefibFireEvent.Phase1Energy / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 17, "Phase 1 Time", string.Format("{0:F1} ms", DefibFireEvent.Phase1Time / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 12, "Phase 2 Start Voltage", string.Format("{0:F1} V", DefibFireEvent.Phase2StartVoltage / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 14, "Phase 2 End Voltage", string.Format("{0:F1} V", DefibFireEvent.Phase2EndVoltage / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 16, "Phase 2 Energy", string.Format("{0:F1} J", DefibFireEvent.Phase2Energy / 10.0f)));
                    list.Add(new DisplayAttribute("Defib Fire Event", 18, "Phase 2 Time", string.Format("{0:F1} ms", DefibFireEvent.Phase2Time / 10.0f)));
                }
                // A new list is built on every read, so callers may change it without affecting
                // the record.
                return list;
            }
        }
    }
}
