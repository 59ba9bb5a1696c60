namespace Domain {
    /// <summary>
    /// Wave configuration class containing scale information for a Wave
    /// </summary>
    public class TraceConfigurationData : DomainBase {
        /// <summary>
        /// Gets or sets DataChannelUnitType
        /// </summary>
        [RequiredMember]
        public ushort DataChannelUnitType { get; set; }

        /// <summary>
        /// Gets or sets DisplayScaleLow
        /// </summary>
        [RequiredMember]
        public short DisplayScaleLow { get; set; }

        /// <summary>
        /// Gets or sets DisplayScaleHigh
        /// </summary>
        [RequiredMember]
        public short DisplayScaleHigh { get; set; }

        /// <summary>
        /// Gets or sets the Padding
        /// </summary>
        public ushort Padding { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceConfigurationData"/> class
        /// </summary>
        /// <param name="container">The Event Record that this event object belongs to</param>
        public TraceConfigurationData(DomainDataRecord container) {
            // The container is the record that owns this configuration.
            this.Container = container;
        }
    }
}
