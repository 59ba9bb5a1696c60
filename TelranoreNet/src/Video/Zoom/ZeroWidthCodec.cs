namespace Telranor.eNet.Video.Zoom
{
    /// <summary>
    /// The zero-width code that carries a device id inside a meeting display name. Its coder is
    /// missing and is not rebuilt: both directions hand back their argument as it is, so names
    /// carry no device id and read back as none (0).
    /// </summary>
    internal static class ZeroWidthCodec
    {
        public static string Encode(string text) => text;

        public static string Decode(string text) => text;
    }
}
