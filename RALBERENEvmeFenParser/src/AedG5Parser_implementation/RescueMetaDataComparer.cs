// Written for this build: the comparer was missing; the AED G5 parser sorts a rescue's events
// with it before turning them into events and vitals.
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    /// <summary>
    /// Orders rescue records by their time in the rescue.
    /// </summary>
    internal class RescueMetaDataComparer : IComparer<RescueMetaData>
    {
        public int Compare(RescueMetaData x, RescueMetaData y)
        {
            return x.ElapsedTime.CompareTo(y.ElapsedTime);
        }
    }
}
