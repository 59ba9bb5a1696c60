/*
 * Converts loosely typed values to a requested type and parses MAC address text. TryConvert has
 * special string cases for Guid, DateTime, bool, enums and text starting with "System", and
 * converts non-string values to enums by number. Every other case falls back to
 * Convert.ChangeType. Any exception makes it return the input unchanged, so the object callers get
 * back may or may not be a T.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace RALBEREN.EvmeFen.Utils
{
    public static class ConversionUtils
    {
        public static object TryConvert<T>(this object value)
        {
            object returnValue;
            try
            {
                if (value is T)
                {
                    returnValue = value;
                    return returnValue;
                }

                Type itemType = typeof(T);

                if (value is string)
                {
                    string stringValue = value as string;
                    // A failed Guid or DateTime parse does not return here; control falls through
                    // to Convert.ChangeType, and if that throws, the catch returns the original
                    // string.
                    if (default(T) is Guid)
                    {
                        Guid guidValue;
                        if (Guid.TryParse(stringValue, out guidValue))
                        {
                            returnValue = guidValue;
                            return returnValue;
                        }
                    }
                    else if (default(T) is DateTime)
                    {
                        DateTime dateValue;
                        if (DateTime.TryParse(stringValue, out dateValue))
                        {
                            returnValue = dateValue;
                            return returnValue;
                        }
                    }
                    else if (default(T) is bool)
                    {
                        // The match ignores case, so "TRUE" and "1" give true, while every other
                        // string, such as "yes", gives false, which means this branch never fails.
                        switch (stringValue.ToLowerInvariant())
                        {
                            case "true":
                            case "1":
                                returnValue = true;
                                break;
                            default:
                                returnValue = false;
                                break;
                        }

                        return returnValue;
                    }
                    else if (itemType.IsEnum)
                    {
                        // Names are matched ignoring case, and an unknown name throws, which the
                        // catch turns into returning the input string.
                        returnValue = (T)Enum.Parse(itemType, stringValue, true);
                        return returnValue;
                    }
                    else if (stringValue.StartsWith("System"))
                    {
                        returnValue = (T)TypeDescriptor.GetConverter(itemType).ConvertFromString(stringValue);
                        return returnValue;
                    }
                }
                else if (itemType.IsEnum)
                {
                    // Maps an underlying number, e.g. 2, to the enum value 2 even when no member
                    // is defined with that value.
                    returnValue = (T)Enum.ToObject(itemType, value);
                    return returnValue;
                }

                returnValue = (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception)
            {
                // A null input ends up here or passes through ChangeType, so null always comes
                // back as null.
                returnValue = value;
            }

            return returnValue;
        }

        public static PhysicalAddress StringToMacAddress(string address)
        {
            // Colons are stripped first, so "00:11:22:33:44:55" becomes "001122334455"; malformed
            // text makes Parse throw instead of reaching the null return, and a null address
            // throws at Replace.
            PhysicalAddress PA = PhysicalAddress.Parse(address.Replace(":", string.Empty));
            // A parse result equal to the None sentinel is reported to callers as null rather than
            // as an address object.
            if (!PhysicalAddress.None.Equals(PA))
            {
                return PA;
            }

            // invalid address
            return null;
        }
    }
}
