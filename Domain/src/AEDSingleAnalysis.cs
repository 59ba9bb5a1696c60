using System;

namespace Domain {
    /// <summary>
    /// Object that represents the data portion for a single analysis
    /// </summary>
    public class AEDSingleAnalysis : DomainDataRecord {
        /// <summary>
        /// Version number for this DomainRecord
        /// </summary>
        public const UInt16 CurrentRecordVersion = 1;

        /// <summary>
        /// Number of segments, always 3 for AEDSingleAnalysis
        /// </summary>
        public const int NumberOfSegments = 3;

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
        /// Initializes a new instance of the <see cref="AEDSingleAnalysis"/> class
        /// </summary>
        public AEDSingleAnalysis() {
            this.mSegments = new AEDSegmentDataElement[NumberOfSegments];
        }
    }
}
