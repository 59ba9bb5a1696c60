/*
 * Holds only the "Empty" element name and declares no mapping methods.
 */
namespace XmlDomain
{
    public class EmptyXmlMapper : XmlBase
    {
        public const string XNameEmpty = "Empty";
    }
}
