// Written for this build: the AED Plus parser was missing; the factory picks it by the model tag
// of a recording's header. No handler of this model's blocks is in the files (see AedParser.cs).
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    public class AedPlusParser : AedParser
    {
        public AedPlusParser()
        {
            Model = DefibType.AedPlus;
        }
    }
}
