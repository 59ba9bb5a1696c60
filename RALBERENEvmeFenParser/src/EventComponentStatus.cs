using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Represents a change to hardware component status.</summary>
    [ComVisible(false)]
    internal class EventComponentStatus : Event, IEventComponentStatus
    {
        /// <summary>
        /// Pairs a hardware component with its new status. Both are shown through their enum
        /// descriptions in one localized template.
        /// </summary>
        public EventComponentStatus(int second, int millisecond, Component component, ComponentStatus componentStatus)
            : base(second, millisecond, EventType.ComponentStatus)
        {
            Component = component;
            ComponentStatus = componentStatus;
        }

        /// <summary>
        /// Gets the component identifier indicating the status change.
        /// </summary>
        public Component Component { get; private set; }

        /// <summary>
        /// Gets the new component status.
        /// </summary>
        public ComponentStatus ComponentStatus { get; private set; }
        
        public override string ToString()
        {
            return string.Format(RsManager.EventComponentStatus, EnumUtils.Description(Component), EnumUtils.Description(ComponentStatus));
        }
    }
}
