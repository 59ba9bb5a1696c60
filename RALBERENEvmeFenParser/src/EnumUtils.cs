// Written for this build: the enum helpers were missing; events, vitals and trends describe their
// enum values with them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RALBEREN.EvmeFen.Parser
{
    public static class EnumUtils
    {
        /// <summary>
        /// The value's [Description] text, or its name where it has none; the culture is taken
        /// for callers that name one, the text having no translations.
        /// </summary>
        public static string Description(this Enum value, CultureInfo culture = null)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// Every value of the enum but the given ones.
        /// </summary>
        public static IEnumerable<T> Values<T>(params T[] excluded) where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Except(excluded);
        }
    }
}
