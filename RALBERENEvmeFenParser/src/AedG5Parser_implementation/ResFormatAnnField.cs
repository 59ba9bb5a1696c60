/*
 * Describes one field inside an annotation by its name, its type text, its offset and its size,
 * all stored without validation.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class ResFormatAnnField
    {
        private string _annFldName;
        private string _annFldType;
        private int _annFldOffset;
        /// <summary>
        /// The size is kept as a string while the offset is an int, so any numeric use of the size
        /// needs parsing first.
        /// </summary>
        private string _annFldSize;

        public ResFormatAnnField()
        {
        }
        public string AnnFldName { get { return _annFldName; } set { _annFldName = value; } }
        public string AnnFldType { get { return _annFldType; } set { _annFldType = value; } }
        public int AnnFldOffset { get { return _annFldOffset; } set { _annFldOffset = value; } }
        public string AnnFldSize { get { return _annFldSize; } set { _annFldSize = value; } }
    }
}
