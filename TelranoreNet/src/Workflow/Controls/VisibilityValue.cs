/*
 * A visibility rule that compares a named control's current value with a configured Value using an
 * operator string. FromJson reads the operator, control name, value and isVisible flag, and
 * returns null for a null token. IsConditionMet does the comparison, and its rules depend on the
 * control type. For DateTimePicker, both values are parsed as dates and compared after
 * TrimMinutes. For DateOfBirth, the control value is first turned into an age in years. For all
 * other types, equality is a case-insensitive string match and ordering is numeric. An unknown
 * operator, a parse failure at a guarded step, or any exception gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using static Telranor.eNet.Workflow.Controls.DateOfBirth.Age;
using Telranor.Utilities;
using NLog;
using System.Net.Http;
using Telranor.eNet.Workflow.Service;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls
{
    public  class VisibilityValue : ControlValue
    {
        static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        readonly TemplateControl _templateControl;
        public string Operator { get; set; }
        public bool IsVisible { get; set; }

        public static VisibilityValue FromJson(JToken visibilityCaseTypeToken, TemplateControl templateControl)
        {
            if (visibilityCaseTypeToken == null) return null;

            return new VisibilityValue(templateControl)
            {
                Operator = visibilityCaseTypeToken.ParseString("operator"),
                ControlName = visibilityCaseTypeToken.ParseString("controlName"),
                Value = visibilityCaseTypeToken.ParseString("controlValue"),
                IsVisible = visibilityCaseTypeToken.ParseBool("isVisible")
            };
        }

        public VisibilityValue(TemplateControl templateControl)
        {
            _templateControl = templateControl;


        }
        public bool IsConditionMet(string controlValue, ControlType controlType)
        {
            // Used only for DateOfBirth equality when the configured value is 1 or less, meaning a
            // fraction of a year.
            const double epsilon = .001;

            try
            {

                DateTime dateTime = DateTime.MinValue;
                DateTime controlDateTime = DateTime.MinValue;
                if (controlType == ControlType.DateTimePicker)
                {


                    // The configured Value is parsed with the invariant culture and taken as UTC.
                    // The control value uses the current culture. If either parse fails, the
                    // result is false for every operator, including unknown ones.
                    if (!DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out dateTime) || !DateTime.TryParse(controlValue, out controlDateTime))
                    {
                        return false;
                    }
                }
                double value_ = 0d;
                double numControlValue = 0d;
                if (controlType == ControlType.DateOfBirth)
                {
                    // This replaces controlValue, so the later comparisons and the error log see
                    // the age rather than the raw date-of-birth text.
                    controlValue = GetAgeInYears(controlValue).ToString();
                }
                switch (Operator)
                {
                    case "==":
                        {
                            if (controlType == ControlType.DateTimePicker)
                            {

                                return DateTime.Compare(controlDateTime.TrimMinutes(), dateTime.TrimMinutes()) == 0;

                            }


                            if (controlType == ControlType.DateOfBirth)
                            {
                                if ((double.TryParse(Value, out value_) && double.TryParse(controlValue, out numControlValue)))
                                {
                                    // Above 1, both sides are truncated to whole numbers. For
                                    // example, Value "5.5" matches age 5. At 1 or below, a
                                    // tolerance is used. For example, Value "0.5" matches 183 days
                                    // old, because 183/365 rounds to 0.5.
                                    if (value_ > 1) return (int)numControlValue == (int)value_;
                                    else return Math.Abs(numControlValue - value_) <= epsilon;
                                }
                                else return string.Equals(controlValue, Value, StringComparison.InvariantCultureIgnoreCase);
                            }
                            else return string.Equals(controlValue, Value, StringComparison.InvariantCultureIgnoreCase);

                        }
                    case "!=":
                        {
                            if (controlType == ControlType.DateTimePicker)
                            {


                                return DateTime.Compare(controlDateTime.TrimMinutes(), dateTime.TrimMinutes()) != 0;
                            }
                            if (controlType == ControlType.DateOfBirth)
                            {
                                if (double.TryParse(Value, out value_) && double.TryParse(controlValue, out numControlValue))
                                {
                                    // The same rules as "==" with the result negated.
                                    if (value_ > 1d) return !((int)numControlValue == (int)value_);
                                    else return Math.Abs(numControlValue - value_) > epsilon;
                                }
                                else return !string.Equals(controlValue, Value, StringComparison.InvariantCultureIgnoreCase);
                            }
                            else return !string.Equals(controlValue, Value, StringComparison.InvariantCultureIgnoreCase);
                        }


                    case ">":
                    case ">=":
                    case "<":
                    case "<=":
                        {


                            if (controlType != ControlType.DateTimePicker)
                            {

                                // The result is ignored, so a control value that does not parse
                                // counts as 0. For example, an empty field with "<" and Value "18"
                                // gives true.
                                double.TryParse(controlValue, out numControlValue);

                                // A configured Value that does not parse makes every ordering
                                // operator false.
                                if (!double.TryParse(Value, out value_)) return false;

                            }
                            switch (Operator)
                            {
                                case ">":
                                    {
                                        if (controlType == ControlType.DateTimePicker)
                                            return DateTime.Compare(controlDateTime.TrimMinutes(), dateTime.TrimMinutes()) > 0;

                                        return numControlValue > value_;
                                    }

                                case ">=":
                                    {
                                        if (controlType == ControlType.DateTimePicker)
                                            return DateTime.Compare(controlDateTime.TrimMinutes(), dateTime.TrimMinutes()) >= 0;

                                        return numControlValue >= value_;
                                    }

                                case "<":
                                    {
                                        if (controlType == ControlType.DateTimePicker)
                                            return DateTime.Compare(controlDateTime.TrimMinutes(), dateTime.TrimMinutes()) < 0;


                                        return numControlValue < value_;
                                    }
                                case "<=":
                                    {
                                        if (controlType == ControlType.DateTimePicker)
                                            return DateTime.Compare(controlDateTime.TrimMinutes(), dateTime.TrimMinutes()) <= 0;


                                        return numControlValue <= value_;
                                    }
                            }

                        }
                        // Reached only if the inner switch returns nothing. The method then ends
                        // with false.
                        break;
                    default:
                        return false;
                }

            }
            catch (Exception ex)
            {
                // The error is logged with the control type and both values, and the method falls
                // through to false.
                _logger.Error(ex, $"Error calculating visibility for {controlType} with value {controlValue}, visibility control value: {Value}");
            }
            return false;
        }
        /// <summary>
        /// Turns a date-of-birth value into an age in years. StringToList must yield at least three
        /// parts: a captured date, a number and a unit. A date that parses takes priority over the
        /// number and unit. Ages of a year or more are whole years. Shorter ages are a fraction of
        /// a year rounded to two places.
        /// </summary>
        private static double GetAgeInYears(string dateOfBirthValue)
        {
            var components = Conversion.StringToList(dateOfBirthValue);
            // Fewer than three parts gives age 0.
            if (components.Count < 3) return 0d;

            var dateCaptured = components[0];
            var value = components[1];
            var unit = components[2];

            int daysOld = 0;
            DateTime dobValue;
            // Parsed with the current culture. For example, a date 400 days before today gives 400
            // days, which is 1 year.
            if (DateTime.TryParse(dateCaptured, out dobValue))
            {
                // A future date leaves the age at 0. Using today's date drops the time of
                // day, so today is counted from midnight.
                if (dobValue < DateTime.Now)
                    daysOld = (int)(DateTime.Today - dobValue).TotalDays;

            }
            else
            {
                int ageValue;
                // A number that does not parse, or a unit that matches none of the cases below,
                // leaves daysOld at 0, and the age is 0.
                if (int.TryParse(value, out ageValue))
                {
                    switch (TextToUnit(unit))
                    {
                        case Unit.Days:
                            daysOld = ageValue;
                            break;
                        case Unit.Weeks:
                            // For example, 10 weeks is 70 days, which gives 0.19.
                            daysOld = ageValue * 7;
                            break;
                        case Unit.Months:
                            // Whole years count as 365 days and leftover months as 30 days each.
                            // For example, 14 months is 365 + 60 = 425 days, which gives 1. And 5
                            // months is 150 days, which gives 0.41.
                            if (ageValue / 12 > 0) daysOld = 365 * (ageValue / 12);
                            daysOld += (ageValue % 12) * 30;
                            break;
                        case Unit.Years:
                            // Years are returned as given, without the conversion to days.
                            return ageValue;
                    }
                }
            }

            // Integer division truncates, so 729 days gives 1. Below 365 days, for example, 100
            // days gives 0.27.
            return daysOld >= 365 ? daysOld / 365 : Math.Round((double)daysOld / 365, 2);
        }
    }


}
