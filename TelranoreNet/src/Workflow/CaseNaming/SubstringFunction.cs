/*
 * Cuts a value by start and length written as two plain integers, such as Substring(2,3).
 * Parameters in any other form leave both at -1, and values then pass through.
 */
using System.Text.RegularExpressions;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class SubstringFunction : ExpressionFunction
    {
        public int SubstringStartIndex { get; private set; } = -1;
        public int SubstringLength { get; private set; } = -1;

        public SubstringFunction(string parameters) : base("Substring", parameters)
        {
            Regex regex = new Regex(@"^(\d+),(\d+)$");
            Match match = regex.Match(Parameters);

            if (match.Success)
            {
                SubstringStartIndex = int.Parse(match.Groups[1].Value);
                SubstringLength = int.Parse(match.Groups[2].Value);
            }
        }

        public override string Parse(string fieldValue)
        {
            // On ABCDEFG, Substring(2,3) gives CDE. On ABCD it would run past the end, so the tail
            // CD is returned. A start beyond the length gives an empty string. Null never arrives
            // from Expression.GetValue.
            if (SubstringStartIndex >= 0 && SubstringLength >= 0)
            {
                if (SubstringStartIndex > fieldValue.Length)
                {
                    return "";
                }

                if (SubstringStartIndex + SubstringLength > fieldValue.Length)
                {
                    return fieldValue.Substring(SubstringStartIndex);
                }

                return fieldValue.Substring(SubstringStartIndex, SubstringLength);
            }

            return base.Parse(fieldValue);
        }
    }
}
