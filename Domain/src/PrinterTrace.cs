namespace Domain
{
    /// <summary>
    /// This data collection is the printer trace
    /// </summary>
    /// <remarks>
    /// Added to allow information from the printer to be tied to what is happening in SM
    /// </remarks>
    public class PrinterTrace : DomainDataRecord
    {
        /// <summary>
        /// The version of this collection
        /// </summary>
        public const ushort CurrentRecordVersion = 1;

        #region Generated - Data Members

        /// <summary>
        /// The print status as reported by the property of the same name
        /// </summary>
        [RequiredMember]
        public uint PrinterFunction { get; set; }

        /// <summary>
        /// The value of the front panel switches
        /// </summary>
        [RequiredMember]
        public uint Front { get; set; }

        /// <summary>
        /// The value of the Defib buttons / extender resistor
        /// </summary>
        [RequiredMember]
        public uint Back { get; set; }

        /// <summary>
        /// Extra 32 bit value for future expansion
        /// </summary>
        [RequiredMember]
        public uint Spare1 { get; set; }

        /// <summary>
        /// Data collection related to the printer
        /// </summary>
        [RequiredMember]
        public uint[] Data { get; set; }

        #endregion

        /// <summary>
        /// For default instantiation
        /// </summary>
        public PrinterTrace()
        {
            // allocate the data
            Data = new uint[13];
        }
    }
}
