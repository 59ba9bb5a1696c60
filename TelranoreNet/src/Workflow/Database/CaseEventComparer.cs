/*
 * Orders case events for sorting. Nulls come first, then events are ordered by AddedTime, falling
 * back to CreatedTime when it is null, then by ItemOrder, then by ServerId.
 */
using System.Collections.Generic;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Workflow.Database
{
    public class CaseEventComparer : IComparer<CaseEvent>
    {
        public int Compare(CaseEvent x, CaseEvent y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            if (x == null)
            {
                return -1;
            }

            // default comparison by date
            var dateCompare = System.DateTime.Compare(x.AddedTime ?? x.CreatedTime, y.AddedTime ?? y.CreatedTime);
            // Example: x with no AddedTime and CreatedTime 09:00 ties with y whose AddedTime is
            // 09:00. ItemOrder 1 against 2 then decides, so x sorts first.
            if (dateCompare != 0)
            {
                return dateCompare;
            }

            // if times are equal, then compare by index
            var indexCompare = (x.ItemOrder).CompareTo(y.ItemOrder);
            if (indexCompare != 0)
            {
                return indexCompare;
            }

            // then compare by database ids
            return (x.ServerId).CompareTo(y.ServerId);
        }
    }
}
