// Written for this build: the tag names of the full disclosure report that
// StringSerializationExtensions reads and writes were missing. Each is the name its constant gives.
namespace RALBEREN.EvmeFen.Utils
{
	internal static class XMapper
	{
		/// <summary>
		/// The report's information list below the Grid root: an array of objects.
		/// </summary>
		public const string FDZlInfoDataType = "ZlInfo";

		/// <summary>
		/// The list of markup entries in each information object: an array of one-property objects
		/// (segments, texts, audio).
		/// </summary>
		public const string FDMarkupInfoTag = "MarkupInfo";

		/// <summary>
		/// The start of the markup entries, the XA audio section: an audio entry goes in right
		/// after it.
		/// </summary>
		public const string FDZlXaInfoDataType = "[";

		/// <summary>
		/// A markup entry of Ogg Vorbis audio, base64 encoded.
		/// </summary>
		public const string FDAudioDataTag = "AudioData";

		/// <summary>
		/// Text that holds audio data.
		/// </summary>
		public const string FDXAData = "\"" + FDAudioDataTag + "\"";

		/// <summary>
		/// A markup entry of one recorded segment: its audio type, and its duration in seconds and
		/// milliseconds.
		/// </summary>
		public const string FDPhraseListTag = "PhraseList";
		public const string AudioType = "AudioType";
		public const string SilenceAudioValue = "Silence";
		public const string FDSegmentDurationTag = "SegmentDuration";
		public const string FDSecondTag = "Seconds";
		public const string FDMillisecondsTag = "Milliseconds";

		/// <summary>
		/// A markup entry of the text of a segment.
		/// </summary>
		public const string FDSegementTextTag = "SegmentText";
	}
}
