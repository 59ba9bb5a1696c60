/*
 * Holds one annotation's description: its name, value, size and its named fields. All four are
 * plain settable properties with no checks or defaults.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class ResFormatAnn
    {
        private string _annName;
        private int _annValue;
        private int _annSize;
        /// <summary>
        /// This stays null until it is set, because the constructor creates no dictionary, so code
        /// that adds fields must assign one first.
        /// </summary>
        private Dictionary<string, ResFormatAnnField> _annFields;

        public ResFormatAnn()
        {
        }
        public string AnnName { get { return _annName; } set { _annName = value; } }
        public int AnnValue { get { return _annValue; } set { _annValue = value; } }
        public int AnnSize { get { return _annSize; } set { _annSize = value; } }
        public Dictionary<string, ResFormatAnnField> AnnFields { get { return _annFields; } set { _annFields = value; } }
    }
}
