/*
 * Converts a system log record between its domain object and XML. ToXml writes a root named by
 * file version, then the standard header, the task, a nested Error group, the file and line, an
 * optional Debug pair and a nested SwVer group of four version bytes. FromXml branches on
 * TdrProperties.XmlFileVersion. The version-4 reader expects the nested layout ToXml produces. The
 * version-3 reader reads flat elements and branches again on file version 1 and record version 1
 * for the error code and software version. Exceptions go to mediaInfo.AddException, and the partly
 * built object is returned.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using Domain;

namespace XmlDomain 
{
    public class SystemLogXmlMapper : XmlBase
    {
        /// <summary>
        /// The root is "SysLogEntry" when XmlFileVersion is above 3, otherwise "SystemLog". ToXml
        /// uses the version-4 child names in both cases.
        /// </summary>
        public static string XNameSystemLog
        {
            get { return TdrProperties.XmlFileVersion > 3 ? XNameSystemLog_v4 : XNameSystemLog_v3; }
        }

        public const string XNameSystemLog_v4 = "SysLogEntry";
        public const string XNameTaskOfExecution = "TaskOfExecution";
        public const string XNameErrorCode = "Error";
        public const string XNameErrorCodeValue = "CodeVal";
        public const string XNameErrorCodeCategory = "CodeCat";
        public const string XNameErrorData = "Data";
        public const string XNameFile = "File";
        public const string XNameLine = "Line";
        public const string XNameDebug = "Debug";
        public const string XNameSoftwareVersionNumber = "SwVer";
        public const string XNameSoftwareVersionMajor = "Major";
        public const string XNameSoftwareVersionMinor = "Minor";
        public const string XNameSoftwareVersionRevision = "Rev";
        public const string XNameSoftwareVersionBuild = "Bld";

        /// <summary>
        /// Version-3 names. This layout is flat: the error data are two separate elements, and the
        /// software version is either four elements or one number.
        /// </summary>
        public const string XNameSystemLog_v3 = "SystemLog";
        public const string XNameTaskOfExecution_v3 = "TaskOfExecution";
        public const string XNameErrorCode_v3 = "ErrorCode";
        public const string XNameErrorCodeValue_v3 = "ErrorCodeValue";
        public const string XNameErrorCodeCategory_v3 = "ErrorCodeCategory";
        public const string XNameErrorData1_v3 = "ErrorData1";
        public const string XNameErrorData2_v3 = "ErrorData2";
        public const string XNameFile_v3 = "File";
        public const string XNameLine_v3 = "Line";
        public const string XNameSoftwareVersionNumber_v3 = "SoftwareVersionNumber";
        public const string XNameSoftwareVersionMajor_v3 = "SoftwareVersionMajor";
        public const string XNameSoftwareVersionMinor_v3 = "SoftwareVersionMinor";
        public const string XNameSoftwareVersionRevision_v3 = "SoftwareVersionRevision";
        public const string XNameSoftwareVersionBuild_v3 = "SoftwareVersionBuild";

        /// <summary>
        /// Maps from a Domain Layer object to an XElement
        /// </summary>
        /// <param name="dobj">Domain Layer System log instance.</param>
        /// <param name="mediaInfo">Media information.</param>
        /// <returns></returns>
        public static XElement ToXml(SystemLog dobj, IMediaInfo mediaInfo)
        {
            XElement xmlObj = new XElement(XNameSystemLog);
            try
            {
                //Optional stuff first.
                if (TdrProperties.OptionalXml)
                {
                    // The record-version attribute is written only in optional mode; FromXmlV4Plus
                    // defaults it to 2, not 1.
                    xmlObj.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
                }

                //Standard header
                xmlObj.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));

                //Tasked stuff
                xmlObj.Add(ValidXmlString(XNameTaskOfExecution, dobj.TaskOfExecution));
                // Error groups the value and category. Its Data child is present only in optional
                // mode.
                XElement errorCode = new XElement(XNameErrorCode);
                errorCode.Add(new XElement(XNameErrorCodeValue, dobj.ErrorCodeValue));
                errorCode.Add(new XElement(XNameErrorCodeCategory, dobj.ErrorCodeCategory));
                if (TdrProperties.OptionalXml)
                {
                    // The two uint data words are joined by one space, for example 5 and 12 give
                    // "5 12". FromXmlV4Plus splits on spaces to recover them.
                    errorCode.Add(new XElement(XNameErrorData, string.Format("{0} {1}", dobj.ErrorData1, dobj.ErrorData2)));
                }
                xmlObj.Add(errorCode);
                xmlObj.Add(ValidXmlString(XNameFile,dobj.File));
                xmlObj.Add(new XElement(XNameLine, dobj.Line));
                // SwVer is built here but appended after Debug, so the resulting order is File,
                // Line, Debug (optional), SwVer.
                XElement swVer = new XElement(XNameSoftwareVersionNumber);
                swVer.Add(new XElement(XNameSoftwareVersionMajor, dobj.SoftwareVersionMajor));
                swVer.Add(new XElement(XNameSoftwareVersionMinor, dobj.SoftwareVersionMinor));
                swVer.Add(new XElement(XNameSoftwareVersionRevision, dobj.SoftwareVersionRevision));
                swVer.Add(new XElement(XNameSoftwareVersionBuild, dobj.SoftwareVersionBuild));

                //Optional stuff , continued...
                if (TdrProperties.OptionalXml)
                {
                    // The Debug bytes use the same space-separated pair format as the error data.
                    xmlObj.Add(new XElement(XNameDebug, string.Format("{0} {1}", dobj.Debug1, dobj.Debug2)));
                }

                xmlObj.Add(swVer);
            }
            catch (Exception ex)
            {
                mediaInfo.AddException(ex);
            }

            return xmlObj;
        }

        /// <summary>
        /// Maps an XElement object to a boundary model system log data record.
        /// </summary>
        /// <param name="xml">xml element of system log type.</param>
        /// <param name="mediaInfo">Media info.</param>
        /// <returns></returns>
        public static SystemLog FromXml(XElement xml, IMediaInfo mediaInfo)
        {
            SystemLog dobj = new SystemLog();

            try
            {
                // The version is read from global state at call time and must be set before any
                // record is read.
                if (TdrProperties.XmlFileVersion > 3)
                {
                    FromXmlV4Plus(xml, mediaInfo, dobj);
                }
                else
                {
                    FromXmlV3Minus(xml, mediaInfo, dobj);
                }

            }
            catch( Exception ex )
            {
                mediaInfo.AddException(ex);
            }

            return dobj;
        }

        private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, SystemLog dobj)
        {
            dobj.Header = StandardHeaderXmlMapper.FromXml(
                xml.Element(StandardHeaderXmlMapper.XNameStandardHeader),
                mediaInfo);

            dobj.Header.RecordId = RecordId.SystemLog;
            // Unlike the other mappers, a missing TdrRecVer defaults to 2 here.
            dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", 2.ToString()));

            // Task and file default to "" in this reader but to "0" in FromXmlV3Minus.
            dobj.TaskOfExecution = GetValue(xml, XNameTaskOfExecution, "");
            var errorCode = xml.Element(XNameErrorCode);
            // Value and category are read from inside the Error element, not from the root.
            dobj.ErrorCodeValue = GetUshortValue(errorCode, XNameErrorCodeValue, 0, mediaInfo);
            dobj.ErrorCodeCategory = GetUshortValue(errorCode, XNameErrorCodeCategory, 0, mediaInfo);
            // A missing Data element gives "0 0", so both words are zero. RemoveEmptyEntries makes
            // "5  12" still yield two parts. A lone "5" sets only ErrorData1, and ErrorData2 keeps
            // its constructed value.
            var errorData = GetValue(errorCode, XNameErrorData, "0 0")
                .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (errorData.Length > 0)
            {
                dobj.ErrorData1 = uint.Parse(errorData[0]);
            }
            if (errorData.Length > 1)
            {
                dobj.ErrorData2 = uint.Parse(errorData[1]);
            }
            dobj.File = GetValue(xml, XNameFile, "");
            dobj.Line = ushort.Parse(GetValue(xml, XNameLine, "0"));
            //Optional thing.
            var debug = GetValue(xml, XNameDebug, "0 0")
                .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (debug.Length > 0)
            {
                dobj.Debug1 = byte.Parse(debug[0]);
            }
            if (debug.Length > 1)
            {
                dobj.Debug2 = byte.Parse(debug[1]);
            }

            // The four version bytes are read from inside the SwVer element.
            var softwareVersionNumber = xml.Element(XNameSoftwareVersionNumber);
            dobj.SoftwareVersionMajor = byte.Parse(GetValue(softwareVersionNumber,
                XNameSoftwareVersionMajor, "0"));
            dobj.SoftwareVersionMinor = byte.Parse(GetValue(softwareVersionNumber,
                XNameSoftwareVersionMinor, "0"));
            dobj.SoftwareVersionRevision = byte.Parse(GetValue(softwareVersionNumber,
                XNameSoftwareVersionRevision, "0"));
            dobj.SoftwareVersionBuild = byte.Parse(GetValue(softwareVersionNumber,
                XNameSoftwareVersionBuild, "0"));
        }

        private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, SystemLog dobj)
        {
            //Standard header
            dobj.Header = StandardHeaderXmlMapper.FromXml(
                xml.Element("StandardHeader"),
                mediaInfo);
            // RecordId and RecordVersion are required attributes in this layout. A missing one
            // throws, and FromXml records the exception.
            dobj.Header.RecordId =
                byte.Parse(xml.Attribute("RecordId").Value);
            dobj.Header.RecordVersion =
                byte.Parse(xml.Attribute("RecordVersion").Value);
            dobj.TaskOfExecution = GetValue(xml, XNameTaskOfExecution, "0");
            //Error code
            if (TdrProperties.XmlFileVersion > 1)
            {
                dobj.ErrorCodeValue =
                    ushort.Parse(GetValue(xml, XNameErrorCodeValue_v3, "0"));
                dobj.ErrorCodeCategory =
                    ushort.Parse(GetValue(xml, XNameErrorCodeCategory_v3, "0"));
            }
            else
            {
                dobj.ErrorCode =
                    uint.Parse(GetValue(xml, XNameErrorCode_v3, "0"));
            }
            // In this layout the two error data words are separate elements rather than one
            // space-separated Data element.
            dobj.ErrorData1 =
                uint.Parse(GetValue(xml, XNameErrorData1_v3, "0"));
            dobj.ErrorData2 =
                uint.Parse(GetValue(xml, XNameErrorData2_v3, "0"));

            dobj.File = GetValue(xml, XNameFile, "0");
            dobj.Line = ushort.Parse(GetValue(xml, XNameLine, "0"));
            //Version 1 of system log does not contain software version
            if (dobj.Header.RecordVersion > 1)
            {
                // File version 1 stores a single uint SoftwareVersionNumber; later versions store
                // four separate bytes.
                if (TdrProperties.XmlFileVersion > 1)
                {
                    dobj.SoftwareVersionMajor =
                    byte.Parse(GetValue(xml, XNameSoftwareVersionMajor_v3, "0"));
                    dobj.SoftwareVersionMinor =
                        byte.Parse(GetValue(xml, XNameSoftwareVersionMinor_v3, "0"));
                    dobj.SoftwareVersionRevision =
                        byte.Parse(GetValue(xml, XNameSoftwareVersionRevision_v3, "0"));
                    dobj.SoftwareVersionBuild =
                        byte.Parse(GetValue(xml, XNameSoftwareVersionBuild_v3, "0"));
                }
                else
                {
                    dobj.SoftwareVersionNumber =
                        uint.Parse(GetValue(xml, XNameSoftwareVersionNumber_v3, "0"));
                }
            }           
        }
    }   
}
