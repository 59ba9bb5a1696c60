/*
 * Carries one mask entry as three settable strings, with no logic of its own.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    class MskNameValue
    {
        public MskNameValue() { }
        public string MaskName { get; set; }
        public string MaskValue { get; set; }
        public string MultValue { get; set; }
    }
}
