/*
 * Holds two enums for case naming: the kinds of expression part, and the conditions named for
 * skipping a part.
 */
using Telranor.eNet.Workflow.Controls;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public enum ExpressionType
    {
        FieldValue, CaseType, CheckBoxGroup, SpecialValue, Text
    }

    public enum SkipIfType
    {
        None, ValueEmpty, AnyEmpty, AllEmpty, AllEqualToValue, AllEqualToValues
    }
}
