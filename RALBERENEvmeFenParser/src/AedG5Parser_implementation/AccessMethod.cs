// Written for this build: the enum was missing; AedIO opens a file for one of these.
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal enum AccessMethod
    {
        Read,
        Write
    }
}
