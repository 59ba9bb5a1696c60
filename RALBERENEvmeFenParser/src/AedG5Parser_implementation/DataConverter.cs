/*
 * Turns XML into XMLFieldData objects in two passes. The first FindFields overload reads a
 * field-specification document and builds typed, empty fields with their limits, and
 * GenerateEmptyConfig runs it on the embedded ConfigV2 resource. The second overload copies values
 * from a saved document into fields found by key, and ParseConfig chains both and accepts the
 * result. ParseXMLToFields makes a string field for each simple child element without any
 * specification, while ToAEDData and ToAEDConfig hand whole files to OutputXMLDocument. Parse
 * failures surface as exceptions from the XML and number parsers; none are caught here.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Parser.Properties;


namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal static class DataConverter
    {

        /// <summary>
        /// Builds a new list and replaces m_Fields.Fields with it, so any fields already present
        /// are discarded. The kind of each field comes from the local name of the first child of
        /// its type node, and each optional limit node sets one property; an absent node leaves
        /// that property at the field's default.
        /// </summary>
        static void FindFields(XmlNode node, XMLFieldData m_Fields, XmlNamespaceManager manager)
        {
            //break Field types into validation requirement groups (ie, string contains no validation requirements, int validate value)
            XMLField xmlField;
            XmlNode fieldNode;
            List<XMLField> Fields;

            Fields = new List<XMLField>();

            foreach (XmlNode fieldSpec in node.SelectNodes(i.eg(-2013789271), manager))
            {
                //get type node, only one expected.
                fieldNode = fieldSpec.SelectSingleNode(i.eg(-2013789255), manager).ChildNodes[0];
                xmlField = null;
                string fieldType = fieldNode.LocalName;
                if (fieldType == i.eg(-2013789308))
                {
                    xmlField = new XMLFieldInt();
                    XmlNode minIntValue = fieldNode.SelectSingleNode(i.eg(-2013789635), manager);
                    if (minIntValue != null)
                    {
                        // Limits are parsed with the en-US number format, so the specification
                        // reads the same under any current culture; bad text throws
                        // FormatException or OverflowException.
                        int minInt = Int32.Parse(minIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldInt)xmlField).MinValue = minInt;
                    }
                    XmlNode maxIntValue = fieldNode.SelectSingleNode(i.eg(-2013789688), manager);
                    if (maxIntValue != null)
                    {
                        int maxInt = Int32.Parse(maxIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldInt)xmlField).MaxValue = maxInt;
                    }
                    XmlNode incIntValue = fieldNode.SelectSingleNode(i.eg(-2013789673), manager);
                    if (incIntValue != null)
                    {
                        // Increments are parsed as unsigned even for signed fields, so a negative
                        // increment throws OverflowException.
                        uint incInt = UInt32.Parse(incIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldInt)xmlField).Increment = incInt;
                    }
                    XmlNode incUIIntValue = fieldNode.SelectSingleNode(i.eg(-2013789597), manager);
                    if (incUIIntValue != null)
                    {
                        uint UIincInt = UInt32.Parse(incUIIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldInt)xmlField).UIIncrement = UIincInt;
                    }
                }
                else if (fieldType == i.eg(-2013789286))
                {
                    xmlField = new XMLFieldUInt();
                    XmlNode minUIntValue = fieldNode.SelectSingleNode(i.eg(-2013789635), manager);
                    if (minUIntValue != null)
                    {
                        UInt32 minUInt = UInt32.Parse(minUIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldUInt)xmlField).MinValue = minUInt;
                    }
                    XmlNode maxUIntValue = fieldNode.SelectSingleNode(i.eg(-2013789688), manager);
                    if (maxUIntValue != null)
                    {
                        UInt32 maxUInt = UInt32.Parse(maxUIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldUInt)xmlField).MaxValue = maxUInt;
                    }
                    XmlNode incUIntValue = fieldNode.SelectSingleNode(i.eg(-2013789673), manager);
                    if (incUIntValue != null)
                    {
                        UInt32 incUInt = UInt32.Parse(incUIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldUInt)xmlField).Increment = incUInt;
                    }
                    XmlNode incUIUIntValue = fieldNode.SelectSingleNode(i.eg(-2013789597), manager);
                    if (incUIUIntValue != null)
                    {
                        UInt32 UIincUInt = UInt32.Parse(incUIUIntValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldUInt)xmlField).UIIncrement = UIincUInt;
                    }
                }
                else if (fieldType == i.eg(-2013789295))
                {
                    xmlField = new XMLFieldString();
                    XmlNode maxStrValue = fieldNode.SelectSingleNode(i.eg(-2013789619), manager);
                    if (maxStrValue != null)
                    {
                        int maxStrInt = Int32.Parse(maxStrValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldString)xmlField).MaxLength = maxStrInt;
                    }
                    XmlNode regExValue = fieldNode.SelectSingleNode(i.eg(-2013789607), manager);
                    if (regExValue != null)
                    {
                        ((XMLFieldString)xmlField).ValidationRegex = regExValue.InnerText;
                    }
                }
                else if (fieldType == i.eg(-2013789214))
                {
                    xmlField = new XMLFieldEnumeration();
                    List<string> enumValues = new List<string>();
                    XmlNode enumValue = fieldNode.SelectSingleNode(i.eg(-2013789512), manager);
                    if (enumValue != null)
                    {
                        foreach (XmlNode enumItem in enumValue.SelectNodes(i.eg(-2013789562), manager))
                        {
                            enumValues.Add(enumItem.InnerText);
                        }
                    }
                    ((XMLFieldEnumeration)xmlField).EnumValues = enumValues;
                }
                else if (fieldType == i.eg(-2013789200))
                {
                    xmlField = new XMLFieldNumericEnumeration();
                    List<int> numericEnumValues = new List<int>();
                    XmlNode numEnumValue = fieldNode.SelectSingleNode(i.eg(-2013789512), manager);
                    if (numEnumValue != null)
                    {
                        foreach (XmlNode enumItem in numEnumValue.SelectNodes(i.eg(-2013789562), manager))
                        {
                            // Unlike the other numbers, these items are parsed with the current
                            // culture.
                            numericEnumValues.Add(Int32.Parse(enumItem.InnerText));
                        }
                    }
                    ((XMLFieldNumericEnumeration)xmlField).EnumValues = numericEnumValues;
                }
                else if (fieldType == i.eg(-2013789223))
                {
                    xmlField = new XMLFieldDouble();
                    XmlNode minDoubleValue = fieldNode.SelectSingleNode(i.eg(-2013789635), manager);
                    if (minDoubleValue != null)
                    {
                        double minDouble = Double.Parse(minDoubleValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldDouble)xmlField).MinValue = minDouble;
                    }
                    XmlNode maxDoubleValue = fieldNode.SelectSingleNode(i.eg(-2013789688), manager);
                    if (maxDoubleValue != null)
                    {
                        double maxDouble = Double.Parse(maxDoubleValue.InnerText, Globals.EnglishUSCulture.NumberFormat);
                        ((XMLFieldDouble)xmlField).MaxValue = maxDouble;
                    }
                }
                else if (fieldType == i.eg(-2013789654))
                {
                    xmlField = new XMLFieldDateTime();
                }
                else
                {
                    // Any other type name stops the whole build, and the fields gathered so far
                    // are not stored, because Fields is assigned only after the loop.
                    throw new NotImplementedException(fieldNode.LocalName);
                }

                XmlNode keyNode = fieldSpec.SelectSingleNode(i.eg(-2013789545), manager);
                // Each spec needs a key node; without one, reading InnerText throws a
                // NullReferenceException.
                xmlField.Key = keyNode.InnerText;
                Fields.Add(xmlField);
            }

            m_Fields.Fields = Fields;
        }

        /// <summary>
        /// Fills values into fields that already exist; keys in the document with no matching field
        /// are skipped but still recorded. pathToFields is a prefix joined to fixed relative paths
        /// for the entry, key, value and default nodes.
        /// </summary>
        static void FindFields(XmlNode node, string pathToFields, XMLFieldData m_Fields, XmlNamespaceManager manager)
        {
            XMLField field;
            List<string> keys = new List<string>();

            foreach (XmlNode fieldNode in node.SelectNodes(pathToFields + i.eg(-2013789463), manager))
            {
                //save key for this field
                string key = fieldNode.SelectSingleNode(pathToFields + i.eg(-2013789446), manager).InnerText;
                keys.Add(key);

                //find the field by querying for it
                field = m_Fields.Get(key);
                if (field != null)
                {
                    //set the value for the field
                    XmlNode valueNode = fieldNode.SelectSingleNode(pathToFields + i.eg(-2013789455), manager);
                    // Each matched field needs a value node, or reading InnerText throws.
                    field.Value = valueNode.InnerText;
                    if (field.Key == NonTranslatedResources.ConfigTimeZone)
                    {
                        // The time zone value is stored as read and then replaced: it must parse
                        // as an integer, and that integer's string form goes through
                        // Calculatetimezone, so "05" is passed on as "5".
                        field.Value = OutputXMLDocument.Calculatetimezone(Int32.Parse(field.Value).ToString());
                    }
                    //used for defaults table
                    if (fieldNode.SelectSingleNode(pathToFields + i.eg(-2013789502), manager) != null)
                    {
                        XmlNode xValueNode = fieldNode.SelectSingleNode(pathToFields + i.eg(-2013789502), manager);
                        // DefaultValue is set only when a default node exists; otherwise the field
                        // keeps its previous default.
                        field.DefaultValue = xValueNode.InnerText;
                    }
                }

            }

            // Replaces the global key list with every key seen, in document order, including
            // unmatched and repeated keys.
            Globals.ConfigKeysList = keys;
        }

        public static AEDConfigurationData GenerateEmptyConfig()
        {
            XmlDocument Doc = new XmlDocument();

            // The specification is reparsed from the embedded ConfigV2 resource on each call, so
            // each call returns a fresh object with its own field list.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(Properties.Resources.ConfigV2)))
            {
                Doc.Load(reader);
            }

            //Set up namespace manager
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(Doc.NameTable);
            // Namespaces come from the root element's attributes: one whose prefix matches the
            // fixed name is registered under its local name, and one whose full name matches it is
            // registered under a second fixed prefix.
            foreach (XmlAttribute attr in Doc.DocumentElement.Attributes)
            {
                if (attr.Prefix == i.eg(-2013789479))
                    nsmgr.AddNamespace(attr.LocalName, attr.Value);

                if (attr.Name == i.eg(-2013789479))
                    nsmgr.AddNamespace(i.eg(-2013789907), attr.Value);
            }

            AEDConfigurationData Data = new AEDConfigurationData();
            FindFields(Doc.DocumentElement, Data, nsmgr);
            return Data;
        }
        /// <summary>
        /// This function converts a saved Summary.xml file
        /// into an AEDSummaryData object
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public static AEDSummaryData ToAEDData(string FilePath)
        {
            OutputXMLDocument OPD = new OutputXMLDocument(FilePath);  //open XML file
            return OPD.ToAEDData();
        }

        public static XmlNode UnWrapSignedXML2(XmlDocument xmlDoc, String prefix, XmlNamespaceManager manager)
        {
            // Returns the first match under the document element, or null when there is none.
            return xmlDoc.DocumentElement.SelectSingleNode(prefix + i.eg(-2013789917), manager); ;
        }

        public static void ParseXMLToFields(XmlNode node, XMLFieldData outputFields)
        {
            List<XMLField> fields = new List<XMLField>();
            foreach (XmlNode fieldNode in node.ChildNodes)
            {
                // Only empty children and children whose first child is text are kept. For
                // <Serial>123</Serial>, the field has key Serial and value 123. A child that
                // starts with an element is skipped, while one that starts with text keeps all of
                // its descendant text in Value.
                if (!fieldNode.HasChildNodes || fieldNode.FirstChild.NodeType == XmlNodeType.Text)
                {
                    XMLField f = new XMLFieldString();
                    f.Key = fieldNode.LocalName;
                    f.Value = fieldNode.InnerText;
                    fields.Add(f);
                }
            }
            // Replaces any existing fields; a node with no qualifying children leaves an empty
            // list.
            outputFields.Fields = fields;
        }

        public static AEDConfigurationData ToAEDConfig(string FilePath)
        {
            OutputXMLDocument OPD = new OutputXMLDocument(FilePath);  //open XML file
            return OPD.ToAEDConfig();
        }

        public static AEDConfigurationData ParseConfig(XmlNode node, string prefix, XmlNamespaceManager manager)
        {
            // The specification must be built first so that the value pass can find fields by key,
            // and AcceptChanges runs only after the values are in place.
            AEDConfigurationData Data = GenerateEmptyConfig();
            FindFields(node, prefix, Data, manager);
            Data.AcceptChanges();
            return Data;
        }
    }
}
