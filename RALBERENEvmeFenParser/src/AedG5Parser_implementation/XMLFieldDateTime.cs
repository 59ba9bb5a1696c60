/*
 * Adds nothing to XMLField; it only marks a field as date-time typed.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class XMLFieldDateTime : XMLField
    {
        public XMLFieldDateTime()
        {
        }
    }
}
