// Written for this build: the enum was missing. The program (018) asks for a vital-trend PDF with
// TLMPharma; its value is the trend interval handed on, 0 being the report's default.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// The trend algorithm of a vital-trend PDF.
    /// </summary>
    public enum PdfAlgorithmType
    {
        TLMPharma = 0
    }
}
