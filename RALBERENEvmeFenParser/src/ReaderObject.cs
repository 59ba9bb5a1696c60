using System;
using System.Collections.Generic;
using System.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    class ReaderObject : Dictionary<string, Object>
    {
        public string Source = string.Empty;

        public T Value<T>(string key, bool didAppendUnit = false)
        {
            T result = default(T);
            if (!ContainsKey(key))
                return result;

            // A nested object stored under the key is read through the same key one level down. If
            // the nested object lacks that key, the stored value itself is used.
            var v = (this[key] is ReaderObject ro && ro.ContainsKey(key)) ? ro[key] : this[key];

            //Sometimes the data is in inconsistent, developers mix up units within the value since there is also a UNIT key.
            //Only one known offender was found at this time: eseries FilePlayTime file is mixing units.
            if (didAppendUnit)
            {
                // The unit prefix is added before conversion, so TryConvert sees the value as
                // milliseconds. For example, "500" becomes "kTimeIntervalMilliSeconds500".
                v = "kTimeIntervalMilliSeconds" + (v?.ToString());
            }

            var converted = ConversionUtils.TryConvert<T>(v);
            try
            {
                result = (T)converted;
            }
            catch (Exception e)
            {
                // A failed cast gives default(T), the same result as a missing key. Callers cannot
                // tell these two cases apart.
                return default(T);
            }

            return result;
        }

        public ReaderObject ValueObject(string key)
        {
            if (ContainsKey(key))
            {
                var ro = this[key] as ReaderObject;
                if (ro == null)
                {
                    //We should alwasys get one of these...
                    ro = new ReaderObject();
                    // A plain value is wrapped under the empty-string key, so callers always get a
                    // ReaderObject back whenever the key exists.
                    ro.Add(string.Empty, this[key]);
                }

                return ro;
            }

            return null;
        }

        public IList<T> ValueArray<T>(string key)
        {
            if (ContainsKey(key))
            {
                var arRaw = this[key];

                if (arRaw is ReaderArray ra)
                    return ra.Convert<T>();

                if (arRaw is string s)
                {
                    //space sep array:  "kParamDataRibHighLimitOutput" : " 4 2 30 30 "
                    var arSplit = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    // For example, " 4 2 30 30 " splits into four items. A string of only spaces
                    // falls through to the empty list below.
                    if (arSplit.Any())
                        return arSplit.ConvertAll(arItem => (T)(object)ConversionUtils.TryConvert<T>(arItem));
                }
                else
                {
                    //This single key value pair is convenient in that it allows us to use the
                    //same call even if we didn't have to array wrap on the generator end.
                    //See assessment/processsxamination disturbances
                    if (arRaw is ReaderObject ro && ro.ContainsKey("kSummaryKey"))
                        return ro.ValueArray<T>("kSummaryKey");

                    //This really only is used by the code above...not really to be return as a solo, I guess.
                    return new ReaderArray { arRaw }.Convert<T>();
                }

            }

            // A missing key gives an empty list, never null.
            return new List<T>();
        }
    }
}
