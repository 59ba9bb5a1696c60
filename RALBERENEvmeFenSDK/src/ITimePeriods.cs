/*
 * Defines a time period by Start and Length, and a sequence of such periods. Both answer Includes
 * for a TimeSpan, a parser data item or another period.
 */
using System;
using System.Collections.Generic;

using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public interface ITimePeriod
	{
		TimeSpan Start { get; set; }
		TimeSpan Length { get; set; }

		bool Includes( TimeSpan value );
		bool Includes( IData value );
		bool Includes( ITimePeriod value );
	}

	//--------------------------------------------------------------------------
	public interface ITimePeriods : IEnumerable<ITimePeriod>
	{
		bool Includes( TimeSpan value );
		bool Includes( IData value );
		bool Includes( ITimePeriod value );
	}

	//--------------------------------------------------------------------------
} // namespace RALBEREN.EvmeFen.SDK
