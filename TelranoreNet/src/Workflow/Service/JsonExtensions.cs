/*
 * Extension methods that read typed values out of Json.NET tokens for hand-written parsing. Scalar
 * readers cast the property to a string and run TryParse, falling back to 0, false or null instead
 * of throwing on bad text; ParseString and ParseNullableInt log and return null if the cast itself
 * throws. ParseArray overloads walk a JArray, converting each element with a supplied function
 * (optionally given a TemplateControl) and skipping nulls, or reading primitive values directly.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System.Windows.Media;
using Telranor.eNet.Workflow.Controls;

namespace Telranor.eNet.Workflow.Service
{
    public static class JsonExtensions
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static string ParseString(this JToken parentToken, string propertyName)
        {
            // The null-conditional index yields null for a null parent, and a missing property
            // also gives null; a non-string token such as an object makes the cast throw, which is
            // logged.
            try { return (string)parentToken?[propertyName]; }
            catch (Exception ex) { _logger.Error(ex, "Error parsing json string"); return null; }
        }

        public static int ParseInt(this JToken parentToken, string propertyName)
        {
            int number;
            // Non-numeric or missing values return 0, so 0 cannot be told apart from absence: "12"
            // gives 12, "abc" gives 0.
            if (Int32.TryParse((string)parentToken?[propertyName], out number))
            {
                return number;
            }
            return 0;
        }

        public static int? ParseNullableInt(this JToken parentToken, string propertyName)
        {
            try
            {
                int number;
                if (Int32.TryParse((string)parentToken?[propertyName], out number))
                {
                    return number;
                }
            }
            catch (Exception ex) { _logger.Error(ex, "Error parsing json string"); }
            return null;
        }

        public static bool? ParseNullableBool(this JToken parentToken, string propertyName)
        {
            bool value;
            // bool.TryParse accepts "true" or "false" in any letter case; anything else, or a
            // missing property, gives null.
            if (bool.TryParse((string)parentToken?[propertyName], out value))
            {
                return value;
            }
            return null;
        }

        public static bool ParseBool(this JToken parentToken, string propertyName)
        {
            bool value;
            if (bool.TryParse((string)parentToken?[propertyName], out value))
            {
                return value;
            }
            // Same parse as ParseNullableBool, but missing or unparsable values become false.
            return false;
        }

        public static Color? ParseColor(this JToken parentToken, string propertyName)
        {
            string colorStr = parentToken.ParseString(propertyName);
            // ColorConverter accepts names like "Red" or hex like "#FF0000"; the as cast turns the
            // boxed result into a nullable Color.
            return ColorConverter.ConvertFromString(colorStr) as Color?;
        }

        public static List<T> ParseArray<T>(this JToken parent, string property, Func<JToken, TemplateControl, T> fromJsonFunc, TemplateControl templateControl, bool returnNullIfDoesNotExist = false)
        {
            // A missing property gives null from the indexer, which is handled just below.
            JArray jsonChildArray = (JArray)parent[property];
            if (jsonChildArray == null)
            {
                // Callers choose between an empty list and null for a missing property, letting
                // them tell absence apart from an empty array.
                return returnNullIfDoesNotExist ? (List<T>)null : new List<T>();
            }
            List<T> items = new List<T>();
            foreach (var jsonChildProperty in jsonChildArray)
            {
                var item = fromJsonFunc(jsonChildProperty, templateControl);
                // Elements the converter maps to null are dropped, so the result can be shorter
                // than the JSON array; for non-nullable value types nothing is dropped.
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Same as the overload above, for converters that need no TemplateControl.
        /// </summary>
        public static List<T> ParseArray<T>(this JToken parent, string property, Func<JToken, T> fromJsonFunc, bool returnNullIfDoesNotExist = false)
        {
            JArray jsonChildArray = (JArray)parent[property];
            if (jsonChildArray == null)
            {
                return returnNullIfDoesNotExist ? (List<T>)null : new List<T>();
            }
            List<T> items = new List<T>();
            foreach (var jsonChildProperty in jsonChildArray)
            {
                var item = fromJsonFunc(jsonChildProperty);
                if (item != null)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public static List<T> ParseArray<T>(this JToken parent, string property)
        {
            JArray jsonChildArray = (JArray)parent[property];
            if (jsonChildArray == null)
            {
                // Unlike the other overloads, a missing property always returns null here.
                return null;
            }
            List<T> items = new List<T>();
            foreach (var jsonChildProperty in jsonChildArray.Children())
            {
                // Value<T> converts each element directly, so this suits arrays of primitives such
                // as strings or numbers.
                items.Add(jsonChildProperty.Value<T>());
            }
            return items;
        }
    }
}
