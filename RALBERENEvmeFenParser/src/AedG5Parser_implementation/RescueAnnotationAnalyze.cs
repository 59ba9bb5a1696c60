/*
 * Holds the fields of one analysis annotation on top of RescueMetaData's sample offset and parent
 * link; both constructors only set the base state.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	internal class RescueAnnotationAnalyze : RescueMetaData
	{
		// Fields
		public RescueMetaData.AnalysisEndReason End_Reason;
		public ushort Rhythmx_Error;
		public uint Start_Offset;
		public uint End_Offset;
		public uint Timestamp_s;
		public sbyte Rhythm_Decision;
		public sbyte AnalysisAnn_Ver;

		public RescueAnnotationAnalyze() { }
		public RescueAnnotationAnalyze(int index, AEDRescueData p) : base(index, p) { }
	}
}
