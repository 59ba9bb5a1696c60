/*
 * Parses one brace-delimited token such as {Dob.Age.Default(Unknown)} into a field name, an
 * optional property, value functions and skip functions. It then turns a raw field value into
 * display text. ExtractExpressions finds the tokens in a pattern, and the private constructor
 * splits each one on dots outside parentheses. GetValue applies pipe-splitting or score summing
 * for the property before running the functions in written order. Resolving the raw value and
 * acting on skip functions are left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class Expression
    {
        public string Text { get; private set; }
        public string FieldName { get; private set; }
        public string PropertyName { get; private set; }
        public string InnerText { get; private set; }
        public ExpressionType Type { get; private set; }

        /// <summary>
        /// Value transforms in pattern order. Skip functions are never added here, so GetValue
        /// never runs them.
        /// </summary>
        public List<ExpressionFunction> ExpressionFunctions = new List<ExpressionFunction>();
        public List<SkipIfFunction> SkipIfFunctions { get; private set; } = new List<SkipIfFunction>();

        public static List<Expression> ExtractExpressions(string text)
        {
            List<Expression> expressions = new List<Expression>();

            if (string.IsNullOrEmpty(text))
            {
                return expressions;
            }

            // Matches innermost brace pairs with at least one character inside. An empty {} is not
            // a token, and in {a{b}c} only {b} is. A repeated token yields one Expression per
            // occurrence.
            Regex regex = new Regex(@"(\{[^{}]+\})");
            MatchCollection matches = regex.Matches(text);

            foreach (Match match in matches)
            {
                Expression expression = Parse(match.Groups[1].Value);

                if (expression != null)
                {
                    expressions.Add(expression);
                }
            }

            return expressions;
        }

        /// <summary>
        /// Null or empty text gives null; any other text gives an Expression, even text without
        /// braces.
        /// </summary>
        public static Expression Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return new Expression(text);
        }

        private Expression(string text)
        {
            // Trim below strips every leading and trailing brace, not just one pair.
            Text = text;

            // extract the field name from expression, trimming the { and } characters
            FieldName = text.Trim('{', '}');

            // split the field name into parts using dot notation, use parenthesis to determine functions
            List<string> parts = SplitTopLevel(FieldName);

            // if parts exist, we've split the field name into parts
            if (parts.Count > 0)
            {
                // Trace: {Dob.Age.Default(Unknown)} is trimmed to Dob.Age.Default(Unknown) and
                // split into Dob, Age and Default(Unknown). That gives FieldName Dob, PropertyName
                // Age and a DefaultFunction holding Unknown.
                FieldName = parts[0];

                // Each later segment is a function, a property or dropped. With several plain
                // segments the last becomes PropertyName, so {Dob.Age.Unit} gives Unit.
                for (int i = 1; i < parts.Count; i++)
                {
                    string part = parts[i];

                    // A segment is a function only if a non-empty name precedes the first ( and it
                    // ends with ). A segment like Format(x)y is neither a function nor a property
                    // and is dropped, as are unknown function names.
                    int functionNameStart = part.IndexOf('(');
                    int functionParametersEnd = part.LastIndexOf(')');

                    // if both the start and end index were found, the segment is assumed to be a function
                    if (functionNameStart > 0 && functionParametersEnd == part.Length - 1)
                    {
                        string functionName = part.Substring(0, functionNameStart);
                        string functionParameters = part.Substring(functionNameStart + 1, functionParametersEnd - functionNameStart - 1);
                        ExpressionFunction function = ExpressionFunctionParser.ParseFunction(functionName, functionParameters);

                        if (function != null)
                        {
                            // determine if its a skip function or not
                            if (function is SkipIfFunction skipIfFunction)
                            {
                                SkipIfFunctions.Add(skipIfFunction);
                                // continue keeps skip functions out of ExpressionFunctions.
                                continue;
                            }

                            ExpressionFunctions.Add(function);
                        }
                    }
                    else if (functionNameStart == -1 && functionParametersEnd == -1)
                    {
                        // assume this is a property with no function
                        PropertyName = part;
                    }
                }
            }

            // The first matching branch sets Type; if none matches, Type keeps its enum default.
            // For {Text(Rev. 2)} the dot inside parentheses did not split, so InnerText is Rev. 2.
            // TrimEnd removes every trailing ), so Text(a(b)) gives a(b.
            if (FieldName.StartsWith("Text("))
            {
                Type = ExpressionType.Text;
                InnerText = FieldName.Substring("Text(".Length).TrimEnd(')');
            }
            else if (Text.Contains("CaseType"))
            {
                // This checks the whole token text. Any token containing CaseType anywhere,
                // including in a property or function argument, gets this type.
                Type = ExpressionType.CaseType;
            }
            else if (IsSpecialValueExpression())
            {
                Type = ExpressionType.SpecialValue;
            }
        }

        /// <summary>
        /// Splits on dots at parenthesis depth zero, so Format(dd.MM.yyyy) stays whole. Consecutive
        /// dots give an empty part, a trailing dot adds none, and empty input gives an empty list.
        /// </summary>
        private List<string> SplitTopLevel(string input)
        {
            List<string> result = new List<string>();
            StringBuilder currentPart = new StringBuilder();
            int parenthesisDepth = 0;

            foreach (char c in input)
            {
                if (c == '(') parenthesisDepth++;
                if (c == ')') parenthesisDepth--;

                if (c == '.' && parenthesisDepth == 0)
                {
                    result.Add(currentPart.ToString());
                    currentPart.Clear();
                }
                else
                {
                    currentPart.Append(c);
                }
            }

            if (currentPart.Length > 0) result.Add(currentPart.ToString());

            return result;
        }

        /// <summary>
        /// Exact, case-sensitive names that the caller resolves through GetSpecialValue.
        /// </summary>
        private bool IsSpecialValueExpression()
        {
            switch (FieldName)
            {
                case "ParentOrStandardDisplayName":
                case "ParentDisplayName":
                case "ChildDisplayName":
                case "CaseSequenceNumber":
                case "CaseType":
                case "CaseCreator":
                case "CaseCreatorFacilityName":
                case "CaseCreatorOrganizationName":
                case "UnacknowledgedDisplayNames":
                case "CaseLink":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Null stays null, so no function, including Default, runs on a missing value. The caller
        /// substitutes the default before calling this.
        /// </summary>
        public string GetValue(string fieldValue)
        {
            if (fieldValue == null)
            {
                return null;
            }

            // if a score property was identified, sum up the values between the | characters
            if (PropertyName == "Score")
            {
                fieldValue = GetSplitValueSum(fieldValue);
            }

            // Score maps to Unknown here, so a summed value is never also split.
            ExpressionDateFormatParsing outputFormat = GetSplitValueIndex();

            if (outputFormat >= 0)
            {
                // if an index on the split value was found, attempt to retrieve the split value
                fieldValue = GetSplitValue(fieldValue, outputFormat);
            }

            // Each function receives the previous function's output, so their written order
            // changes the result.
            foreach (ExpressionFunction function in ExpressionFunctions)
            {
                fieldValue = function.Parse(fieldValue);
            }

            return fieldValue;
        }

        /// <summary>
        /// Example with 2000-04-11|11|Years: Date or Dob gives 2000/04/11, AgeNumber gives 11, Age
        /// gives 11 Years, and Unit or AgeUnits gives Years. A value without | or with too few
        /// parts comes back unchanged, and an empty age part gives an empty string.
        /// </summary>
        private string GetSplitValue(string fieldValue, ExpressionDateFormatParsing dateFormat)
        {
            // example dob value: 2000-04-11|1997|11 Years|0 Months|29 Days|11 Years, 0 Months, 29 Days

            if (fieldValue.IndexOf('|') != -1)
            {
                string[] values = fieldValue.Split('|');

                if ((int)dateFormat < values.Length)
                {
                    switch (dateFormat)
                    {
                        case ExpressionDateFormatParsing.Date:
                        {
                            return values[(int)dateFormat].Replace('-', '/');
                        }
                        case ExpressionDateFormatParsing.Age:
                        {
                            if (!string.IsNullOrEmpty(values[(int)dateFormat]))
                            {
                                if (PropertyName == "Age")
                                {
                                    // if the age property is specified, combine the age value and the age unit properties
                                    if (((int)dateFormat) + 1 >= values.Length) return fieldValue;
                                    return string.Format(values[(int)dateFormat] + " " + values[((int)dateFormat) + 1]);
                                }
                                else
                                {
                                    return values[(int)dateFormat];
                                }
                            }
                            return "";
                        }
                        case ExpressionDateFormatParsing.Unit:
                        {
                            return values[(int)dateFormat];
                        }
                        default:
                        {
                            return fieldValue;
                        }
                    }
                }
            }

            return fieldValue;
        }

        private ExpressionDateFormatParsing GetSplitValueIndex()
        {
            // example dob value: 2000-04-11|1997|11 Years|0 Months|29 Days|11 Years, 0 Months, 29 Days

            switch (PropertyName)
            {
                case "Dob":
                case "Date":
                {
                    return ExpressionDateFormatParsing.Date;
                }
                case "AgeNumber":
                case "Age":
                {
                    return ExpressionDateFormatParsing.Age;
                }
                case "Unit":
                case "AgeUnits":
                {
                    return ExpressionDateFormatParsing.Unit;
                }
                default:
                {
                    return ExpressionDateFormatParsing.Unknown;
                }
            }
        }

        /// <summary>
        /// Example: 2|3|x|1 gives 6, because non-integer parts are ignored. a|b gives an empty
        /// string, and a value without | comes back unchanged even if it is not a number.
        /// </summary>
        private string GetSplitValueSum(string fieldValue)
        {
            if (fieldValue.IndexOf('|') != -1)
            {
                string[] values = fieldValue.Split('|');
                int result = 0;
                bool valueFound = false;

                foreach (string value in values)
                {
                    if (int.TryParse(value, out int parsedValue))
                    {
                        result += parsedValue;
                        valueFound = true;
                    }
                }

                if (!valueFound)
                {
                    return "";
                }

                return result.ToString();
            }

            return fieldValue;
        }

        /// <summary>
        /// Each non-negative value is the index of its part in a |-separated value. Unknown is -1,
        /// which the caller's &gt;= 0 check uses to skip splitting.
        /// </summary>
        private enum ExpressionDateFormatParsing
        {
            Unknown = -1,
            Date = 0,
            Age = 1,
            Unit = 2
        }
    }
}
