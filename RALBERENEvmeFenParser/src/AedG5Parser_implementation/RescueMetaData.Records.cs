/*
 * Defines nine annotation record kinds. Each is a RescueMetaData subclass that adds only a label
 * string and reports it through the overridden AnnotationName. Every kind has a parameterless
 * constructor, which XmlSerializer requires, and a constructor that passes the hidden count and
 * raw data to the base. All but the rhythm record also have an overload that hands a list of
 * generic sub-annotation info to the base. Because AnnotationName is marked XmlIgnore, the label
 * reaches serialized output through its public field.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    // Miscellaneous subrecord (also can have no payload)
    internal class RescueOthersRecord : RescueMetaData
    {
        /// <summary>
        /// This is a public field, so XmlSerializer writes it. It is the only state this class
        /// adds, and AnnotationName returns it unchanged.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescueOthersRecord()
        {
        }

        /// <summary>
        /// The generic sub-annotation list goes straight to the base constructor, and only the
        /// label is kept here.
        /// </summary>
        public RescueOthersRecord(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        /// <summary>
        /// This matches the overload above, except that the base is built without a generic
        /// sub-annotation list.
        /// </summary>
        public RescueOthersRecord(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        /// <summary>
        /// XmlIgnore keeps the computed name out of serialized output, so the label is not written
        /// twice.
        /// </summary>
        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    // PACE pulse detect subrecord
    internal class RescuePacePulseDetectRecord : RescueMetaData
    {
        /// <summary>
        /// This follows the same pattern as the miscellaneous record: the label is its only added
        /// state.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescuePacePulseDetectRecord()
        {
        }

        public RescuePacePulseDetectRecord(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescuePacePulseDetectRecord(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    // Pads status
    internal class RescuePadsStatusRecord : RescueMetaData
    {
        /// <summary>
        /// This label is serialized as a field and returned by AnnotationName.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescuePadsStatusRecord()
        {
        }

        public RescuePadsStatusRecord(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescuePadsStatusRecord(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    // Prompts done subrecord
    internal class RescuePromptsDoneRecord : RescueMetaData
    {
        /// <summary>
        /// Each record class declares its own label field; none is shared through the base.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescuePromptsDoneRecord()
        {
        }

        public RescuePromptsDoneRecord(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescuePromptsDoneRecord(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    // Prompts started subrecord
    internal class RescuePromptStartedRecord : RescueMetaData
    {
        /// <summary>
        /// This label is set by both constructor forms.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescuePromptStartedRecord()
        {
        }

        public RescuePromptStartedRecord(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescuePromptStartedRecord(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    // QRS detection record
    internal class RescueQRSDetectionRecord_New : RescueMetaData
    {
        /// <summary>
        /// The _New class keeps the same two constructor forms as the other records.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescueQRSDetectionRecord_New()
        {
        }

        public RescueQRSDetectionRecord_New(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescueQRSDetectionRecord_New(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    // Rhythm record
    internal class RescueRhythmRecord : RescueMetaData
    {
        /// <summary>
        /// The field is named RhythmType rather than AnnotationType, so XmlSerializer writes the
        /// label under that element name by default.
        /// </summary>
        public string RhythmType;

        // Default constructor
        public RescueRhythmRecord()
        {
        }

        /// <summary>
        /// The parameter is named annType but fills RhythmType. There is no overload taking a
        /// generic sub-annotation list, so this record always calls the two-argument base
        /// constructor.
        /// </summary>
        public RescueRhythmRecord(int hiddenCount, AEDRescueData rawData, string annType)
            :base(hiddenCount, rawData)
        {
            RhythmType = annType;
        }


        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return RhythmType;
            }
        }
    }

    // Rhythm analysis submenu
    internal class RescueSubAnnotation : RescueMetaData
    {
        /// <summary>
        /// This label is what AnnotationName reports for this sub-annotation.
        /// </summary>
        public string AnnotationType;

        // Default constructor
        public RescueSubAnnotation()
        {
        }

        public RescueSubAnnotation(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescueSubAnnotation(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }

    /// <summary>
    /// This time stamp record follows the same pattern, with its label held in AnnotationType.
    /// </summary>
    internal class RescueTimeStampRecord : RescueMetaData
    {
        public string AnnotationType;

        // Default constructor
        public RescueTimeStampRecord()
        {
        }

        public RescueTimeStampRecord(int hiddenCount, AEDRescueData rawData, string annType, List<GenericSubAnn_SubInfo> genericSubAnnsList)
            :base(hiddenCount, rawData, genericSubAnnsList)
        {
            AnnotationType = annType;
        }
        public RescueTimeStampRecord(int hiddenCount, AEDRescueData rawData, string annType)
            : base(hiddenCount, rawData)
        {
            AnnotationType = annType;
        }

        [XmlIgnore]
        public override string AnnotationName
        {
            get
            {
                return AnnotationType;
            }
        }
    }
}
