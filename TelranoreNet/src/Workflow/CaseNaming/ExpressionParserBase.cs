/*
 * Fills a pattern by replacing each token with a resolved value. The constructor extracts the
 * tokens once. For each token, GetValue resolves a raw value by token type, lets the Expression
 * transform it, and asks the token's skip functions whether to blank it. Field values come from
 * the overridable GetFieldValue, which returns null here. Special values come from
 * GetSpecialValue, which reads the case and the auth service and otherwise returns UnknownValue. A
 * static helper checks whether a pattern refers to a field.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public abstract class ExpressionParserBase
    {
        protected const string DATE_TIME_FORMAT_ETA = "HH:mm";
        protected const string ETA_FIELD_NAME = "ETA";
        protected const string ETA_MINUTES_PROPERTY = "minutes";
        protected const string UNKNOWN_VALUE = "?";

        protected readonly string _text;
        protected readonly string _caseType;
        protected readonly List<Expression> _expressions;
        protected readonly Case _case;
        protected readonly AuthService _authService;
        protected readonly CacheService _cacheService;

        /// <summary>
        /// Overridable placeholder that GetSpecialValue returns for unresolved names; ? here.
        /// </summary>
        protected virtual string UnknownValue => UNKNOWN_VALUE;

        public ExpressionParserBase(string text, string caseType, Case @case, AuthService authService, CacheService cacheService)
        {
            _text = text;
            _caseType = caseType;
            _expressions = Expression.ExtractExpressions(text);
            _case = @case;
            _authService = authService;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Text outside tokens is kept exactly as written.
        /// </summary>
        public string GetValue()
        {
            string result = _text;

            // replace all of the expression variables with their corresponding value
            foreach (Expression expression in _expressions)
            {
                string fieldValue = GetValue(expression);
                string value = expression.GetValue(fieldValue);

                bool skipValue = false;

                // perform skip logic
                if (expression.SkipIfFunctions.Count > 0)
                {
                    // are all of the skip functions evaluating to true?
                    foreach (SkipIfFunction skipFunction in expression.SkipIfFunctions)
                    {
                        // Skip functions are combined with OR: the first one that says skip ends
                        // the loop. AnyEmpty skips when any listed field equals its SkipValue.
                        // Every other type skips only when all listed fields match, which an empty
                        // field list satisfies trivially.
                        if (skipFunction.SkipIfType == SkipIfType.AnyEmpty)
                        {
                            // if any empty, just evaluate them one by one and if any are empty, skip the value
                            foreach (SkipIfField skipField in skipFunction.SkipIfFields)
                            {
                                // Each skip field is resolved as its own token, so it can name any
                                // field or special value. The Expression transform runs only when
                                // a property such as {Dob.Age} is given.
                                Expression expr = Expression.Parse("{" + skipField.FieldName + "}");
                                string val = GetValue(expr);
                                string skipVal = val;

                                if (!string.IsNullOrEmpty(expr.PropertyName))
                                {
                                    skipVal = expr.GetValue(val);
                                }

                                // Strings are compared ordinally, so case and whitespace matter.
                                if (skipVal == skipField.SkipValue)
                                {
                                    skipValue = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bool allValuesMatch = true;

                            foreach (var field in skipFunction.SkipIfFields)
                            {
                                Expression expr = Expression.Parse("{" + field.FieldName + "}");
                                string val = GetValue(expr);
                                string skipVal = val;

                                if (!string.IsNullOrEmpty(expr.PropertyName))
                                {
                                    skipVal = expr.GetValue(val);
                                }

                                // Convert null to an empty string for consistent comparison
                                skipVal = skipVal ?? string.Empty;

                                if (skipVal != field.SkipValue)
                                {
                                    allValuesMatch = false;
                                    break;
                                }
                            }

                            skipValue = allValuesMatch;
                        }

                        if (skipValue)
                        {
                            break;
                        }
                    }
                }

                // A skipped token becomes empty text. Literal text around it, such as separators,
                // stays.
                string replacement = skipValue ? string.Empty : value;

                // Replace swaps every occurrence, so a token repeated in the pattern is filled on
                // the first pass and later passes find nothing.
                result = result.Replace(expression.Text, replacement);
            }

            return result;
        }

        /// <summary>
        /// Resolves the raw value by token type. When that is null or empty and the token has a
        /// Default function, its DefaultValue is used, so Expression.GetValue receives the default
        /// instead of nothing.
        /// </summary>
        private string GetValue(Expression expression)
        {
            string fieldValue = null;

            switch (expression.Type)
            {
                case ExpressionType.FieldValue:
                {
                    fieldValue = GetFieldValue(expression);
                    break;
                }

                case ExpressionType.CaseType:
                {
                    fieldValue = _caseType;
                    break;
                }

                case ExpressionType.SpecialValue:
                {
                    fieldValue = GetSpecialValue(expression.FieldName);
                    break;
                }
                case ExpressionType.Text:
                {
                    fieldValue = expression.InnerText;
                    break;
                }
                default:
                {
                    break;
                }
            }

            // return the default value if specified and the field value is null or empty
            if (string.IsNullOrEmpty(fieldValue) || fieldValue.Equals(""))
            {
                // Only the first Default function counts.
                DefaultFunction defaultFunction = expression.ExpressionFunctions.FirstOrDefault(f => f is DefaultFunction) as DefaultFunction;

                if (defaultFunction != null)
                {
                    fieldValue = defaultFunction.DefaultValue;
                }
            }

            return fieldValue;
        }

        /// <summary>
        /// Example: with no auth service, ParentDisplayName gives UnknownValue, and a case numbered
        /// 5 gives 5 for CaseSequenceNumber. Names without a case here, such as
        /// UnacknowledgedDisplayNames, give UnknownValue unless a subclass overrides this.
        /// </summary>
        protected virtual string GetSpecialValue(string fieldValue)
        {
            // can't be resolved during display case name events since there's no logged in cloud user

            if (fieldValue == "CaseLink")
            {
                // CaseLink falls back to an empty string rather than UnknownValue.
                return _case?.CaseLinkUrl ?? string.Empty;
            }

            string result = null;

            switch (fieldValue)
            {
                case "ParentOrStandardDisplayName":
                case "ParentDisplayName":
                    result = _authService?.LoggedInStandardOrParentAccount.Device.Alias;
                    break;
                case "ChildDisplayName":
                    result = _authService?.ChildAccount.Device.Alias;
                    break;
                case "CaseSequenceNumber":
                    result = _case?.SequenceNumber.ToString();
                    break;
                case "CaseCreator":
                    result = _case?.CreatedByDisplayName;
                    break;
                case "CaseCreatorFacilityName":
                    result = _case?.CreatedByFacilityName;
                    break;
                case "CaseCreatorOrganizationName":
                    result = _case?.CreatedByOrganizationName;
                    break;
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return UnknownValue;
        }

        /// <summary>
        /// Plain field tokens resolve to null unless a subclass overrides this.
        /// </summary>
        protected virtual string GetFieldValue(Expression expression)
        {
            return null;
        }

        /// <summary>
        /// Checks if the field appears anywhere within the parsed text
        /// </summary>
        public static bool IsFieldUsedInCaseNamePattern(string fieldName, string text)
        {
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Matches the field as a whole token {Dob}, as the head of a dotted token {Dob.Age},
            // or as the first of several function arguments (Dob,. The surrounding punctuation
            // keeps Dob from matching {DobTime}.
            return text.Contains("{" + fieldName + "}") || text.Contains("(" + fieldName + ",") || text.Contains("{" + fieldName + ".");
        }
    }
}
