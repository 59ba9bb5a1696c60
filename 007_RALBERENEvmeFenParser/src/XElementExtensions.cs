// Written for this build: the helpers that load a card file as XML were missing; the X-series
// image splitter reads .Crd files with them. The layout of the newer .tdpx files is in none of the
// files, so they are not read.
using System.IO;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    internal static class XElementExtensions
    {
        internal static XElement ToXElement(this string filePath)
        {
            return File.Exists(filePath) ? XElement.Load(filePath) : null;
        }

        internal static XElement ToXElementFromTDPFile(this string filePath)
        {
            throw new ParserException(Resources.UnknownDataFormat, ExceptionCode.UnknownDataFormat);
        }
    }
}
