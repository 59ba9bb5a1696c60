/*
 * Each conversion checks for null and DBNull first and returns the default for them. It then tries
 * the matching Convert method and returns the same default if that throws for any reason, so bad
 * input never leaves these methods as an exception.
 */
using System;

namespace GDUtilities
{
    /// <summary>
    /// Converts database and form values, handing back the given default for null, DBNull and
    /// values that do not convert.
    /// </summary>
    public class GDConvert
    {
        public static int ObjToInt(object obj, int nDefault)
        {
            if (null == obj || DBNull.Value == obj)
                return nDefault;
            try
            {
                // Convert.ToInt32 rounds fractional numbers to the nearest even integer, so 2.5
                // gives 2 and 3.5 gives 4. Strings are parsed with the current culture.
                return Convert.ToInt32(obj);
            }
            catch
            {
                // The bare catch covers format, cast and overflow errors alike. Both "abc" and
                // 3e10 end here and return nDefault.
                return nDefault;
            }
        }

        public static decimal ObjToDecimal(object obj)
        {
            // Falls back to 0 when the caller gives no default.
            return ObjToDecimal(obj, 0);
        }

        public static decimal ObjToDecimal(object obj, decimal nDefault)
        {
            if (null == obj || DBNull.Value == obj)
                return nDefault;
            try
            {
                return Convert.ToDecimal(obj);
            }
            catch
            {
                return nDefault;
            }
        }

        public static DateTime ObjToDateTime(object obj, DateTime dtDefault)
        {
            if (null == obj || DBNull.Value == obj)
                return dtDefault;
            try
            {
                // Strings are parsed with the current culture, so the same text can give a
                // different date, or the default, under another culture setting.
                return Convert.ToDateTime(obj);
            }
            catch
            {
                return dtDefault;
            }
        }
    }
}
