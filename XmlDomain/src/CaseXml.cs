/*
 * Writes the opening element of a case, named Case for file version 3 or lower and
 * FullDisclosureRecord otherwise, holding an optional id attribute and a comment.
 */
using Domain;
using System.Xml.Linq;

namespace XmlDomain
{
    public class CaseXml : XmlBase
    {
        private const string XNameCase_v4 = "FullDisclosureRecord";
        public const string XNameUniqueCaseId = "UniqueCaseId";
        public const string XNameCaseId = "CaseId";
        public const string XNameError = "Error";
        public const string XNameCase_v3 ="Case";
        public const string XNameUniqueCaseId_v3 = "UniqueCaseId";

        public static string XNameCase
        {
            get
            {
                if (TdrProperties.XmlFileVersion <= 3)
                {
                    return XNameCase_v3;
                }
                return XNameCase_v4;
            }
        }

        public static XElement ToXml(Domain.Case dobj)
        {
            var xml = new XElement(XNameCase);
            if (TdrProperties.OptionalXml)
            {
                // A null UniqueCaseId is written as an empty string, so the attribute is still
                // present when optional XML is on.
                xml.Add(new XAttribute(XNameUniqueCaseId, dobj.UniqueCaseId != null ? dobj.UniqueCaseId : ""));
            }
            xml.Add(new XComment(" Contains all events related to this case "));
            return xml;        
        }

        public static Domain.Case FromXml(XElement xml)
        {
            return null;
        }
    }
}
