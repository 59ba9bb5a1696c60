/*
 * Finds, strips and fills brace-delimited placeholders such as "{name}" in a string.
 * ExtractParameters finds them with a regular expression, RemoveParameters deletes each one it
 * finds, and SetParameterValue replaces one placeholder with a value.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telranor.eNet.Workflow.Controls.Helpers
{
    public class ParameterHelper
    {
        public static string RemoveParameters(string input)
        {
            var removeParameters = ExtractParameters(input, includeBraces: true);
            foreach (var removeParameter in removeParameters)
                input = input.Replace(removeParameter, "");

            return input;
        }

        public static List<string> ExtractParameters(string input, bool includeBraces = false)
        {
            var parameters = new List<string>();
            if (string.IsNullOrEmpty(input)) return parameters;

            // The lazy match ends at the first closing brace, so "{a{b}" yields "a{b", and '.'
            // does not cross a newline. The single capture group means the inner loop runs once
            // per match, and duplicate names are all kept.
            var matches = Regex.Matches(input, @"\{(.*?)\}");
            foreach (Match match in matches)
            {
                for (var i = 1; i < match.Groups.Count; i++)
                {
                    var group = match.Groups[i];
                    parameters.Add(includeBraces ? "{" + group.Value + "}" : group.Value);
                }
            }
            return parameters;
        }

        public static string SetParameterValue(string input, string parameter, string value)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(parameter))
                return input;
            // A bare name is wrapped first, so "id" and "{id}" both replace every "{id}" in the
            // input.
            if (!parameter.StartsWith("{"))
                parameter = "{" + parameter;
            if (!parameter.EndsWith("}"))
                parameter += "}";
            return input.Replace(parameter, value);
        }
    }
}
