/*
 * Holds one ECG reference sub-annotation: a name, its value as hex text, and an int show setting,
 * each a plain settable property.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class ResFormatECG_refSubAnn
    {
        private string _name;
        private string _hexValue;
        private int _show;

        public ResFormatECG_refSubAnn()
        {
        }
        public string Name { get { return _name; } set { _name = value; } }
        public string HexValue { get { return _hexValue; } set { _hexValue = value; } }
        public int Show{ get { return _show; } set { _show = value; } }
    }
}
