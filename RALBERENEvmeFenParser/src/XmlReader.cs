/*
 * Turns XML text into the same ReaderObject and ReaderArray tree used for JSON. Each Read call
 * returns the next element as a one-entry object keyed by its local name. ReadNode recurses
 * through an element's children: attributes become keys, text goes under "#text", repeated child
 * names become arrays, and an element holding only text collapses to that string. Read,
 * FindFirstOf and Position share one forward-only XmlTextReader cursor, so interleaved calls
 * continue from wherever the last one stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

#region ReSharper Generated

// ReSharper disable CheckNamespace
// ReSharper disable ArrangeThisQualifier
// ReSharper disable ConvertToUsingDeclaration
// ReSharper disable PartialTypeWithSinglePart
// ReSharper disable UnusedType.Global
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedType.Global
// ReSharper disable EmptyNamespace
// ReSharper disable StyleCop.SA1300
// ReSharper disable StyleCop.SA1306
// ReSharper disable StyleCop.SA1402
// ReSharper disable StyleCop.SA1623
// ReSharper disable ReSharper disable StyleCop.SA1649

#endregion

namespace RALBEREN.EvmeFen.Parser
{
    internal class XmlReader : Reader
    {
        /// <summary>
        /// Key of an element's text where the element also has attributes; no XML name starts
        /// with '#', so it never meets an element's or attribute's own name.
        /// </summary>
        private const string ATTRIBUTE_VALUE_PROPERTY = "#text";

        /// <summary>
        /// Attributes are keyed by their bare names, as the JSON reader keys its values.
        /// </summary>
        private const string ATTRIBUTE_ATTR_PREFIX = "";

        #region Constructors

        /// <summary>
        /// The caller's TextReader is queued for disposal only when disposeInput is true. Closing
        /// the XmlTextReader wrapper closes its input too, so it is queued, after the input, only
        /// then as well.
        /// </summary>
        internal XmlReader(TextReader input, bool disposeInput) : base()
        {
            if (disposeInput)
            {
                this.ObjectsToDispose.Push(input);
            }
            this.Input = input;
            _reader = new XmlTextReader(input);
            if (disposeInput)
            {
                this.ObjectsToDispose.Push(_reader);
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Declarations, comments, whitespace and end tags are skipped until an element start tag
        /// is found. Because ReadNode consumes the element through its end tag, the first call on a
        /// typical document returns the whole root tree.
        /// </summary>
        public override object Read()
        {
            while (_reader.Read())
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    var name = _reader.LocalName;
                    return new ReaderObject {{name, this.ReadNode()}};
                }
            }
            return null;
        }

        /// <summary>
        /// Expects the cursor on a non-empty element start tag and consumes everything through its
        /// matching end tag. Example: &lt;a x="1"&gt;hi&lt;/a&gt; yields {x:"1", #text:"hi"}, while
        /// &lt;a&gt;hi&lt;/a&gt; yields "hi". It returns null if the input ends first.
        /// </summary>
        public object ReadNode()
        {
            ReaderObject element = new ReaderObject();

            if (_reader.HasAttributes)
            {
                ReadAttributes(element);
            }

            while (_reader.Read())
            {
                switch (_reader.NodeType)
                {
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        {
                            element.Add(ATTRIBUTE_VALUE_PROPERTY, _reader.Value);
                            break;
                        }
                    case XmlNodeType.Element:
                        {
                            var name = _reader.LocalName;

                            // Empty elements produce no EndElement node, so they are built here
                            // without recursing. One with attributes becomes an object of those
                            // attributes, and one without becomes an empty string.
                            if (_reader.IsEmptyElement)
                            {
                                if (_reader.HasAttributes)
                                {
                                    var item = new ReaderObject();
                                    ReadAttributes(item);
                                    AddChild(element, name, item);
                                }
                                else
                                {
                                    AddChild(element, name, string.Empty);
                                }
                            }
                            else if (element.ContainsKey(name))
                            {
                                // A second child with the same name turns the existing value into
                                // a ReaderArray holding it, and later ones append. Example: three
                                // <i> children give i:["1","2","3"].
                                if (!(element[name] is ReaderArray))
                                {
                                    element[name] = new ReaderArray { element[name] };
                                }
                                (element[name] as ReaderArray).Add(this.ReadNode() ?? string.Empty);
                            }
                            else
                            {
                                element.Add(name, this.ReadNode() ?? string.Empty);
                            }

                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            if (!element.Any())
                            {
                                return string.Empty;
                            }

                            // An element with only text, and no attributes or children, collapses
                            // to the bare string.
                            if (element.Count == 1 && element.ContainsKey(ATTRIBUTE_VALUE_PROPERTY))
                            {
                                return element[ATTRIBUTE_VALUE_PROPERTY];
                            }

                            return element;
                        }
                }
            }

            return null;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// MoveToElement returns the cursor from the last attribute to the element. The next Read
        /// then continues into the element's content instead of stopping on an attribute.
        /// </summary>
        private void ReadAttributes(ReaderObject element)
        {
            while (_reader.MoveToNextAttribute())
            {
                element.Add(ATTRIBUTE_ATTR_PREFIX + _reader.Name, _reader.Value);
            }
            _reader.MoveToElement();
        }

        /// <summary>
        /// Uses the same array promotion as the non-empty child path, so empty and non-empty
        /// repeats of a name merge into one array.
        /// </summary>
        private static void AddChild(ReaderObject element, string name, object value)
        {
            if (!element.ContainsKey(name))
            {
                element.Add(name, value);
                return;
            }
            if (!(element[name] is ReaderArray))
            {
                element[name] = new ReaderArray { element[name] };
            }
            (element[name] as ReaderArray).Add(value);
        }
        #endregion

        #region Private Members

        private readonly XmlTextReader _reader;
        #endregion

        #region Properties

        #region Position
        /// <summary>
        /// Reports the XmlTextReader's current line and column separated by a space, for example "3
        /// 15".
        /// </summary>
        public override string Position
        {
            get
            {
                if (_reader == null) return string.Empty;
                return string.Format("{0} {1}", _reader.LineNumber, _reader.LinePosition);
            }
        }
        #endregion

        #region FindFirstOf

        /// <summary>
        /// Advances node by node and matches the local name of any node type, including end tags.
        /// The cursor is left on the matching node. An empty list never matches, so the whole input
        /// is consumed and null is returned.
        /// </summary>
        protected override string FindFirstOf(ICollection<string> list)
        {
            while (_reader.Read())
            {
                if (list.Any() && list.Contains(_reader.LocalName))
                {
                    return _reader.LocalName;
                }
            }
            return null;
        }
        #endregion

        #endregion
    }
}
