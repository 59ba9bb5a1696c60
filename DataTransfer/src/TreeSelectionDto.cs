/*
 * Describes what is selected in the navigation tree: the kind of node, the tab shown, and
 * whichever keys, case, 12-lead report and record index apply to that node. Each constructor fills
 * one combination of these. Every constructor sets DataRecordIndex, to 0 unless one is passed in,
 * and leaves the fields it does not take null.
 */
namespace DataTransfer
{
    using Domain;
    using Newtonsoft.Json;
    using TdrDomain;
    using XmlDomain;

    public class TreeSelectionDto
    {
        public enum NodeTypeEnum
        {
            /// <summary>
            /// Implicit values run from 0 for CaseList to 6 for Ecg12LeadReportList. The aliases
            /// below are assigned explicitly, so they do not shift these values.
            /// </summary>
            CaseList,
            RecordList,
            DataRecord,
            Case,
            PartitionFolder,
            Ecg12LeadReport,
            Ecg12LeadReportList,
            // Other names the callers use for the same nodes.
            Record = RecordList,
            DataRecordList = RecordList,
            TreeRoot = RecordList,
            Top = RecordList,
            Event = DataRecord,
            DataRecordType = DataRecord,
            CaseSummaryType = Case,
            R12Lead = Ecg12LeadReport,
            A1Report = Ecg12LeadReport,
            R12LeadList = Ecg12LeadReportList,
        }
        public TreeSelectionDto.NodeTypeEnum  NodeType { get; set; }

        public string CaseNodeKey { get; set; }

        public string EventNodeKey { get; set; }

        public CaseDto CaseDto { get; set; }
        public Report12LeadDto Report12LeadDto { get; set; }

        public uint DataRecordIndex { get; set; }

        public string CurrentTabName { get; set; }

        public TreeSelectionDto(TreeSelectionDto.NodeTypeEnum nodeType)
            : this(nodeType, null)
        {
        }
        public TreeSelectionDto(TreeSelectionDto.NodeTypeEnum nodeType, string tabName)
        {
            this.NodeType = nodeType;
            this.DataRecordIndex = 0;
            this.CurrentTabName = tabName;
        }
        /// <summary>
        /// Here the third string is the event key. In the four-argument overload that also takes a
        /// CaseDto, it is the case key.
        /// </summary>
        public TreeSelectionDto(TreeSelectionDto.NodeTypeEnum nodeType, string tabName, string eventNodeKey)
        {
            this.NodeType = nodeType;
            this.EventNodeKey = eventNodeKey;
            this.CurrentTabName = tabName;
            this.DataRecordIndex = 0;
        }
        public TreeSelectionDto(TreeSelectionDto.NodeTypeEnum nodeType, string tabName, string caseNodeKey, CaseDto caseDto)
        {
            this.NodeType = nodeType;
            this.CaseNodeKey = caseNodeKey;
            this.CaseDto = caseDto;
            this.CurrentTabName = tabName;
            this.DataRecordIndex = 0;
        }
        /// <summary>
        /// Sets the report, the event key and the record index, and leaves the case key and CaseDto
        /// null.
        /// </summary>
        public TreeSelectionDto(TreeSelectionDto.NodeTypeEnum nodeType, string tabName, string eventNodeKey, Report12LeadDto report12LeadDto, uint dataRecordIndex)
        {
            this.NodeType = nodeType;
            this.EventNodeKey = eventNodeKey;
            this.Report12LeadDto = report12LeadDto;
            this.DataRecordIndex = dataRecordIndex;
            this.CurrentTabName = tabName;
        }
        /// <summary>
        /// The only overload that sets both keys and the case together with a record index.
        /// </summary>
        public TreeSelectionDto(TreeSelectionDto.NodeTypeEnum nodeType, string tabName, string caseNodeKey, string eventNodeKey, CaseDto caseDto, uint dataRecordIndex)
        {
            this.NodeType = nodeType;
            this.CaseNodeKey = caseNodeKey;
            this.EventNodeKey = eventNodeKey;
            this.CaseDto = caseDto;
            this.DataRecordIndex = dataRecordIndex;
            this.CurrentTabName = tabName;
        }
    }
}
