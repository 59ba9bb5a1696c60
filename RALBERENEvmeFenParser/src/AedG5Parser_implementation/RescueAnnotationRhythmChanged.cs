/*
 * Holds the fields of one rhythm-change annotation over RescueMetaData's offset and parent link;
 * the constructors set only base state.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	internal class RescueAnnotationRhythmChanged : RescueMetaData
	{
		// Fields
		public uint ECG_address_present;
		public ushort rate;
		public byte rhythm_type;
		public byte promptReason;

		public RescueAnnotationRhythmChanged() { }
		public RescueAnnotationRhythmChanged(int index, AEDRescueData p) : base(index, p) { }
	}
}
