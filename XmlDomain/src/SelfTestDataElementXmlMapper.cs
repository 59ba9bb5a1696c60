/*
 * Maps a self-test result to and from XML, with element names chosen by
 * TdrProperties.XmlFileVersion. ToXml writes the version-4 layout: decimal test id, status and
 * device code, four 32-bit fields as eight-digit hex, and the four test-data values joined into
 * one space-separated element. FromXml calls FromXmlV4Plus above version 3 and FromXmlV3Minus
 * otherwise; the older layout uses longer names and one element per test-data value. No exception
 * is caught here, so parse failures reach the caller.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Domain;
using System.Globalization;

namespace XmlDomain
{
    /// <summary>
    /// Custom mapper for Domain object.
    /// </summary>
    public class SelfTestDataElementXmlMapper : XmlBase
    {
        #region V4 XML element names.
        public const string XNameSelfTest_v4 = "SelfTest";
        public const string XNameTestId = "TestType";
        public const string XNameTestStatus = "TestStat";
        public const string XNameDeviceStatusCode = "DevStatCode";
        public const string XNameTestSet = "TestSet";
        public const string XNameTestsPassed = "TestsPassed";
        public const string XNameTestsFailed = "TestsFailed";
        public const string XNameTestData = "TestData";
        #endregion

        #region V3 XML element names.
        /// <summary>
        /// The v3 and v4 root names are the same text, so XNameSelfTest returns "SelfTest" for
        /// every version.
        /// </summary>
        public const string XNameSelfTest_v3 = "SelfTest";
        public const string XNameTestId_v3 = "TestId";
        public const string XNameTestStatus_v3 = "TestStatus";
        public const string XNameDeviceStatusCode_v3 = "DeviceStatusCode";
        public const string XNameTestSet_v3 = "TestSet";
        public const string XNameTestsPassed_v3 = "TestsPassed";
        public const string XNameTestsFailed_v3 = "TestsFailed";
        public const string XNameTestData1_v3 = "TestData1";
        public const string XNameTestData2_v3 = "TestData2";
        public const string XNameTestData3_v3 = "TestData3";
        public const string XNameTestData4_v3 = "TestData4";
        #endregion

        public static string XNameSelfTest
        {
            get
            {
                // Versions 3 and below take the v3 name, the same split that FromXml makes with
                // XmlFileVersion > 3.
                return (TdrProperties.XmlFileVersion <= 3 ? XNameSelfTest_v3 : XNameSelfTest_v4);
            }
        }


        /// <summary>
        /// Map from the domain object to an xml file element.
        /// Do error handling inside this method?
        /// </summary>
        /// <param name="dobj"></param>
        /// <returns></returns>
        public static XElement ToXml(SelfTestDataElement dobj)
        {
            XElement xml = new XElement(XNameSelfTest);
            // Child names come from the v4 set whatever XmlFileVersion is; only the root name goes
            // through the version check.
            xml.Add(new XElement(XNameTestId, dobj.TestId.ToString()));
            xml.Add(new XElement(XNameTestStatus, dobj.TestStatus.ToString()));
            xml.Add(new XElement(XNameDeviceStatusCode, dobj.DeviceStatusCode.ToString()));
            // "X8" gives eight uppercase hex digits with leading zeros, so 255 becomes "000000FF";
            // the readers parse it back with NumberStyles.HexNumber, which accepts no "0x" prefix.
            xml.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));
            xml.Add(new XElement("TestSet", dobj.TestSet.ToString("X8")));
            xml.Add(new XElement("TestsPassed", dobj.TestsPassed.ToString("X8")));
            xml.Add(new XElement("TestsFailed", dobj.TestsFailed.ToString("X8")));
            // Values are joined as decimal with single spaces, so 5, 0, 12, 7 gives "5 0 12 7",
            // which FromXmlV4Plus splits back apart.
            xml.Add(new XElement(XNameTestData, string.Format("{0} {1} {2} {3}",
                dobj.TestData1, dobj.TestData2, dobj.TestData3, dobj.TestData4)));

            return xml;
        }


        /// <summary>
        /// Map from an xml file element to a domain object.
        /// Do error handling inside this method?
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static SelfTestDataElement FromXml(XElement xml, DomainDataRecord container)
        {
            SelfTestDataElement dobj = new SelfTestDataElement(container);

            if (TdrProperties.XmlFileVersion > 3)
            {
                FromXmlV4Plus(xml, dobj);
            }
            else
            {
                FromXmlV3Minus(xml, dobj);
            }
            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, SelfTestDataElement dobj)
        {
            // byte.Parse throws for text outside 0 to 255, such as "300", and nothing here catches
            // it.
            dobj.TestId = byte.Parse(GetValue(xml, XNameTestId, "0"));
            dobj.TestStatus = byte.Parse(GetValue(xml, XNameTestStatus, "0"));
            dobj.DeviceStatusCode = ushort.Parse(GetValue(xml, XNameDeviceStatusCode, "0"));
            // These four names are the same in both layouts and are parsed as hex, matching the
            // "X8" output.
            dobj.XidCode = uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            dobj.TestSet = uint.Parse(GetValue(xml, "TestSet", "0"), NumberStyles.HexNumber);
            dobj.TestsPassed = uint.Parse(GetValue(xml, "TestsPassed", "0"), NumberStyles.HexNumber);
            dobj.TestsFailed = uint.Parse(GetValue(xml, "TestsFailed", "0"), NumberStyles.HexNumber);

            // Splitting on spaces with RemoveEmptyEntries skips repeated spaces, so "1  2" yields
            // two values.
            string[] testDataStrings = GetValue(xml, XNameTestData, "0 0 0 0").Split(new string[] { " " },
                StringSplitOptions.RemoveEmptyEntries);
            // Each value is set only if its token exists: for "7 8", TestData1 is 7 and TestData2
            // is 8, the last two are left unchanged, and tokens past the fourth are ignored.
            if (testDataStrings.Length >= 1)
            {
                dobj.TestData1 = uint.Parse(testDataStrings[0]);
            }
            if (testDataStrings.Length >= 2)
            {
                dobj.TestData2 = uint.Parse(testDataStrings[1]);
            }
            if (testDataStrings.Length >= 3)
            {
                dobj.TestData3 = uint.Parse(testDataStrings[2]);
            }
            if (testDataStrings.Length >= 4)
            {
                dobj.TestData4 = uint.Parse(testDataStrings[3]);
            }
        }


        private static void FromXmlV3Minus(XElement xml, SelfTestDataElement dobj)
        {
            dobj.TestId = byte.Parse(GetValue(xml, XNameTestId_v3, "0"));
            dobj.TestStatus = byte.Parse(GetValue(xml, XNameTestStatus_v3, "0"));
            dobj.DeviceStatusCode = ushort.Parse(GetValue(xml, XNameDeviceStatusCode_v3, "0"));
            dobj.XidCode = uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            dobj.TestSet = uint.Parse(GetValue(xml, "TestSet", "0"), NumberStyles.HexNumber);
            dobj.TestsPassed = uint.Parse(GetValue(xml, "TestsPassed", "0"), NumberStyles.HexNumber);
            dobj.TestsFailed = uint.Parse(GetValue(xml, "TestsFailed", "0"), NumberStyles.HexNumber);
            // The older layout stores each test-data value in its own decimal element.
            dobj.TestData1 = uint.Parse(GetValue(xml, XNameTestData1_v3, "0"));
            dobj.TestData2 = uint.Parse(GetValue(xml, XNameTestData2_v3, "0"));
            dobj.TestData3 = uint.Parse(GetValue(xml, XNameTestData3_v3, "0"));
            dobj.TestData4 = uint.Parse(GetValue(xml, XNameTestData4_v3, "0"));
        }
    }
}
