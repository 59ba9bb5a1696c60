// Written for this build (see CprSample.cs): the CPR mode a series filter is run in; the parser
// passes the default.
namespace RALBEREN.EvmeFen.Utilities.PostProcessing
{
    internal enum CprMode
    {
        Default
    }
}
