/*
 * Collects the parts of a format description: annotations keyed by int, ECG block reference and
 * data sub-annotations keyed by string, one generic sub-annotation, and data definitions keyed by
 * string. Each member is a plain property that stays null until assigned, so readers must check it
 * before indexing.
 */
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class ResFormatXmlData
    {
        /// <summary>
        /// This uses int keys, while the other collections here use string keys.
        /// </summary>
        private Dictionary<int, ResFormatAnn> _annotations;
        private Dictionary<string, ResFormatECG_refSubAnn> _ecgBlock_refSubAnn;
        private Dictionary<string, ResFormatECG_DataSubAnn> _ecgBlock_dataSubAnn;
        private ResFormatGenericSubAnn _ecggenericSubAnn;
        private Dictionary<string, DataDefinition> _dataDefinations;

        public ResFormatXmlData()
        {
        }
        public Dictionary<int, ResFormatAnn> Annotations { get { return _annotations; } set { _annotations = value; } }
        public Dictionary<string, ResFormatECG_refSubAnn> EcgBlock_refSubAnn { get { return _ecgBlock_refSubAnn; } set { _ecgBlock_refSubAnn = value; } }
        public Dictionary<string, ResFormatECG_DataSubAnn> EcgBlock_dataSubAnn { get { return _ecgBlock_dataSubAnn; } set { _ecgBlock_dataSubAnn = value; } }
        public ResFormatGenericSubAnn EcggenericSubAnn { get { return _ecggenericSubAnn; } set { _ecggenericSubAnn = value; } }
        public Dictionary<string, DataDefinition> DataDefinations { get { return _dataDefinations; } set { _dataDefinations = value; } }
    }
}
