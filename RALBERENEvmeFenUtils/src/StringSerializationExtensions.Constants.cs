// Written for this build: the other half of StringSerializationExtensions, the constants it
// reads, was missing. They stand here, beside their only caller, so that the shared Constants of
// RALBEREN.EvmeFen.Resource (the font of the trace listener) keep their name.
namespace RALBEREN.EvmeFen.Utils
{
	public static partial class StringSerializationExtensions
	{
		private static class Constants
		{
			/// <summary>
			/// The audio beside a full disclosure report: Ogg Vorbis, the only kind OggUtils reads.
			/// </summary>
			public const string XADataFileExt = ".ogg";

			/// <summary>
			/// The record viewer's key; its default value is the folder that holds the viewer's
			/// XmlSchema folder.
			/// </summary>
			public const string FDApplicationRegPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\RALBEREN\TDRViewer";
		}
	}
}
