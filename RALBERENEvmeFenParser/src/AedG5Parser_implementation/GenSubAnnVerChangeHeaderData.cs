/*
 * Holds the fields of one parsed header record as settable properties, an integer version plus
 * strings for identifiers, masks, an eyecatcher and a mask name/value pair, with no logic.
 */
using RALBEREN.EvmeFen.Parser.AedG5Parser_implementation;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    class GenSubAnnVerChangeHeaderData
    {
        public GenSubAnnVerChangeHeaderData()
        { }

        public int HeaderVersion { get; set; }
        public string HexId { get; set; }
        public string HexType_msk { get; set; }
        public string HexNum_pckt_msk { get; set; }
        public string Eyecatcher { get; set; }
        public string DmaskName { get; set; }
        public string DmaskValue { get; set; }
    }
}
