/*
 * Wraps one AnnotationAlarm domain record so it can move between binary, XML and display form.
 * Every constructor chains to the parameterless one, then fills the single AnnotationAlarm
 * property, either directly or by running the TDR or XML mapper on its input. Binary, Xml, Tdr,
 * TotalByteCount and the display members are computed from that property on each read, and the Xml
 * and Binary setters replace it. Tag and title lookups use one static dictionary built on first
 * use. DisplayAttributes turns the scaled alarm values into text through AlarmDisplay.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /* Annotation Alarm record DTO */
    public class AnnotationAlarmDto : DtoDataRecord
    {
        /// <summary>
        /// Built on first use and shared by all instances.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        /// <summary>
        /// It is declared new static, so it hides the base member of the same name. Code in the
        /// base class still binds to its own member, which is why GetTitleForTag and GetTagForTitle
        /// pass this dictionary in explicitly.
        /// </summary>
        protected new static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (AnnotationAlarmDto.sTagTitleDictionary == null)
                {
                    // Dictionary.Add throws on a repeated key, so every tag added below must be
                    // unique. A title may equal its tag, as for Value and Units.
                    AnnotationAlarmDto.sTagTitleDictionary = new Dictionary<string, string>();
                    AnnotationAlarmDto.sTagTitleDictionary.Add("XidCode", "XID Code");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("DevEvtCode", "Device Event Code");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("TreatmentSummary", "Treatment Summary");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("Value", "Value");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("HighLimVal", "Upper Alarm Limit");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("LowLimVal", "Lower Alarm Limit");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("ScaleFactor", "Scale Factor");
                    AnnotationAlarmDto.sTagTitleDictionary.Add("Units", "Units");
                }
                return AnnotationAlarmDto.sTagTitleDictionary;
            }
        }

        public AnnotationAlarmDto()
            : base()
        {
        }

        /// <summary>
        /// Keeps the passed reference as it is. A later write through the Xml or Binary setter
        /// replaces that reference with the mapper's result.
        /// </summary>
        public AnnotationAlarmDto(AnnotationAlarm annotationAlarm)
            : this()
        {
            AnnotationAlarm = annotationAlarm;
        }

        /// <summary>
        /// No MediaRecord is passed here, so the Xml setter parses with whatever MediaRecord holds
        /// once the base constructor has run.
        /// </summary>
        public AnnotationAlarmDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        /// <summary>
        /// Goes through the Binary setter, which always parses from offset 0. When the record
        /// starts later in the buffer, use the overload that takes an offset.
        /// </summary>
        public AnnotationAlarmDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public AnnotationAlarmDto(byte[] buf, int offset)
            : this()
        {
            AnnotationAlarm = AnnotationAlarmTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// The header is parsed by the caller, and FileOffset keeps where the record was found in
        /// the file.
        /// </summary>
        public AnnotationAlarmDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            // fileOffset is only stored and plays no part in parsing, which reads buf from offset.
            // mediaRecord goes to the mapper and is not assigned to this object's MediaRecord
            // property here.
            FileOffset = fileOffset;
            AnnotationAlarm = AnnotationAlarmTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        /// <summary>
        /// This is the only state the class keeps. DisplayName, OriginalBinary and
        /// DisplayAttributes dereference it directly, so they throw NullReferenceException while it
        /// is null, as it is after the parameterless constructor.
        /// </summary>
        public AnnotationAlarm AnnotationAlarm
        {
            get;
            set;
        }

        /// <summary>
        /// Hands out the same record object, typed as the base domain record.
        /// </summary>
        public override DomainDataRecord DataRecord
        {
            get { return AnnotationAlarm; }
        }

        public override string DisplayName
        {
            get
            {
                return AnnotationAlarm.DisplayName;
            }
        }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(AnnotationAlarmDto.TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(AnnotationAlarmDto.TagTitleDictionary, title);
        }

        /// <summary>
        /// Reads and writes the record's own stored bytes. This class keeps no separate copy.
        /// </summary>
        public override byte[] OriginalBinary
        {
            get
            {
                return AnnotationAlarm.OriginalBinary;
            }
            set
            {
                AnnotationAlarm.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                // Calls the mapper on every read with the current MediaRecord. Nothing is cached,
                // so a change to the record shows in the next read.
                return AnnotationAlarmXmlMapper.ToXml(AnnotationAlarm, MediaRecord);
            }
            set
            {
                // Replaces the whole record with one built from the element.
                AnnotationAlarm = AnnotationAlarmXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                // Serialized anew on every read, so the bytes reflect the current record rather
                // than any bytes it was loaded from.
                return AnnotationAlarmTdrMapper.ToBinary(AnnotationAlarm);
            }
            set
            {
                // Parses from offset 0, which makes this setter do the same as the byte[]
                // constructor.
                AnnotationAlarm = AnnotationAlarmTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            // Recomputed from the current record on each read.
            get { return AnnotationAlarmTdrMapper.GetBinaryDescriptor(AnnotationAlarm); }
        }

        /// <summary>
        /// The standard header size is added here because AnnotationAlarmTdrMapper.ByteCount is
        /// taken to cover the body only.
        /// </summary>
        public override int TotalByteCount
        {
            get
            {
                return StandardHeaderTdrMapper.TotalByteCount() + AnnotationAlarmTdrMapper.ByteCount(AnnotationAlarm);
            }
        }

        public override List<DataTransfer.DisplayAttribute> DisplayAttributes
        {
            get
            {
                // A new list is built on every read, so a caller's changes to it never reach the
                // record.
                List<DataTransfer.DisplayAttribute> lRet = new List<DataTransfer.DisplayAttribute>();
                // Display positions skip 6, and Device Event Code comes before XID Code, unlike
                // the order of the tag dictionary.
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 1, "Device Event Code", AnnotationAlarm.DeviceEventCode.ToString()));
                // Shows the event type's display name followed by the code as eight uppercase hex
                // digits. An XidCode of 255 reads "<name> (0x000000FF)".
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 2, "XID Code", string.Format("{0} (0x{1:X8})", AnnotationAlarm.RecordEventType.DisplayName, AnnotationAlarm.XidCode)));
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 3, "Access Level", AnnotationAlarm.AccessLevel.ToString()));
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 4, "Treatment Summary", AnnotationAlarm.TreatmentSummary.ToString()));
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 5, "Value", AlarmDisplay(AnnotationAlarm.Value)));
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 7, "Upper Alarm Limit", AlarmDisplay(AnnotationAlarm.UpperAlarmLimit)));
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 8, "Lower Alarm Limit", AlarmDisplay(AnnotationAlarm.LowerAlarmLimit)));
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 9, "Scale Factor", AnnotationAlarm.ScaleFactor.ToString()));
                // Units is cast to ushort for DisplayUnits. AlarmDisplay makes the same call to
                // add units after each alarm value.
                lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 10, "Units", DisplayUnits((ushort)AnnotationAlarm.Units)));
                // Source Label appears only from record version 2 on.
                if (AnnotationAlarm.Header.RecordVersion > 1)
                {
                    // SourceLabel is read only inside this branch, so a version 1 record never
                    // touches it.
                    lRet.Add(new DataTransfer.DisplayAttribute("Annotation Alarm", 11, "Source Label", AnnotationAlarm.SourceLabel.ToString()));
                }
                return lRet;
            }
        }

        /// <summary>
        /// Shows a scaled integer as whole and fractional parts. With ScaleFactor 10, 253 shows as
        /// "25.3". A ScaleFactor of 0 or below shows the raw value.
        /// </summary>
        private string AlarmDisplay(short alarmNumber)
        {
            // Integer division truncates toward zero: with ScaleFactor 10, 253 gives 25 and -5
            // gives 0.
            short wholeNumber = AnnotationAlarm.ScaleFactor > 0 ? (short)(alarmNumber / AnnotationAlarm.ScaleFactor) : alarmNumber;
            // The remainder is zero padded to the digits of the scale. With ScaleFactor 100, 1205 shows as
            // "12.05". A negative value carries its sign in front, for
            // example -25 with factor 10 shows "-2.5". ScaleFactor 1 prints no fraction.
            string value = AnnotationAlarm.ScaleFactor > 1 ? "." + Math.Abs(alarmNumber % AnnotationAlarm.ScaleFactor).ToString().PadLeft((AnnotationAlarm.ScaleFactor - 1).ToString().Length, '0') : "";
            // The sign is kept apart from the whole part because truncation loses it when the
            // whole part is 0. For -5 with factor 10 the whole part is 0, the fraction ".5" and
            // the sign "-", which shows as "-0.5".
            string sign = AnnotationAlarm.ScaleFactor > 1 && alarmNumber < 0 ? "-" : "";
            // With ScaleFactor 1000, 5 gives whole part 0 and a remainder padded to the three
            // digits of "999", which shows as "0.005". With ScaleFactor 1 there is neither
            // fraction nor sign string, so -7 prints as -7 from wholeNumber itself. The units text
            // follows after a space.
            return string.Format("{0}{1}{2} {3}", sign, sign.Length > 0 ? Math.Abs((int)wholeNumber) : wholeNumber, value, DisplayUnits((ushort)AnnotationAlarm.Units));
        }
    }
}
