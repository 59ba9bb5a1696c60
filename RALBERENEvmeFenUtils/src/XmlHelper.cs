using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace RALBEREN.EvmeFen.Utils
{
    /// <summary>
    ///  Helper Class for Common Xml Functionality that C# doesn't provide. TextValue, etc.. wouldn't build 
    ///  thru an Interop
    /// </summary>
    [ComVisible(false)]
    public static class XmlHelper
    {
        /// <summary>
        /// Characters for Text Lists
        /// </summary>
        private static readonly char[] _listSeparator = { ' ' };

        /// <summary>
        /// Removes the specified child if found.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="tagName"></param>
        public static void RemoveChild(this XElement element, string tagName)
        {
            // Only the first child with this name is removed; missing is a no-op.
            XElement enode = element.Element(tagName);
            enode?.Remove();
        }

        /// <summary>
        /// AddChild for all simple XML tags. Uses Generic TypeConverter so
        /// we don't have to write specific code for each data type. Do not
        /// use for more complex xml data types use AddChildWithAttribute or
        /// construct some derivative. 
        /// </summary>
        public static void AddChild<ObjectType>(this XElement element, string tagName, ObjectType value)
        {
            // Uses the type converters
            var converter = TypeDescriptor.GetConverter(typeof(ObjectType));

            // A null value gives an empty element for reference types; output follows the
            // converter's formatting, which may be culture-dependent.
            element.Add(new XElement(tagName, converter.ConvertToString(value)));
        }

        /// <summary>
        /// Writes the value as an attribute of a new empty child; a null conversion becomes an
        /// empty attribute, since XAttribute rejects null.
        /// </summary>
        public static void AddChildWithAttribute<ObjectType>(this XElement element, string tagName, string attributeName, ObjectType value)
        {
            // Create the element
            var el = new XElement(tagName);

            // Uses the type converters
            var converter = TypeDescriptor.GetConverter(typeof(ObjectType));

            // Add the attribute for the child
            el.Add(new XAttribute(attributeName, converter.ConvertToString(value) ?? string.Empty));

            // Appended, so calling twice makes duplicate children.
            element.Add(el);
        }

        /// <summary>
        /// Reads the first child with this name; a missing child or any conversion failure returns
        /// default, so a stored 0 and a bad value look the same.
        /// </summary>
        public static ObjectType TextValue<ObjectType>(this XElement element, string tagName)
        {
            try
            {
                // Only the first match is read when several share the name.
                var enode = element.Element(tagName);

                // Return an element if it exists or default
                return enode != null
                    ? (ObjectType)TypeDescriptor.GetConverter(typeof(ObjectType)).ConvertFromString(enode.Value)
                    : default(ObjectType);
            }
            catch
            {
                // All exceptions, including from a null element, end here.
                return default(ObjectType);
            }
        }

        /// <summary>
        /// Prefixes "0x" to the text, e.g. "1F" read as int gives 31; text already starting with 0x
        /// fails and returns default.
        /// </summary>
        public static ObjectType TextHexValue<ObjectType>(this XElement node, string tagName)
        {
            try
            {
                // Same first-match lookup as TextValue.
                var enode = node.Element(tagName);

                // Return an element if it exists or default
                return enode != null
                    ? (ObjectType)TypeDescriptor.GetConverter(typeof(ObjectType)).ConvertFromString("0x" + enode.Value)
                    : default(ObjectType);
            }
            catch
            {
                // Any failure, including non-hex text, yields default.
                return default(ObjectType);
            }
        }

        /// <summary>
        /// A missing attribute throws NullReferenceException inside the try, so it returns default.
        /// </summary>
        public static ObjectType AttributeValue<ObjectType>(this XElement element, string attributeName)
        {
            try
            {
                // Reads the attribute value and converts it through the type's converter.
                return (ObjectType)TypeDescriptor.GetConverter(typeof(ObjectType)).ConvertFromString(element.Attribute(attributeName).Value);
            }
            catch
            {
                // Any failure returns default.
                return default(ObjectType);
            }
        }

        /// <summary>
        /// Accepts either one element holding a space-separated list or repeated elements, one item
        /// each.
        /// </summary>
        public static List<ObjectType> TextListValue<ObjectType>(this XElement element, string tagName)
        {
            // Created before the try so a failure returns what was converted so far, not null.
            List<ObjectType> list = new List<ObjectType>();

            try
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(ObjectType));

                // Get a list of elements with the tag
                var eltList = element.Elements(tagName).ToList();

                // With fewer than two elements with this tag, read a separated list from the single element's text
                if (eltList.Count < 2)
                {
                    // With no element, this is null and Length throws; the catch then returns the
                    // empty list.
                    string text = element.TextValue<string>(tagName);
                    // Split on single spaces only, so doubled spaces give empty tokens, which
                    // usually fail conversion and cut the list short.
                    if (text.Length > 0)
                    {
                        // Extract the list from the data
                        List<string> tokenList = new List<string>(text.Split(_listSeparator));

                        // Convert the strings to the specified typeconverter
                        tokenList.ForEach(item => list.Add((ObjectType) converter.ConvertFromString(item)));
                    }
                }
                else
                {
                    // Each repeated element holds one item; its text is not split.
                    list.AddRange(eltList.Select(itemElt => ((ObjectType)converter.ConvertFromString(itemElt.Value))));
                }

                // Items are in document order.
                return list;
            }
            catch
            {
                // Partial list: items before the first failing conversion stay.
                return list;
            }
        }

        /// <summary>
        /// A null element is a silent no-op; a path without a folder part, e.g. "out.xml", throws
        /// even though it is valid relative to the current directory.
        /// </summary>
        public static void WriteToFile(this XElement element, string path)
        {
            // Data is null leave quietly nothing to do
            if (element == null)
                return;

            // Check the path
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            // Check for the folder
            var directoryName = Path.GetDirectoryName(path);
            // Needed because CreateDirectory rejects an empty name.
            if (string.IsNullOrEmpty(directoryName))
                throw new DirectoryNotFoundException("Invalid Path");

            // Make sure we have a folder
            Directory.CreateDirectory(directoryName);

            // Overwrites any existing file; ToString gives indented XML without a declaration.
            File.WriteAllText(path, element.ToString());
        }
    }
}
