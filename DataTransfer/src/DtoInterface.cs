/*
 * Sets out what each data transfer object exposes: stored and re-encoded binary, XML, display
 * forms, a descriptor list, a byte count, labelled attributes and its media record.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public interface DtoInterface
    {
        byte[] OriginalBinary//回填
        {
            get;
            set;
        }
        XElement Xml//Model->Domain->XML
        {
            get;
            set;
        }
        /// <summary>
        /// Read-only, unlike Xml, which also has a setter.
        /// </summary>
        XElement XmlDisplay
        {
            get;
        }
        byte[] Binary//Model->Domain->Binary
        {
            get;
            set;
        }
        byte[] BinaryDisplay
        {
            get;
        }
        List<BinaryDescriptor> Tdr//Binary->Domain
        {
            get;
        }
        int TotalByteCount
        {
            get;
        }
        List<DisplayAttribute> DisplayAttributes
        {
            get;
        }
		MediaRecordDto MediaRecord
		{
			get;
		}
    }
}
