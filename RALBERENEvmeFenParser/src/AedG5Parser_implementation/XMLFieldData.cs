/*
 * Keeps XMLField objects keyed by their Key and lets them be read, changed, replaced or merged
 * from another set. Name lookups return null instead of throwing, and AcceptFieldChanges snapshots
 * every field's current value as its original.
 */
using System.Collections.Generic;
using System.Collections;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal abstract class XMLFieldData
    {
        // Contains all supported XML fields
        public Dictionary<string, XMLField> _fields;

        // Default constructor
        public XMLFieldData()
        {
            _fields = new Dictionary<string, XMLField>();
        }

        public void ImportValues(XMLFieldData otherData, bool keepDefinedVals) { 
            ImportValues(otherData.Fields, keepDefinedVals);
        }

        public void ImportValues(IEnumerable<XMLField> fieldList, bool keepDefinedVals)
        {
            XMLField existingField;
            // For a key that already exists, only the incoming Value transfers, and only when
            // keepDefinedVals is true; the existing field's other settings stay. For a new key,
            // the incoming object itself is stored, so both sets then share that instance.
            foreach (XMLField reqField in fieldList)
            {
                // A null Key throws here, because Dictionary.ContainsKey rejects null.
                existingField = Get(reqField.Key);

                // If existing field is not null, set the value and continue
				if (existingField != null)
                {
                    if(keepDefinedVals)
                        existingField.Value = reqField.Value;
                    continue;
                }

                // Value not yet set, so explicitly set it
                _fields[reqField.Key] = reqField;
            }
        }

        public IEnumerable<XMLField> Fields { 
            get { 
                // This returns the dictionary's live value view, so later additions show through
                // it.
                return _fields.Values; 
            } 
            // Setting replaces the whole dictionary, and with duplicate keys the last field wins.
            set {
                _fields = new Dictionary<string, XMLField>();
                foreach (XMLField @field in value)
                {
                    _fields[@field.Key] = @field;
                }
            } 
        }

        public void AcceptFieldChanges()
        {
            foreach (XMLField field in _fields.Values)
            {
                field.AcceptChanges();
            }
        }

        public XMLField Get(string name)
        {
            // A missing name yields null rather than a KeyNotFoundException.
            return _fields.ContainsKey(name) ? _fields[name] : null;
        }

        protected string GetValueString(string name)
        {
            XMLField field = Get(name);
            // This gives null both for an unknown name and for a field that has no value.
            return field?.Value;
        }
        protected void ModifyValueString(string name, string value)
        {
            XMLField field = Get(name);
            // Unknown names are silently ignored, and no field is added.
            if (field != null)
            {
                field.Value = value;
            }
        }
    }
}
