/*
 * Record (version 1) of ten required numeric fields: a 32-bit state, seven 16-bit codes and
 * readings, and two single-byte pacer values.
 */
namespace Domain
{
    public class DefibEvent : DomainDataRecord
    {
        public const ushort CurrentRecordVersion = 1;

        public DefibEvent()
        {
        }

        [RequiredMember]
        public uint State { get; set; }
        
        [RequiredMember]
        public ushort NotificationCode { get; set; }
        
        [RequiredMember]
        public ushort StatusCode { get; set; }
        
        [RequiredMember]
        public ushort CurrentEnergy { get; set; }
        
        [RequiredMember]
        public ushort SelectedEnergy { get; set; }
        
        [RequiredMember]
        public ushort ModeFlags { get; set; }
        
        [RequiredMember]
        public ushort PaddleType { get; set; }
        
        /// <summary>
        /// PacerRate and PacerCurrent are bytes, so they hold only 0 to 255, unlike the 16-bit
        /// fields beside them.
        /// </summary>
        [RequiredMember]
        public byte PacerRate { get; set; }
        
        [RequiredMember]
        public byte PacerCurrent { get; set; }
        
        [RequiredMember]
        public ushort Impedance { get; set; }
    }
}
