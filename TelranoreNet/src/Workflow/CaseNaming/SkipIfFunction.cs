/*
 * Parses the argument text of a SkipIf expression function into a skip rule. The function name
 * selects the SkipIfType, and the parameter string is cut into SkipIfField entries: a field name
 * plus, for the equal-to-value forms, the value it is compared with. All of this happens once in
 * the constructor, and Parse passes straight through to the base class. An unrecognised name
 * leaves SkipIfType at its default and the field list empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class SkipIfFunction : ExpressionFunction
    {
        public SkipIfType SkipIfType { get; private set; }
        public List<SkipIfField> SkipIfFields { get; private set; }
        
        /// <summary>
        /// Name and Parameters are read after the base constructor sets them. Null or empty
        /// parameters leave the list empty for every type.
        /// </summary>
        public SkipIfFunction(string name, string parameters) : base(name, parameters)
        {
            SkipIfFields = new List<SkipIfField>();
            switch (Name)
            {
                case "SkipIfEmpty":
                    //skipif expression format looks like {SkipIfEmpty("fieldName")}
                    SkipIfType = SkipIfType.ValueEmpty;

                    // The whole parameter string, trimmed, becomes one field name; commas are not
                    // split here.
                    if (!String.IsNullOrEmpty(Parameters))
                    {
                        var field = new SkipIfField();
                        field.FieldName = Parameters.Trim();
                        SkipIfFields.Add(field);
                    }
                    break;
                case "SkipIfAllEmpty":
                    //skipif expression format looks like {SkipIfAllEmpty("field1", "field2")}
                    SkipIfType = SkipIfType.AllEmpty;
                    // Here and for SkipIfAnyEmpty, each comma-separated name is trimmed, and the
                    // new list replaces the empty one.
                    if (!String.IsNullOrEmpty(Parameters))
                    {
                        SkipIfFields = Parameters.Split(',').Select(v => new SkipIfField() { FieldName = v.Trim() }).ToList();
                    }
                    break;
                case "SkipIfAnyEmpty":
                    //skipif expression format looks like {SkipIfAnyEmpty("field1", "field2")}
                    SkipIfType = SkipIfType.AnyEmpty;
                    if (!String.IsNullOrEmpty(Parameters))
                    {
                        SkipIfFields = Parameters.Split(',').Select(v => new SkipIfField() { FieldName = v.Trim() }).ToList();
                    }
                    break;
                case "SkipIfAllEqualToValue":
                    //skipif expression format looks like {SkipIfAllEqualToValue("field1", "field2", "value")}
                    SkipIfType = SkipIfType.AllEqualToValue;
                    // The last item is the value shared by every earlier name: "a,b,x" gives (a,x)
                    // and (b,x). Fewer than two items give no fields, and no item is trimmed.
                    if (!String.IsNullOrEmpty(Parameters))
                    {
                        var param = Parameters.Split(',').ToList();
                        if (param.Count >= 2)
                        {
                            for (int i = 0; i < param.Count - 1; i++)
                            {
                                SkipIfFields.Add(new SkipIfField() { FieldName = param[i], SkipValue = param[param.Count - 1] });
                            }
                        }
                    }
                    break;
                case "SkipIfAllEqualToValues":
                    //skipif expression format looks like {SkipIfAllEqualToValues("field1", "value1", "field2", "value2")}
                    SkipIfType = SkipIfType.AllEqualToValues;
                    if (!String.IsNullOrEmpty(Parameters))
                    {
                        // Items pair up as name then value: "a,1,b,2" gives (a,1) and (b,2). With
                        // an odd count the last name has no partner and is dropped, so "a,1,b"
                        // gives only (a,1).
                        var param = Parameters.Split(',').ToList();
                        if (param.Count >= 2)
                        {
                            for (int i = 0; i < param.Count - 1; i += 2)
                            {
                                SkipIfFields.Add(new SkipIfField() { FieldName = param[i], SkipValue = param[i + 1] });
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            
        }

        public override string Parse(string fieldValue)
        {
            return base.Parse(fieldValue);
        }
    }
                
    public class SkipIfField
    {
        public string FieldName { get; set; }
        /// <summary>
        /// Defaults to empty text for entries built without a value.
        /// </summary>
        public string SkipValue { get; set; } = string.Empty;
    }

}
