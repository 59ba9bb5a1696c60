using System;

namespace RALBEREN.EvmeFen.Utils
{
	public static class PrecisionNumbersExtensionMethod
	{
		/// <summary>
		/// .NET does not allow NaN values for normalization purposes in number-based controls.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static float ValueOrZeroIfNaN( this float value )
		{
			// Infinities pass through unchanged; only NaN becomes 0.
			if( !Single.IsNaN( value ) )
			{
				return value;
			}

			return 0;
		}

		/// <summary>
		/// .NET does not allow NaN values for normalization purposes in number-based controls.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Double ValueOrZeroIfNaN( this double value )
		{
			// Infinities pass through unchanged; only NaN becomes 0.
			if( !Double.IsNaN( value ) )
			{
				return value;
			}

			return 0;
		}
	}
}
