/*
 * Holds device, firmware and language-version details with a timestamp and description. Only the
 * parameterless constructor exists, so Parent is null, ElapsedTime reports zero, and DataOffset is
 * 0 until set.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	using System.Xml.Serialization;

	internal class RescueAnnotationUserDefined : RescueMetaData
	{
		// Fields
		public byte Hardware_Ver;
		public byte Firmware_Major_Ver;
		public byte Firmware_Minor_Ver;
		public string Serial_Num;
		public string Model_Num;

		public byte DefaultLang_Packet_Format_Major_Ver;
		public byte DefaultLang_Packet_Format_Minor_Ver;
		public byte DefaultLang_Packet_Format_SubMajor_Ver;
		public byte DefaultLang_Packet_Format_SubMinor_Ver;

		public byte DefaultLang_Major_Ver;
		public byte DefaultLang_Minor_Ver;
		public byte DefaultLang_SubMajor_Ver;
		public byte DefaultLang_SubMinor_Ver;

		public byte AlternateLang_Packet_Format_Major_Ver;
		public byte AlternateLang_Packet_Format_Minor_Ver;
		public byte AlternateLang_Packet_Format_SubMajor_Ver;
		public byte AlternateLang_Packet_Format_SubMinor_Ver;

		public byte AlternateLang_Major_Ver;
		public byte AlternateLang_Minor_Ver;
		public byte AlternateLang_SubMajor_Ver;
		public byte AlternateLang_SubMinor_Ver;

		public uint Timestamp_s;
		public byte Device_Info_Ann_Ver;

		public string Description;

		public RescueAnnotationUserDefined() { }

		/// <summary>
		/// The display name is the Description text, which is null until assigned; XmlIgnore keeps
		/// it out of XmlSerializer output.
		/// </summary>
		[XmlIgnore]
		public override string AnnotationName { get => this.Description; }
	}
}
