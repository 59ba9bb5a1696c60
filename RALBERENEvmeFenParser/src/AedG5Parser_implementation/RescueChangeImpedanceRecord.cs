/*
 * Annotation tagged by a type string with an optional sub-info list; the type string serves as
 * display name, and the shorter constructor leaves GsaSubInfoList null.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    internal class RescueChangeImpedanceRecord : RescueMetaData
	{
		public string AnnotationType;

		public RescueChangeImpedanceRecord() { }
		public RescueChangeImpedanceRecord(int index, AEDRescueData p, string t, List<GenericSubAnn_SubInfo> l) : base(index, p, l)
		{
			this.AnnotationType = t;
		}

		public RescueChangeImpedanceRecord(int index, AEDRescueData p, string t) : base(index, p)
		{
			this.AnnotationType = t;
		}

		[XmlIgnore]
		public override string AnnotationName { get => this.AnnotationType; }
	}
}
