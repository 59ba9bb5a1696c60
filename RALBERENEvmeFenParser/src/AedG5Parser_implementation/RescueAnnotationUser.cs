/*
 * A user annotation with a description and a name at a sample offset; the name serves as its
 * display name.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	using System.Xml.Serialization;

	internal class RescueAnnotationUser : RescueMetaData
	{
		public string Description;
		public string Name;

		public RescueAnnotationUser() { }
		public RescueAnnotationUser(int index, AEDRescueData p, string description, string name) : base(index, p)
		{
			this.Description = description;
			this.Name = name;
		}

		[XmlIgnore]
		public override string AnnotationName { get => this.Name; }
	}
}
