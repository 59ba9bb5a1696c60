/*
 * Annotation tagged by a type string with an optional sub-info list; the type string is its
 * display name, and GsaSubInfoList stays null without the list.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    internal class RescueHVStateRecord : RescueMetaData
	{
		public string AnnotationType;

		public RescueHVStateRecord() { }
		public RescueHVStateRecord(int index, AEDRescueData p, string t, List<GenericSubAnn_SubInfo> l) : base(index, p, l)
		{
			this.AnnotationType = t;
		}

		public RescueHVStateRecord(int index, AEDRescueData p, string t) : base(index, p)
		{
			this.AnnotationType = t;
		}

		[XmlIgnore]
		public override string AnnotationName { get => this.AnnotationType; }
	}
}
