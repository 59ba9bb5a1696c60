// Written for this build: the annotation that Annotations reads and writes was missing.
using System;
using System.Globalization;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// A note on the case at a point in time; notes order by time, then title, then text.
    /// </summary>
    public class Annotation : IAnnotation
    {
        private const string XmlAnnotationTag = "Annotation";
        private const string XmlDateTimeTag = "DateTime";
        private const string XmlTitleTag = "Title";
        private const string XmlTextTag = "Text";

        public Annotation()
        {
            Title = string.Empty;
            Text = string.Empty;
        }

        public DateTime DateTime { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Adds this annotation to the annotations section.
        /// </summary>
        public void ToXml(XElement parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            var element = new XElement(XmlAnnotationTag);
            // The round-trip format keeps the time's kind and fractions.
            element.AddChild(XmlDateTimeTag, DateTime.ToString("o", CultureInfo.InvariantCulture));
            element.AddChild(XmlTitleTag, Title ?? string.Empty);
            element.AddChild(XmlTextTag, Text ?? string.Empty);
            parent.Add(element);
        }

        /// <summary>
        /// Reads this annotation from its node.
        /// </summary>
        public void FromXml(XElement node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            DateTime = DateTime.Parse(node.TextValue<string>(XmlDateTimeTag), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            Title = node.TextValue<string>(XmlTitleTag) ?? string.Empty;
            Text = node.TextValue<string>(XmlTextTag) ?? string.Empty;
        }

        public int CompareTo(IAnnotation other)
        {
            if (other == null)
            {
                return 1;
            }

            var result = DateTime.CompareTo(other.DateTime);
            if (result == 0)
            {
                result = string.CompareOrdinal(Title, other.Title);
            }
            if (result == 0)
            {
                result = string.CompareOrdinal(Text, other.Text);
            }
            return result;
        }

        public bool Equals(IAnnotation other)
        {
            return other != null && CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IAnnotation);
        }

        public override int GetHashCode()
        {
            return DateTime.GetHashCode() ^ (Title ?? string.Empty).GetHashCode() ^ (Text ?? string.Empty).GetHashCode();
        }
    }
}
