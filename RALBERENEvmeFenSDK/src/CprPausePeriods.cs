/*
 * Keeps pause periods in a list, answers whether a time offset falls inside any of them and totals
 * pause time per reason. The IData overload of Includes converts its value to a TimeSpan and
 * passes it to the TimeSpan overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    public class CprPausePeriods : List<ICprPausePeriod>, ICprPausePeriods
    {
        public CprPausePeriods()
        {
        }

        public bool Includes(TimeSpan value)
        {
            // An empty list gives false, and the search stops at the first period that contains
            // the value.
            return this.Any(period => period.Includes(value));
        }

        public bool Includes(IData value)
        {
            return Includes(value.AsTimeSpan);
        }

        public void AddPeriods(IEnumerable<ICprPausePeriod> periods)
        {
            AddRange(periods);
        }

        public static Dictionary<string, TimeSpan> GroupByPauseReasons(ICprPausePeriods pausePeriods)
        {
            // A null collection counts as empty and null entries are skipped. For Other, the
            // free-text reason is the key, or the enum description when it is null. Lengths under
            // one key are summed: two Other periods of 30s and 45s with reason "X" give X → 75s.
            return (pausePeriods ?? new CprPausePeriods())
                  .Where(q => q != null)
                  .Select(q => new
                               {
                                       Description = q.Reason == CprPauseReason.Other ? (q.OtherReason ?? q.Reason.Description()) : q.Reason.Description(),
                                       q.Length,
                               })
                  .GroupBy(q => q.Description)
                  .Select(g => new
                               {
                                       Reason = g.Key,
                                       Length = g.Aggregate(TimeSpan.Zero, (current, pausePeriod) => current.Add(pausePeriod.Length)),
                               })
                  .ToDictionary(q => q.Reason, q => q.Length);
        }
    }
}
