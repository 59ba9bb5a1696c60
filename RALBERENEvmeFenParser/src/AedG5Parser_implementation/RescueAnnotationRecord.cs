/*
 * Generic annotation tagged by a type string, optionally carrying a sub-info list; the string
 * doubles as its display name.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    internal class RescueAnnotationRecord : RescueMetaData
	{
		public string AnnotationType;

		public RescueAnnotationRecord() { }
		/// <summary>
		/// The list is attached as given; the other constructor leaves GsaSubInfoList null.
		/// </summary>
		public RescueAnnotationRecord(int index, AEDRescueData p, string t, List<GenericSubAnn_SubInfo> l) : base(index, p, l)
		{
			this.AnnotationType = t;
		}

		public RescueAnnotationRecord(int index, AEDRescueData p, string t) : base(index, p)
		{
			this.AnnotationType = t;
		}

		[XmlIgnore]
		public override string AnnotationName { get => this.AnnotationType; }
	}
}
