/*
 * Marks a voice prompt by its numeric reference at a sample offset, and names itself by that
 * number.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	using System.Xml.Serialization;

	internal class RescueAnnotationDiagnosticVoicePrompt : RescueMetaData
	{
		public int VoicePromptRef;

		public RescueAnnotationDiagnosticVoicePrompt() { }
		public RescueAnnotationDiagnosticVoicePrompt(int index, AEDRescueData p, int voicePromptRef) : base(index, p)
		{
			this.VoicePromptRef = voicePromptRef;
		}

		/// <summary>
		/// Returns the reference as decimal text, so 17 gives "17"; XmlIgnore leaves it out of
		/// XmlSerializer output.
		/// </summary>
		[XmlIgnore]
		public override string AnnotationName { get => this.VoicePromptRef.ToString(); }
	}
}
