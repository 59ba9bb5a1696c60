// Written for this build: the pacer event kinds were missing; the annotation parser hands a pacing
// start or an R-wave fault on with the pulse data of the record.
namespace RALBEREN.EvmeFen.Parser
{
    internal enum PACER_EVENT_TYPE
    {
        OPTION_PACING_START,
        OPTION_PACING_R_WAVE_FAULT
    }
}
