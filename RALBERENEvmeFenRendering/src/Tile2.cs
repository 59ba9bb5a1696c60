/*
 * Holds one rendered waveform image together with the clock time it starts at and the length of
 * time it covers. Equality and ordering look only at the timing, never at the image. Two tiles
 * with different pictures but the same start and span are therefore equal, and sorting orders
 * tiles by start time.
 */
using System;
using System.Drawing;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A tile of the Waveform based on the Span, contain the image and mark timing
    /// information
    /// </summary>
    internal sealed class Tile2 : IEquatable<ITile>, IComparable<ITile>, ITile, ICloneable
    {
        internal readonly Image tileImage;

        internal readonly DateTime startTime = DateTime.MinValue;
        /// <summary>
        /// The constructor always assigns these fields, replacing the MinValue initializers.
        /// </summary>
        internal readonly TimeSpan duration = TimeSpan.MinValue;

        internal Tile2(Image image, DateTime min, TimeSpan span)
        {
            this.tileImage = image;
            this.startTime = min;
            this.duration = span;
        }

        public Image Image
        {
            get
            {
                return this.tileImage;
            }
        }

        public DateTime Min
        {
            get
            {
                return this.startTime;
            }
        }

        public TimeSpan Span
        {
            get
            {
                return this.duration;
            }
        }

        public bool Equals(ITile other)
        {
            return other != null && this.startTime.Equals(other.Min) && this.duration.Equals(other.Span);
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is ITile && this.Equals(obj as ITile);
        }

        public override int GetHashCode()
        {
            // Hashing only the start time stays consistent with Equals, because equal tiles always
            // share a start.
            return this.startTime.GetHashCode();
        }

        public static bool operator ==(Tile2 lhs, Tile2 rhs)
        {
            // Two null references are equal, and a null left side never equals a non-null right
            // side.
            return (object)lhs == null && (object)rhs == null ||
                (object)lhs != null && lhs.Equals(rhs as ITile);
        }

        public static bool operator !=(Tile2 lhs, Tile2 rhs)
        {
            return (object)lhs == null && (object)rhs != null ||
                (object)lhs != null && !lhs.Equals(rhs as ITile);
        }

        public int CompareTo(ITile other)
        {
            return this.startTime.CompareTo(other.Min);
        }

        public object Clone()
        {
            // The image is cloned too, so the copy and the original can be disposed independently.
            return new Tile2((Image)this.tileImage.Clone(), this.startTime, this.duration);
        }
    }
}
