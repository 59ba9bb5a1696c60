/*
 * Supplies a fallback for an empty field value. DefaultValue is the parameters with surrounding
 * whitespace trimmed, and Parse returns it for null or empty input, otherwise passing the value
 * through.
 */
using System.Text.RegularExpressions;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class DefaultFunction : ExpressionFunction
    {
        public string DefaultValue { get; private set; }

        public DefaultFunction(string parameters) : base("Default", parameters)
        {
            // Parameters containing a line break fail this match, leaving DefaultValue null.
            Regex regex = new Regex(@"^\s*(.*?)\s*$");
            Match match = regex.Match(Parameters);

            if (match.Success)
            {
                DefaultValue = match.Groups[1].Value;
            }
        }

        public override string Parse(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue) || fieldValue.Equals(""))
            {
                if (!string.IsNullOrEmpty(DefaultValue))
                {
                    return DefaultValue;
                }
            }

            return base.Parse(fieldValue);
        }
    }
}
