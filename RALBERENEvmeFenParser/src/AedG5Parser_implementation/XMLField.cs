/*
 * Base for a typed settings field that holds its key, current value and default as strings.
 * OrigValue keeps the last accepted value so later edits can be detected.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal abstract class XMLField
    {
        // Stores the original value assigned (for changed value detection)
        public string OrigValue;
        private string _value;
        private string _key;
        private string _defaultValue;

        public XMLField()
        {
        }

        public string Key { get { return _key; } set { _key = value; } }
        public virtual string Value { get { return _value; } set { _value = value; } }
        public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }

        public bool IsDefined { get { return _value != null; } }

        public void AcceptChanges()
        {
            // This reads the backing field, so any override of the virtual Value is bypassed.
            OrigValue = _value;
        }
    }
}
