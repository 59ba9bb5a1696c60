using System;
using System.Globalization;
using System.Text;

namespace RALBEREN.EvmeFen.Utils
{
	public static class RandomUtils
	{
		/// <summary>
		/// The seed is shared and bumped under myLock, so Random instances created close together
		/// in time still get distinct seeds.
		/// </summary>
		private static int seed			= (int)DateTime.Now.Ticks;
		private static readonly object myLock = new object();

		public static byte[] RandomArray( int length )
		{
			byte[] result = new byte[length];
			lock (myLock)
			{
				Random innerLoopRandom = new Random( ++seed );
				innerLoopRandom.NextBytes( result );
			}
			return result;
		}

		// \note Not deeply random, but
		// we don't need a textual string any more random than this is.
		private static readonly System.Text.Encoding encoder = System.Text.Encoding.GetEncoding( 1252 );
		/// <summary>
		/// Each random byte maps through code page 1252, so the result has exactly length chars and
		/// may include control characters.
		/// </summary>
		public static string RandomString( int length )
		{
			string	result = encoder.GetString( RandomArray( length ) );

			return result;
		}

		public static string[] RandomStrings( int count, int length )
		{
			string[]	result	= new string[count];
			for (int i = 0; i < count; i++)
			{
				result[i]	= encoder.GetString( RandomArray( length ) );
			}

			return result;
		}

		public static string RandomNumericString( int length )
		{
			string		result	= string.Empty;
			Random		rnd;
			lock (myLock)
			{
				rnd = new Random( ++seed );
			}

			for (int i = 0; i < length; i++)
			{
				// Next(9) gives 0 to 8 only, so the digit 9 never appears.
				result += (rnd.Next( 9 )).ToString( CultureInfo.InvariantCulture );
			}
			return result;
		}

		/// <summary>
		/// Selects a random DateTime. Guaranteed to have been in the past.
		/// </summary>
		/// <returns></returns>
		public static DateTime RandomDateTime()
		{
			return DateTime.Now - RandomUtils.RandomTimeSpan();
		}

		/// <summary>
		/// Selects a random valid TimeSpan, up to 200 years.
		/// </summary>
		/// <returns></returns>
		public static TimeSpan RandomTimeSpan()
		{
			lock (myLock)
			{
				Random rnd = new Random( ++seed );
				// The upper bound is 73050 days. Subtracting that from DateTime.Now stays well
				// above DateTime.MinValue.
				return TimeSpan.FromDays( rnd.NextDouble() * 365.25 * 200 );
			}
		}

		public static bool RandomBool()
		{
			lock (myLock)
			{
				Random rnd = new Random( ++seed );
				return rnd.Next( 0, 2 ) == 1;
			}
		}

		public static int RandomInt()
		{
			lock (myLock)
			{
				Random rnd = new Random( ++seed );
				return rnd.Next();
			}
		}

		public static int RandomInt( int maxValue )
		{
			lock (myLock)
			{
				Random rnd = new Random( ++seed );
				return rnd.Next( maxValue );
			}
		}

		public static int RandomInt( int minValue, int maxValue )
		{
			lock (myLock)
			{
				Random rnd = new Random( ++seed );
				return rnd.Next( minValue, maxValue );
			}
		}

		/// <summary>
		/// Allows the selection of a random value from a given set of values
		/// in an enumeration type. Call without using out well-typed parameter
		/// declaration. Example:
		/// 
		/// MyEnumType myEnum = RandomUtils.RandomEnum&lt;MyEnumType&gt;.Value;
		/// </summary>
		/// <typeparam name="EnumType"></typeparam>
		public static class RandomEnum<EnumType>
		{
			/// <summary>
			/// The enum values are read again on every get. Each value is equally likely, and
			/// duplicate-valued names are counted more than once.
			/// </summary>
			public static EnumType Value
			{
				get
				{
					Array		enumValues	= Enum.GetValues( typeof( EnumType ) );

					lock (myLock)
					{
						Random	rnd			= new Random( ++seed );
						return (EnumType)enumValues.GetValue( rnd.Next( enumValues.Length ) );
					}
				}
			}
		}
	}
}
