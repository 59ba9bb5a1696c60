/*
 * Base for items stamped with a second and a millisecond. Equality and the hash code compare the
 * two fields directly, while ordering compares the TimeSpan they form. A millisecond value of 1000
 * or more therefore changes the order position without changing equality.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class Data : IComparable<IData>, IEquatable<IData>, IData
    {
        protected Data(int second, int millisecond)
        {
            Second = second;
            Millisecond = millisecond;
        }

        public bool Equals(IData other)
        {
            return Second == other.Second && Millisecond == other.Millisecond;
        }

        public TimeSpan AsTimeSpan
        {
            get { return (TimeSpan) this; }
        }

        public int Second { get; private set; }

        public int Millisecond { get; private set; }

        /// <summary>
        /// Second 1 with millisecond 1500 compares equal to second 2 with millisecond 500, yet
        /// Equals returns false for the pair.
        /// </summary>
        public int CompareTo(IData other)
        {
            return AsTimeSpan.CompareTo(other.AsTimeSpan);
        }

        public override int GetHashCode()
        {
            return (Second * 397) ^ Millisecond;
        }

        /// <summary>
        /// The static object.Equals treats two nulls as equal and a single null as unequal before
        /// calling the override.
        /// </summary>
        public static bool operator ==(Data left, Data right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Data left, Data right)
        {
            return !Equals(left, right);
        }

        public static explicit operator TimeSpan(Data data)
        {
            // Milliseconds carry into seconds here: (1, 1500) gives 2.5 seconds.
            return new TimeSpan(0, 0, 0, data.Second, data.Millisecond);
        }

        public override bool Equals(object other)
        {
            return other is IData && Equals((IData) other);
        }
    }
}
