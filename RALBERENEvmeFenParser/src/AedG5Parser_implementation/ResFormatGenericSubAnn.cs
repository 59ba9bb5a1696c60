/*
 * Groups the parts of a generic sub-annotation: a header, the header and footer data for a version
 * change, and data types keyed by int. Each part stays null until assigned, because the
 * constructor sets nothing.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class ResFormatGenericSubAnn
    {
        private GenericSubAnnHeader _header;
        private GenSubAnnVerChangeHeaderData _changedVerHeader;
        private GenSubAnnVerChangeFooterData _changedVerFooter;
        /// <summary>
        /// This is keyed by int and stays null until a dictionary is assigned.
        /// </summary>
        private Dictionary<int, GenericSubAnnDataType> _dataTypes;

        public ResFormatGenericSubAnn()
        {
        }

        public GenericSubAnnHeader Header { get { return _header; } set { _header = value; } }
        public GenSubAnnVerChangeHeaderData ChangedVerHeader { get { return _changedVerHeader; } set { _changedVerHeader = value; } }
        public GenSubAnnVerChangeFooterData ChangedVerFooter { get { return _changedVerFooter; } set { _changedVerFooter = value; } }
        public Dictionary<int, GenericSubAnnDataType> DataTypes{ get { return _dataTypes; } set { _dataTypes = value; } }
    }
}
