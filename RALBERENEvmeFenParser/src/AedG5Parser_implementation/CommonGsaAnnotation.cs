// Written for this build: the enum of the generic sub-annotation prompts was missing. The codes
// that the device writes for these prompts are in none of the files, so the members take
// negative values that no code read from a recording matches: these prompts are not decoded.
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal enum CommonGsaAnnotation
    {
        PushHarder = -1,
        PushFaster = -2,
        PushSlower = -3,
        PushSofter = -4
    }
}
