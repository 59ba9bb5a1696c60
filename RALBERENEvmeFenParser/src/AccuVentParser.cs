// Written for this build: the AccuVent parser was missing; the Resolver registers it and the
// annotation parser hands it the AccuVent and BVM codes, keyed by their XidCode names.
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser
{
    internal class AccuVentParser : IAccuVentParser
    {
        public void Parse(string record, Dictionary<string, object> readerObject, ParseResults parseResults)
        {
            EventType type;
            switch (record)
            {
                case nameof(VersatileXParser.XidCode.AccuVentCableConnected):
                    type = EventType.AccuVentPluggedIn;
                    break;

                case nameof(VersatileXParser.XidCode.AccuVentCableDisconnected):
                    type = EventType.AccuVentUnplugged;
                    break;

                case nameof(VersatileXParser.XidCode.BvmBreathRateTargetSet):
                    type = EventType.BvmBreathRateTargetSet;
                    break;

                case nameof(VersatileXParser.XidCode.BvmVolumeTargetSet):
                    type = EventType.BvmVolumeTargetSet;
                    break;

                default:
                    return;
            }

            parseResults.Events?.Add(new Event(parseResults.Second, parseResults.Millisecond, type));
        }
    }
}
