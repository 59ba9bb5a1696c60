/*
 * A list of raw parsed values; Convert turns each element into a typed list via
 * ConversionUtils.TryConvert.
 */
using System;
using System.Collections.Generic;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    class ReaderArray : List<Object>
    {
        public string Source = string.Empty;

        public List<T> Convert<T>()
        {
            return ConvertAll(arItem => (T)(object)ConversionUtils.TryConvert<T>(arItem));
        }
    }
}
