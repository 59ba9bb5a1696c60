using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Represents either a detected Ecg cable change or a defib cable change event.
    /// The difference between ecg and defib cable change event (this class) is the
    /// type property identifies which.
    /// </summary>
    [ComVisible(false)]
    internal class EventEcgCableId : Event, IEventEcgCableId
    {
        /// <summary>
        /// One class covers both ECG and defib cable changes. The cable type defaults to Ecg and
        /// chooses the localized template.
        /// </summary>
        public EventEcgCableId(int second, int millisecond, EcgCableId ecgCableId, CableType type = CableType.Ecg)
            : base(second, millisecond, EventType.EcgCableId)
        {
            EcgCableId = ecgCableId;
            CableType = type;
        }

        /// <summary>
        /// Gets the Ecg cable identifier.
        /// </summary>
        public EcgCableId EcgCableId { get; private set; }
        
        public CableType CableType { get; private set; }
        
        public override string ToString()
        {
            switch (CableType)
            {
                case CableType.Ecg:
                    return string.Format(RsManager.EventEcgCableId, EnumUtils.Description(EcgCableId));
                case CableType.Defib:
                    return string.Format(RsManager.EventDefibCableId, EnumUtils.Description(EcgCableId));
                // A cable type that is neither Ecg nor Defib shows only the cable id description,
                // without a template.
                default:
                    return EnumUtils.Description(EcgCableId);
            }
        }
    }
}
