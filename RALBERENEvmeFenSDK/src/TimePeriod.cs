/*
 * Describes a time window that starts at Start and lasts Length, with both ends included. For
 * example, with Start 10s and Length 5s, both 10s and 15s are included. Another period counts only
 * if it lies wholly inside this one.
 */
using System;

using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.SDK
{
	[Serializable]
	public class TimePeriod : ITimePeriod
	{
		public TimePeriod ()
		{
		}

		public TimeSpan Start
		{ get; set; }

		public TimeSpan Length
		{ get; set; }

		public bool Includes (TimeSpan value)
		{
			return this.Start <= value && value <= this.Start + this.Length;
		}

		public bool Includes (IData value)
		{
			return this.Includes (value.AsTimeSpan);
		}

		public bool Includes (ITimePeriod value)
		{
			return this.Start <= value.Start && value.Start + value.Length <= this.Start + this.Length;
		}
	}
}
