/*
 * Snapshot entry in a web service catalog, holding an elapsed time, a clock time and a case
 * identifier both as nullable typed fields and as text in the base metadata dictionary.
 */
using System;

namespace RALBEREN.EvmeFen.Transfer
{
	public class WebServiceCatalogSnapshotItem : WebServiceCatalogItem
	{
		public const string METADATA_KEY_ELAPSED_TIME = "ElapsedTime";
		public const string METADATA_KEY_RTCTIME = "RTCTime";
		public const string METADATA_KEY_CASEID = "CaseID";

		private int? _elapsedtime;
		/// <summary>
		/// Gets/Sets the elapsed time.
		/// </summary>
		public int? ElapsedTime
		{
			get
			{
				return _elapsedtime;
			}
			set
			{
				_elapsedtime = value;
				ProtectedSet(StringLookup.gc(-2137525879), value);
			}
		}

		private DateTime? _rtctime;
		/// <summary>
		/// Gets/Sets the RTC time.
		/// </summary>
		public DateTime? RTCTime
		{
			get
			{
				return _rtctime;
			}
			set
			{
				_rtctime = value;
				ProtectedSet(StringLookup.gc(-2137525913), value);
			}
		}

		private Guid ? _caseid;
		/// <summary>
		/// Gets/Sets the case ID.
		/// </summary>
		public Guid? CaseID
		{
			get
			{
				return _caseid;
			}
			set
			{
				_caseid = value;
				ProtectedSet(StringLookup.gc(-2137525911), value);
			}
		}

		public override string this[string key]
		{
			get
			{
				return base[key];
			}
			set
			{
				// Known keys are parsed into their typed field, and unparsable text gives null:
				// "12" for ElapsedTime gives 12, "x" gives null. Every key, known or not, is then
				// stored as raw text by the base setter, which also handles ID.
				switch (key)
				{
					case METADATA_KEY_ELAPSED_TIME:
						_elapsedtime = int.TryParse(value, out int nVal)?(int?)nVal:null;
						break;
					case METADATA_KEY_RTCTIME:
						_rtctime = DateTime.TryParse(value, out DateTime dtVal) ? (DateTime?)dtVal : null;
						break;
					case METADATA_KEY_CASEID:
						_caseid = Guid.TryParse(value, out Guid gVal) ? gVal : (Guid?)null;
						break;
				}
				base[key] = value;
			}
		}

		public override string ToString()
		{
			// Null values are rendered as empty text by string.Format.
			return string.Format(StringLookup.gc(-2137525892), CaseID, RTCTime, ElapsedTime);
		}
	}
}
