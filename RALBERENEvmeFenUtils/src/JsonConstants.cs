// Written for this build: the JSON node names and fragments of the full disclosure report that
// StringSerializationExtensions reads and writes were missing. Each node is the name its constant
// gives.
namespace RALBEREN.EvmeFen.Utils
{
	internal static class JsonConstants
	{
		public const string GridRootNode = "Grid";
		public const string FormatNode = "Format";

		/// <summary>
		/// Written at the start of the markup entries of a preprocessed report: no entry of its own.
		/// </summary>
		public const string XALimitHeader = "";

		/// <summary>
		/// An audio markup entry, followed by the entry it goes before; {0} is the base64 audio.
		/// </summary>
		public const string CARData = "{{\"" + XMapper.FDAudioDataTag + "\":\"{0}\"}},";

		/// <summary>
		/// Lists whose values are joined into one text ("//value//value...").
		/// </summary>
		public const string RawDataNode = "RawData";
		public const string SpaceNodesNGrid = "SpaceNodes";
		public const string SegmentNodesNGrid = "SegmentNodes";
		public const string SpaceNodeNGrid = "SpaceNode";
		public const string DirectionalMovementNode = "DirectionalMovement";
		public const string SSQGoingpRespirationNode = "Respiration";
		public const string DataColorNode = "DataColor";
		public const string MarkupInfoNode = "MarkupInfo";
		public const string SSQMilliSecondsNode = "MilliSeconds";
		public const string SSQBandwidthNode = "Bandwidth";
		public const string DirectionalEnergyNode = "DirectionalEnergy";
		public const string SSQMillisecondsNode = "Milliseconds";
		public const string SSQSignalNode = "Signal";

		/// <summary>
		/// Goes between two markup entries written as raw property text.
		/// </summary>
		public const string CloseClosePropertyOpenOpen = ",";

		/// <summary>
		/// A repeated text entry is written as a plain text entry.
		/// </summary>
		public const string RepeatedText = "RepeatedText";
		public const string RText = "\"" + RepeatedText + "\"";
		public const string TextReplacement = "\"Text\"";

		/// <summary>
		/// In segment texts, the marker of a silence is written out as text.
		/// </summary>
		public const string RepeatedTextNode = "RepeatedTextNode";
		public const string SilenceMarker = "<silence>";
		public const string SilenceMarkerText = "(silence)";
	}
}
