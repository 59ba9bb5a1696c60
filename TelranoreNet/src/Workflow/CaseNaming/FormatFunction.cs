/*
 * Reformats a value that DateTime.TryParse accepts, using Parameters as the format string;
 * 2000/04/11 with yyyy gives 2000. Other values pass through.
 */
using System;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class FormatFunction : ExpressionFunction
    {
        public FormatFunction(string parameters) : base("Format", parameters)
        {
        }

        public override string Parse(string fieldValue)
        {
            if (!DateTime.TryParse(fieldValue, out DateTime date))
            {
                return base.Parse(fieldValue);
            }

            return date.ToString(Parameters);
        }
    }
}
