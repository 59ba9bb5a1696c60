/*
 * Gets a device type from a file name by having a new parser factory create a parser for that name
 * and returning that parser's model.
 */
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    public static class ParserExtensions
    {

        public static DefibType FileNameToDeviceType(this string fileName)
        {
            ParserFactory Factory = new ParserFactory();
            var parser = Factory.CreateParser(fileName);
            return parser.Model;
        }
    }
}
