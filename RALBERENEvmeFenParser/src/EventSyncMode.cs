/*
 * Records a sync mode change, which can be given either as a bool or as a full SyncState value.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventSyncMode : Event, IEventSyncMode
    {
        public EventSyncMode(int index, int time, bool enabled) : base(index, time, EventType.SyncMode)
        {
            // True maps to Enabled and false maps to Disabled.
            SyncState = enabled ? SyncState.Enabled : SyncState.Disabled;
        }

        public EventSyncMode(int index, int time, SyncState syncState) : base(index, time, EventType.SyncMode)
        {
            SyncState = syncState;
        }

        public SyncState SyncState { get; private set; }

        /// <summary>
        /// This is true only for SyncState.Enabled. Any other state reads false, including states
        /// that only the SyncState constructor can supply.
        /// </summary>
        public bool Enabled => SyncState == SyncState.Enabled;

        public override string ToString()
        {
            return string.Format(Resources.EventSyncMode, SyncState.Description());
        }
    }
}
