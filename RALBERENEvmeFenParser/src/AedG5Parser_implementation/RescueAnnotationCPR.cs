/*
 * Holds the fields of one CPR annotation over RescueMetaData's offset and parent link; the
 * constructors set only base state.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	internal class RescueAnnotationCPR : RescueMetaData
	{
		public ushort Start_Impedance;
		public uint Start_Offset;
		public uint End_Offset;
		public uint Timestamps_s;
		public ushort End_Reason;
		public byte CprAnn_Ver;

		public RescueAnnotationCPR() { }
		public RescueAnnotationCPR(int index, AEDRescueData p) : base(index, p) { }
	}
}
