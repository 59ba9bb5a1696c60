using System;

namespace Domain {
    /// <summary>
    /// Lead data class that describes all the leads sent withing a 12-lead report
    /// </summary>
    public class LeadData : DomainBase {
        #region Class Properties
        /// <summary>
        /// Gets or sets the lead status for this 12-lead
        /// </summary>
        public UInt16 LeadStatus {
            // None of these members carry RequiredMember or OptionalMember, so a direct Compare of
            // LeadData finds nothing to compare and reports unequal.
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead i
        /// </summary>
        public Int16 LeadI {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead ii
        /// </summary>
        public Int16 LeadII {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead v1
        /// </summary>
        public Int16 LeadV1 {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead v2
        /// </summary>
        public Int16 LeadV2 {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead v3
        /// </summary>
        public Int16 LeadV3 {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead v4
        /// </summary>
        public Int16 LeadV4 {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead v5
        /// </summary>
        public Int16 LeadV5 {
            get; set;
        }

        /// <summary>
        /// Gets or sets the vaule of lead v6
        /// </summary>
        public Int16 LeadV6 {
            get; set;
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="LeadData"/> class
        /// </summary>
        /// <param name="container">The Event Record that this event object belongs to</param>
        public LeadData(DomainDataRecord container) {
            // The container is the record this lead data belongs to.
            this.Container = container;
        }
        #endregion
    }
}
