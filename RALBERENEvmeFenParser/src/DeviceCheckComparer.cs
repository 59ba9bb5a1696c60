/*
 * Sorts device check records by creation time, earliest first, and breaks ties between equal times
 * by sequence number.
 */
using System;
using System.Collections.Generic;
using RALBEREN.EvmeFen.License;

namespace RALBEREN.EvmeFen.Parser
{
    class DeviceCheckComparer : IComparer<IDeviceCheckRecord>
    {
        public DeviceCheckComparer()
        {
        }

        public int Compare(IDeviceCheckRecord r1, IDeviceCheckRecord r2)
        {
            // The same instance compares as 0 right away, without reading its times.
            if (object.ReferenceEquals(r1, r2))
                return 0;

            TimeSpan compareTime = r1.RecordCreationTime - r2.RecordCreationTime;
            int retVal = 0;

            // Equal creation times fall back to sequence numbers; for example, sequence 5 against
            // 3 returns 1.
            if (0 == compareTime.TotalMilliseconds)
            {
                if (r1.SequenceNumber > r2.SequenceNumber)
                    retVal = 1;
                else if (r1.SequenceNumber == r2.SequenceNumber)
                    retVal = 0;
                else
                    retVal = -1;
            }
            else if (compareTime.TotalMilliseconds > 0)
                retVal = 1;
            else
                retVal = -1;

            return retVal;
        }
    }
}
