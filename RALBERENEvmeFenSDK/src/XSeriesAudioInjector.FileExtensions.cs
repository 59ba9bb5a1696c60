// Written for this build: the other half of XSeriesAudioInjector, its file extensions, was
// missing.
namespace RALBEREN.EvmeFen.SDK
{
	public static partial class XSeriesAudioInjector
	{
		/// <summary>
		/// A case file, the JSON full-disclosure report that it holds, and its Ogg Vorbis audio.
		/// </summary>
		private const string ZolExtension = ".zol";
		private const string TempFileExtensionSuffix = ".json";
		private const string OggVorbisExtension = ".ogg";
	}
}
