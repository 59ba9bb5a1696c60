/*
 * Holds an elapsed time, a data origin and a validity flag. Each property reads and writes its
 * backing field directly, with no checks.
 */
using System;

namespace RALBEREN.EvmeFen.SDK
{
	public class Ventilation : IVentilation
	{
		TimeSpan elapsed;
		DataOrigin dataOrigin;
		bool valid;

		public TimeSpan Elapsed
		{
			get
			{
				return this.elapsed;
			}
			set
			{
				this.elapsed = value;
			}
		}

		public DataOrigin DataOrigin
		{
			get
			{
				return this.dataOrigin;
			}
			set
			{
				this.dataOrigin = value;
			}
		}

		public bool Valid
		{
			get
			{
				return this.valid;
			}
			set
			{
				this.valid = value;
			}
		}
	}
}
