/*
 * Holds a list of time periods and reports a value or period as included when at least one member
 * includes it. An empty list therefore includes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.SDK
{
	public class TimePeriods : List<ITimePeriod>, ITimePeriods
	{
		public TimePeriods ()
		{
		}

		public bool Includes (TimeSpan value)
		{
			return this.Any (timePeriod => timePeriod.Includes (value));
		}

		public bool Includes (IData value)
		{
			return this.Includes (value.AsTimeSpan);
		}

		public bool Includes (ITimePeriod value)
		{
			return this.Any (timePeriod => timePeriod.Includes (value));
		}
	}
}
