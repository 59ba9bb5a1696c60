/*
 * Holds one ECG data sub-annotation: a name, an id as hex text, and string lists of mask names and
 * mask values.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class ResFormatECG_DataSubAnn
    {
        private string _name;
        private string _hexId;
        /// <summary>
        /// Both lists start null, and nothing here keeps their lengths in step.
        /// </summary>
        private List<string> _maskName;
        private List<string> _maskValue;

        public ResFormatECG_DataSubAnn()
        {
        }

        public string Name { get { return _name; } set { _name = value; } }
        public string HexId { get { return _hexId; } set { _hexId= value; } }
        public List<string> MaskName { get { return _maskName; } set { _maskName = value; } }
        public List<string> MaskValue { get { return _maskValue; } set { _maskValue = value; } }
    }
}
