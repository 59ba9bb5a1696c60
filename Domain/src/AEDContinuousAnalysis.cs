using System;

namespace Domain {
    /// <summary>
    /// Object that represents the data portion for continuous analysis
    /// </summary>
    public class AEDContinuousAnalysis : DomainDataRecord {
        /// <summary>
        /// Version number for this DomainRecord
        /// </summary>
        public const UInt16 CurrentRecordVersion = 1;

        /// <summary>
        /// Number of segments, always 1 for AEDContinuousAnalysis
        /// </summary>
        public const int NumberOfSegments = 1;

        private AEDSegmentDataElement[] mSegments;

        /// <summary>
        /// Gets the segment data
        /// </summary>
        [RequiredMember]
        public AEDSegmentDataElement[] Segments { get { return this.mSegments; }}

        /// <summary>
        /// Gets or sets the analysis data
        /// </summary>
        [RequiredMember]
        public AEDAnalysisResultDataElement AnalysisResult { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AEDContinuousAnalysis"/> class
        /// </summary>
        public AEDContinuousAnalysis() {
            // The array is created with one slot but the element stays null until a reader assigns
            // it. Compare only handles it as a DomainBase array once that element is set.
            this.mSegments = new AEDSegmentDataElement[NumberOfSegments];
        }
    }
}
