/*
 * Base for catalog entries: every value lives as text in one dictionary, every access to it is
 * taken under a lock on that dictionary, and subclasses write their typed values into it through
 * ProtectedSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RALBEREN.EvmeFen.Transfer
{
	public abstract class WebServiceCatalogItem
	{
		public const string METADATA_KEY_ID = "ID";

		private Guid? _iD;
		/// <summary>
		/// Gets/Sets the ID of the catalog item.
		/// </summary>
		public Guid? ID
		{
			get
			{
				return _iD;
			}
			set
			{
				_iD = value;
				ProtectedSet(StringLookup.gc(-2137525838), value);
			}
		}

		private Dictionary<string, string> _stgmetadata = new Dictionary<string, string>();

		protected void ProtectedSet(string key, object value)
		{
			lock (_stgmetadata)
			{
				_stgmetadata[key] = value == null ? null : value.ToString();
			}
		}

		public virtual string this[string key]
		{
			get
			{
				string res = string.Empty;
				lock(_stgmetadata)
				{
					// TryGetValue overwrites res with null when the key is absent, so a missing
					// key yields null, not the empty string.
					_stgmetadata.TryGetValue(key, out res);
				}
				return res;
			}
			set
			{
				if (key == METADATA_KEY_ID)
				{
					// Only the ID key is parsed here; a string that Guid.TryParse rejects sets ID
					// to null, yet the raw text is still stored.
					_iD = Guid.TryParse(value, out Guid guid)?guid:(Guid?)null;
				}
				ProtectedSet(key, value);
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			lock(_stgmetadata)
			{
				foreach(string key in _stgmetadata.Keys)
				{
					if (sb.Length > 0)
						sb.Append(' ');
					sb.AppendFormat(StringLookup.gc(-2137525831), key, _stgmetadata[key]);
				}
			}
			return sb.ToString();
		}

		public List<KeyValuePair<string,string>> Metadata
		{
			get
			{
				// Pairs are copied under the lock, so callers get a snapshot that later sets do
				// not change.
				var res = new List<KeyValuePair<string, string>>();
				lock(_stgmetadata)
				{
					foreach(string k in _stgmetadata.Keys)
					{
						res.Add(new KeyValuePair<string, string>(k, _stgmetadata[k]));
					}
				}
				return res;
			}
		}
	}
}
