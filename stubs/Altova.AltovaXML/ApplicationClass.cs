// Stand-in for the AltovaXML COM engine (not served by any registry): the members that 015 Model
// calls. The engine itself is not rebuilt; the stylesheet is run by .NET's XslCompiledTransform,
// so only the XSLT 1.0 subset of a stylesheet is supported.
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Altova.AltovaXML
{
    /// <summary>
    /// The engine's application object; hands out its XSLT 2.0 processor.
    /// </summary>
    public class ApplicationClass
    {
        private readonly XSLT2 mXslt2 = new XSLT2();

        public XSLT2 XSLT2
        {
            get { return mXslt2; }
        }
    }

    /// <summary>
    /// XSLT processor: input XML given as text, stylesheet given as a file name.
    /// </summary>
    public class XSLT2
    {
        public string InputXMLFromText { get; set; }
        public string XSLFileName { get; set; }
        public int DotNetExtensionsEnabled { get; set; }
        public string LastErrorMessage { get; private set; }

        public void Execute(string outputFileName)
        {
            using (StreamWriter writer = new StreamWriter(outputFileName))
            {
                transform(writer);
            }
        }

        public string ExecuteAndGetResultAsString()
        {
            StringWriter writer = new StringWriter();
            transform(writer);
            return writer.ToString();
        }

        private void transform(TextWriter writer)
        {
            LastErrorMessage = null;
            try
            {
                XslCompiledTransform xsl = new XslCompiledTransform();
                xsl.Load(XSLFileName);
                using (XmlReader input = XmlReader.Create(new StringReader(InputXMLFromText)))
                {
                    xsl.Transform(input, null, writer);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                throw;
            }
        }
    }
}
