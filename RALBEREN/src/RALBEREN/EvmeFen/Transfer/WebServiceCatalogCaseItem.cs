/*
 * Case entry in a web service catalog. Each typed property keeps a nullable field and also writes
 * its value as text into the base class metadata, while the string indexer works the other way and
 * parses incoming text back into those fields. Both paths end in the same shared dictionary, so
 * the base Metadata and ToString see values set either way.
 */
using System;

namespace RALBEREN.EvmeFen.Transfer
{
	public class WebServiceCatalogCaseItem : WebServiceCatalogItem
	{
		public const string METADATA_KEY_CASE_START = "CaseStart";
		public const string METADATA_KEY_CASE_END = "CaseEnd";
		public const string METADATA_KEY_NUMBER_SHOCKS = "NumberShocks";
		public const string METADATA_KEY_NUMBER_12_LEADS = "Number12Leads";
		public const string METADATA_KEY_UPLOADED_DATE_TIME = "UploadedTime";
		public const string METADATA_KEY_AUDIO_AVAILABLE = "AudioAvailable";
		public const string METADATA_KEY_STATUS = "Status";

		private DateTime? _caseStart;
		/// <summary>
		/// Gets/Sets the time the case started.
		/// </summary>
		public DateTime? CaseStart
		{
			get
			{
				return _caseStart;
			}
			set
			{
				_caseStart = value;
				// Stored as value.ToString() through ProtectedSet, so assigning null sets the
				// entry's text to null rather than removing the key.
				ProtectedSet(StringLookup.gc(-2137525687), value);
			}
		}

		private DateTime? _caseEnd;
		/// <summary>
		/// Gets/Sets the time the case ended.
		/// </summary>
		public DateTime? CaseEnd
		{
			get
			{
				return _caseEnd;
			}
			set
			{
				_caseEnd = value;
				ProtectedSet(StringLookup.gc(-2137525671), value);
			}
		}

		private int? _numberShocks;
		/// <summary>
		/// Gets/Sets the number of shocks.
		/// </summary>
		public int? NumberShocks
		{
			get
			{
				return _numberShocks;
			}
			set
			{
				_numberShocks = value;
				ProtectedSet(StringLookup.gc(-2137525717), value);
			}
		}

		private int? _number12Leads;
		/// <summary>
		/// Gets/Sets the number of 12 leads.
		/// </summary>
		public int? Number12Leads
		{
			get
			{
				return _number12Leads;
			}
			set
			{
				_number12Leads = value;
				ProtectedSet(StringLookup.gc(-2137525704), value);
			}
		}

		private string _status;
		/// <summary>
		/// Gets/Sets the status of the case.
		/// </summary>
		public string Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
				ProtectedSet(StringLookup.gc(-2137525740), value);
			}
		}

		private bool? _audioAvailable;
		/// <summary>
		/// Gets/Sets if there is audio available for this case.
		/// </summary>
		public bool? AudioAvailable
		{
			get
			{
				return _audioAvailable;
			}
			set
			{
				_audioAvailable = value;
				ProtectedSet(StringLookup.gc(-2137525785), value);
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
				// Only the listed keys update a typed field; any other key, including the base ID
				// key, matches no case and is handled only by the base setter below.
				switch (key)
				{
					case METADATA_KEY_CASE_START:
						// Text that fails to parse leaves the field null instead of throwing:
						// "abc" gives null, while a date string that DateTime.TryParse accepts
						// under the current culture gives that value.
						_caseStart = DateTime.TryParse(value, out DateTime dtStart)?(DateTime?)dtStart:null;
						break;

					case METADATA_KEY_CASE_END:
						_caseEnd = DateTime.TryParse(value, out DateTime dtEnd) ? (DateTime ?)dtEnd : null;
						break;

					case METADATA_KEY_NUMBER_SHOCKS:
						_numberShocks = int.TryParse(value, out Int32 shocks) ? (Int32?)shocks : null;
						break;

					case METADATA_KEY_NUMBER_12_LEADS:
						_number12Leads = int.TryParse(value, out Int32 twelveLeads) ? (Int32?)twelveLeads : null;
						break;

					case METADATA_KEY_STATUS:
						_status = value;
						break;

					case METADATA_KEY_AUDIO_AVAILABLE:
						_audioAvailable = bool.TryParse(value, out bool result) ? (bool?)result : null;
						break;
				}
				// The raw text is stored unchanged even when parsing failed, so
				// this["NumberShocks"] = "abc" leaves NumberShocks null but the metadata still
				// reads "abc".
				base[key] = value;
			}
		}

		public override string ToString()
		{
			// A null CaseEnd is swapped for a looked-up text; the other nullable values are passed
			// as they are, and string.Format renders a null as empty.
			return string.Format(StringLookup.gc(-2137525774), CaseStart, CaseEnd == null ? StringLookup.gc(-2137525841) : CaseEnd.ToString(), NumberShocks, Number12Leads);
		}
	}
}
