/*
 * Holds an age as a count of days, or no age at all, and turns it into display text and a unit
 * name. CalculateUnit picks the largest unit the age reaches. GetAgeText divides the days by that
 * unit's average length and truncates the result. UnitToText and TextToUnit map units to and from
 * the lowercase names used in the unit combo box.
 */
namespace Telranor.eNet.Workflow.Controls.DateOfBirth;

using System.Globalization;

public class Age
{
    /// <summary>
    /// Null means the age is unknown.
    /// </summary>
    private double? _ageInDays;

    public enum Unit
    {
        Undefined,
        Days,
        Weeks,
        Months,
        Years
    }

    public Age(int? ageInDays)
    {
        _ageInDays = ageInDays;
    }

    /// <summary>
    /// Calculated the age in it's preferred representation.
    /// </summary>
    /// <returns>The age as text, or empty if the age is unknown</returns>
    public string GetAgeText(Unit unit = Unit.Undefined)
    {
        if (unit == Unit.Undefined)
        {
            unit = CalculateUnit();
        }

        // An unknown age gives empty text whatever unit is asked for.
        if (_ageInDays == null)
        {
            return "";
        }

        switch (unit)
        {
            case Unit.Days:
                return _ageInDays.Value.ToString(CultureInfo.InvariantCulture);
            case Unit.Weeks:
                return $"{(int)(_ageInDays.Value / 7)}";
            case Unit.Months:
                // Months and years use average Gregorian lengths and truncate the result, e.g. 45
                // days is 45 / 30.436875 = 1.48, shown as 1 month.
                return $"{(int)(_ageInDays.Value / 30.436875)}";
            case Unit.Years:
                return $"{(int)(_ageInDays.Value / 365.2425)}";
            case Unit.Undefined:
                return "";
            default:
                return "";
        }
    }

    /// <summary>
    /// An unknown age resolves to Undefined, which UnitToText turns into years.
    /// </summary>
    public string GetAgeUnits(Unit unit = Unit.Undefined)
    {
        if (unit == Unit.Undefined)
        {
            unit = CalculateUnit();
        }

        return UnitToText(unit);
    }

    /// <summary>
    /// 0-6 Days
    /// 7-30 Wks
    /// 31-365.2425 Mon
    /// >365.2425 Year
    /// </summary>
    private Unit CalculateUnit()
    {
        if (_ageInDays == null)
        {
            return Unit.Undefined;
        }

        // Thresholds are checked from largest to smallest. 365 days is still months, 366 becomes
        // years, and 30 days is weeks.
        if (_ageInDays > 365.2425)
        {
            return Unit.Years;
        }

        if (_ageInDays >= 31)
        {
            return Unit.Months;
        }

        if (_ageInDays >= 7)
        {
            return Unit.Weeks;
        }

        return Unit.Days;
    }

    public static string UnitToText(Unit unit)
    {
        switch (unit)
        {
            case Unit.Days:
                return "days";
            case Unit.Weeks:
                return "weeks";
            case Unit.Months:
                return "months";
            case Unit.Years:
                return "years";
            case Unit.Undefined:
                return "years";
            default:
                return "years";
        }
    }

    /// <summary>
    /// Any unrecognised text, empty included, maps to Undefined, so GetAgeText and GetAgeUnits fall
    /// back to CalculateUnit.
    /// </summary>
    public static Unit TextToUnit(string text)
    {
        switch (text)
        {
            case "days":
                return Unit.Days;
            case "weeks":
                return Unit.Weeks;
            case "months":
                return Unit.Months;
            case "years":
                return Unit.Years;
            case "":
                return Unit.Undefined;
            default:
                return Unit.Undefined;
        }
    }
}
