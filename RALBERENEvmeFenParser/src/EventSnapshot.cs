/*
 * Records a snapshot event of a given SnapshotType. The constructor stores the type once, and
 * ToString inserts its Description() text into the EventSnapshot resource format string.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventSnapshot : Event, IEventSnapshot
    {
        public EventSnapshot(int index, int time, SnapshotType snapshotType) : base(index, time, EventType.Snapshot)
        {
            SnapshotType = snapshotType;
        }

        public SnapshotType SnapshotType { get; private set; }

        public override string ToString()
        {
            return string.Format(Resources.EventSnapshot, SnapshotType.Description());
        }
    }
}
