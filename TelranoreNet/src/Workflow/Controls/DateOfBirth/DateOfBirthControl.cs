/*
 * Shows a date of birth as month, day and year combo boxes next to an age text box and a unit
 * combo box, and keeps the two sides in step. Picking a date recomputes the age through Age and
 * writes it into the box and unit; typing an age clears the date instead. Two ignore flags stop
 * these writes from code from re-triggering the opposite handler. The stored value is one
 * pipe-separated string of date, age text and unit, written by GetValue and read back by
 * PopulateValue. CreateView must run before the value and enable methods, since they use the
 * controls it builds.
 */
namespace Telranor.eNet.Workflow.Controls.DateOfBirth;

using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Controls.Expressions;
using Newtonsoft.Json.Linq;
using Service;
using Utilities;
using Brushes = System.Windows.Media.Brushes;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

public class DateOfBirthControl : SingleValueControl
{
    private TextBlock? _ageLabel;
    /// <summary>
    /// First year in the year list; the drop-down scroll offset is measured from it.
    /// </summary>
    private const int START_YEAR = 1900;
    private ScrollViewer? _yearComboBoxScrollViewer;
    /// <summary>
    /// Set while code changes the date or unit combos, so their selection handlers return without
    /// recomputing the age.
    /// </summary>
    private bool _ignoreComboBoxChangeEvent;
    /// <summary>
    /// Set while code writes AgeTextBox, so AgeTextBoxOnTextChanged does not treat the write as
    /// typing and clear the date.
    /// </summary>
    private bool _ignoreAgeTextBoxChangeEvent;

    public InputType InputType { get; set; }
    
    public int DefaultYear { get; set; }
    
    public ReadOnlyInfo? ReadOnlyInfo { get; set; }

    private DateOfBirthControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
    {
    }

    public static DateOfBirthControl FromJson(JToken controlToken, TemplateControl templateControl)
    {
        // The order the fields are set is quite important.  See the BaseControl.FromJson for more details.
        return new DateOfBirthControl(controlToken, templateControl)
        {
            InputType = StringToInputType(controlToken.ParseString("inputType")),
            DefaultYear = controlToken.ParseInt("defaultYear"),
            ReadOnlyInfo = ReadOnlyInfo.FromJson(controlToken, templateControl)
        };
    }

    public ComboBox MonthComboBox { get; private set; } = null!;

    public ComboBox DayComboBox { get; private set; } = null!;

    public ComboBox YearComboBox { get; private set; } = null!;

    public TextBox AgeTextBox { get; private set; } = null!;

    public ComboBox UnitComboBox { get; private set; } = null!;

    private StackPanel? _stackPanel { get; set; }

    /// <summary>
    /// Builds the six child controls, fills the combos and wires the handlers. Order matters here:
    /// PopulateComboBoxes selects "years" in the unit combo before the SelectionChanged handlers
    /// are attached, so that first selection does not run UnitComboBoxOnSelectionChanged.
    /// </summary>
    public override FrameworkElement CreateView(bool isWrapped = false)
    {
        MonthComboBox = new ComboBox { Style = Helper.Get<Style>("DefaultComboBoxStyle"), Width = 90 };
        DayComboBox = new ComboBox { Style = Helper.Get<Style>("DefaultComboBoxStyle"), Width = 90 };
        YearComboBox = new ComboBox { Style = Helper.Get<Style>("DefaultComboBoxStyle"), Width = 90 };
        _ageLabel = new TextBlock { Text = "Age:", TextAlignment = TextAlignment.Right, Margin = new Thickness(5,0,5,0), Width=31, Style = Helper.Get<Style>("SmallCapsTextBlockStyle")  };
        AgeTextBox = new TextBox { Style = Helper.Get<Style>("DefaultTextBoxStyle"), Width = 65, TextWrapping = TextWrapping.NoWrap };
        UnitComboBox = new ComboBox { Style = Helper.Get<Style>("DefaultComboBoxStyle"), Width = 110 };
        
        ReadOnlyInfo?.ApplyTo(this);

        YearComboBox.DropDownOpened += YearComboBoxOnDropDownOpened;

        PopulateComboBoxes();

        // stack panel is simpler to drill into when debugging than a DockPanel
        _stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
        _stackPanel.Children.Add(MonthComboBox);
        _stackPanel.Children.Add(DayComboBox);
        _stackPanel.Children.Add(YearComboBox);
        _stackPanel.Children.Add(_ageLabel);
        _stackPanel.Children.Add(AgeTextBox);
        _stackPanel.Children.Add(UnitComboBox);

        // Hovering over or focusing anything in the row counts as opening the control; see
        // SetIsUnopened.
        _stackPanel.MouseEnter += _stackPanel_MouseEnter;
        _stackPanel.GotFocus += _stackPanel_GotFocus;

        MonthComboBox.SelectionChanged += MonthComboBoxOnSelectionChanged;
        DayComboBox.SelectionChanged += DayComboBoxOnSelectionChanged;
        YearComboBox.SelectionChanged += YearComboBoxOnSelectionChanged;
        UnitComboBox.SelectionChanged += UnitComboBoxOnSelectionChanged;
        AgeTextBox.TextChanged += AgeTextBoxOnTextChanged;
        AgeTextBox.LostFocus += AgeTextBoxOnLostFocus;

        // create the control
        return FinalizeView(CreateLabelRow(CreateLabel(), _stackPanel));
    }

    private void _stackPanel_GotFocus(object sender, RoutedEventArgs e)
    {
        if (IsUnopened)
        {
            // setting false removes selection on combo box
            SetIsUnopened(false);
        }

        // Marking the event handled stops it from bubbling further up the element tree.
        e.Handled = true;
    }

    private void _stackPanel_MouseEnter(object sender, MouseEventArgs e)
    {
        if (IsUnopened)
        {
            // setting false removes selection on combo box
            SetIsUnopened(false);
        }

        e.Handled = true;
    }

    /// <summary>
    /// Scroll to the default year if the default year is set and none is selected.
    /// </summary>
    private void YearComboBoxOnDropDownOpened(object? sender, EventArgs e)
    {
        // Only scrolls when nothing is picked yet and a default year is configured; a DefaultYear
        // of 0 means there is none.
        if (YearComboBox.SelectedIndex >= 0 || DefaultYear == 0)
        {
            // Something is selected or no default year so do not scroll to any year.
            return;
        }

        // The template's scroll viewer is looked up once and cached. The year list starts at
        // START_YEAR with one item per year, so DefaultYear - START_YEAR is the default year's
        // index, e.g. 1975 gives 75.
        if (_yearComboBoxScrollViewer == null)
        {
            _yearComboBoxScrollViewer = YearComboBox.Template.FindName("DropDownScrollViewer", YearComboBox) as ScrollViewer;
        }

        // Scroll to the default year number of steps which equates to the year number of steps away from startYear.
        _yearComboBoxScrollViewer?.ScrollToVerticalOffset(DefaultYear - START_YEAR);
    }

    /// <summary>
    /// Toggles the five inputs; the age label is not an input and is left alone.
    /// </summary>
    public override void Enable(bool enable)
    {
        MonthComboBox.IsEnabled = enable;
        DayComboBox.IsEnabled = enable;
        YearComboBox.IsEnabled = enable;
        AgeTextBox.IsEnabled = enable;
        UnitComboBox.IsEnabled = enable;
    }

    /// <summary>
    /// Any change to a date part recomputes the age, unless the change came from code holding
    /// _ignoreComboBoxChangeEvent.
    /// </summary>
    private void MonthComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
        if (_ignoreComboBoxChangeEvent)
        {
            return;
        }

        UpdateAge();
    }

    private void DayComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
        if (_ignoreComboBoxChangeEvent)
        {
            return;
        }

        UpdateAge();
    }

    private void YearComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
        if (_ignoreComboBoxChangeEvent)
        {
            return;
        }

        UpdateAge();
    }

    /// <summary>
    /// Typing an age makes the manual age the value. The date combos are cleared under the combo
    /// flag so their handlers do not call UpdateAge and overwrite what was typed.
    /// </summary>
    private void AgeTextBoxOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
    {
        if (_ignoreAgeTextBoxChangeEvent)
        {
            return;
        }

        _ignoreComboBoxChangeEvent = true;
        MonthComboBox.SelectedItem = null;
        DayComboBox.SelectedItem = null;
        YearComboBox.SelectedItem = null;
        _ignoreComboBoxChangeEvent = false;

        // Only notifies here; the set-field event is raised from AgeTextBoxOnLostFocus, not on
        // every keystroke.
        NotifyValueChange();
    }

    private async void AgeTextBoxOnLostFocus(object? sender, RoutedEventArgs? routedEventArgs)
    {
        await CreateSetFieldEventIfRequiredAsync();
    }

    /// <summary>
    /// With a full date picked, a new unit re-expresses the computed age in that unit, e.g. 400
    /// days gives 1 as years and 57 as weeks.
    /// </summary>
    private void UnitComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
        if (_ignoreComboBoxChangeEvent)
        {
            return;
        }

        var unitsText = UnitComboBox.SelectedValue?.ToString();

        if (ComboValuesToDateOfBirth() == null)
        {
            // With no date selected the typed age is kept and only the unit changes.
            _ = CreateSetFieldEventIfRequiredAsync();
            return;
        }

        UpdateAge(Age.TextToUnit(unitsText));
    }

    /// <summary>
    /// Recomputes the age from the date combos and writes its text and unit. Passing Undefined lets
    /// Age pick the unit from the size of the age. The text box flag is held during the writes so
    /// AgeTextBoxOnTextChanged does not clear the date just picked.
    /// </summary>
    private async void UpdateAge(Age.Unit preferredAgeUnit = Age.Unit.Undefined)
    {
        var age = CalculateAge();

        _ignoreAgeTextBoxChangeEvent = true;
        AgeTextBox.Text = age.GetAgeText(preferredAgeUnit);
        UnitComboBox.SelectedValue = age.GetAgeUnits(preferredAgeUnit);
        _ignoreAgeTextBoxChangeEvent = false;

        // Runs after both writes, so the set-field event sees the new age and unit.
        await CreateSetFieldEventIfRequiredAsync();
    }

    /// <summary>
    /// Returns null unless all three parts are picked and the joined text parses as a date. A day
    /// the month lacks, such as 31-Feb, fails to parse and also gives null.
    /// </summary>
    private DateTime? ComboValuesToDateOfBirth()
    {
        // The DateTime object cannot represent null
        if (MonthComboBox?.SelectedItem == null ||
            DayComboBox?.SelectedItem == null ||
            YearComboBox?.SelectedItem == null)
        {
            return null;
        }

        // Format: D-MMM-YYYY
        var dateString = $"{DayComboBox.SelectedValue}-{MonthComboBox.SelectedValue}-{YearComboBox.SelectedValue}";

        if (DateTime.TryParse(dateString, out var dateOfBirth))
        {
            return dateOfBirth;
        }

        return null;
    }

    /// <summary>
    /// Turns the picked date into whole days before today. Only when no date is picked and the flag
    /// is set is a typed whole number read as years of 366 days each, e.g. "5" gives 1830 days,
    /// which Age shows as 5 years. Text that is not a whole number gives an unknown age.
    /// </summary>
    public Age CalculateAge(bool returnManuallyEnteredAgeIfNoDateSpecified = false)
    {
        var dateOfBirth = ComboValuesToDateOfBirth();

        // 3652 days = 10 years
        // 366 days = 1 year
        // 31 days = 1 month (happens to be 2021-01-02 to 2021-02-02 which is 31 days.
        // 30.436875 days = 365.2425 / 12; average time it takes to move forward one month
        // 365.2425 days = average length of a Gregorian calendar year
        // 7 days = 1 week
        // 0 days = 0 days = 0 weeks = 0 months = 0 years

        int? ageInDaysNullable;
        if (dateOfBirth == null)
        {
            ageInDaysNullable = null;

            if (returnManuallyEnteredAgeIfNoDateSpecified)
            {
                // Try parsing a manually entered age using units of years.
                // The undefined age unit is will equate to days.
                // The AgeTextBox may contain non-numbers that can be ignored.
                // This can be used to enter a manual age after selecting an admission type.
                if (int.TryParse(AgeTextBox.Text, out int ageInYears))
                {
                    // Assume if the user entered a number, it is in years.
                    ageInDaysNullable = ageInYears * 366;
                }
            }
        }
        else if(dateOfBirth > DateTime.Now)
        {
            // A date later than now counts as age 0 instead of a negative age.
            ageInDaysNullable = 0;
        }
        else
        {
            // remove the timestamp so only dates are being used in calculations.
            ageInDaysNullable = (int)(DateTime.Today - dateOfBirth.Value).TotalDays;
        }

        return new Age(ageInDaysNullable);
    }

    /// <summary>
    /// Months are three-letter names because ComboValuesToDateOfBirth and PopulateValue exchange
    /// the month as that text. Days run 1 to 31 for every month.
    /// </summary>
    private void PopulateComboBoxes()
    {
        // Months
        MonthComboBox.Items.Add("Jan");
        MonthComboBox.Items.Add("Feb");
        MonthComboBox.Items.Add("Mar");
        MonthComboBox.Items.Add("Apr");
        MonthComboBox.Items.Add("May");
        MonthComboBox.Items.Add("Jun");
        MonthComboBox.Items.Add("Jul");
        MonthComboBox.Items.Add("Aug");
        MonthComboBox.Items.Add("Sep");
        MonthComboBox.Items.Add("Oct");
        MonthComboBox.Items.Add("Nov");
        MonthComboBox.Items.Add("Dec");

        // Days
        for (int day = 1; day <= 31; day++)
        {
            DayComboBox.Items.Add(day);
        }

        // Years (oldest years first)
        for (int year = START_YEAR; year <= DateTime.Now.Year; year++)
        {
            // The last year is the current year at the time the view is built.
            YearComboBox.Items.Add(year);
        }

        // Units
        UnitComboBox.Items.Add("days");
        UnitComboBox.Items.Add("weeks");
        UnitComboBox.Items.Add("months");
        UnitComboBox.Items.Add("years");
        UnitComboBox.SelectedItem = "years"; // source of truth
    }

    /// <summary>
    /// Builds the value as date|age|unit. The date is written as yyyy-MM-dd, or left empty when no
    /// full valid date is picked. The age part is whatever text is in the box, whether typed or
    /// computed.
    /// </summary>
    public override string GetValue()
    {
        var dateOfBirth = ComboValuesToDateOfBirth();
        string dateOfBirthText = dateOfBirth?.ToString("yyyy-MM-dd") ?? "";

        string ageText = AgeTextBox?.Text;
        string unitsText = UnitComboBox?.SelectedValue?.ToString() ?? "";

        // source of truth
        var finalValue = $"{dateOfBirthText}|{ageText}|{unitsText}";

        return finalValue;
    }

    /// <summary>
    /// Applies a stored value, then notifies listeners; unlike SetArgumentValue it raises no
    /// set-field event.
    /// </summary>
    public override void SetValue(string? value)
    {
        base.SetValue(value);
        PopulateValue(value);
        NotifyValueChange();
    }

    public override void SetArgumentValue(string? value)
    {
        PopulateValue(value);

        // updating will update the underlying database and raise an event for display on other connected iPads.
        _ = CreateSetFieldEventIfRequiredAsync();
    }

    /// <summary>
    /// Splits the value on "|" and needs at least date, age and unit; shorter input leaves the
    /// controls unchanged. Both ignore flags are held for the whole write and are reset in finally,
    /// even on early return or an exception, so none of these assignments recompute the age or
    /// clear the date.
    /// </summary>
    private void PopulateValue(string? value)
    {
        _ignoreAgeTextBoxChangeEvent = true;
        _ignoreComboBoxChangeEvent = true;
        try
        {
            var valueList = Telranor.Utilities.Conversion.StringToList(value, "|");

            if (valueList.Count < 3)
            {
                return;
            }

            string dateOfBirthText = valueList[0];
            string ageText = valueList[1];
            string unitsText = valueList[2];

            // source of truth
            if (DateTime.TryParse(dateOfBirthText!, out DateTime dateOfBirth))
            {
                // The month is matched against the combo items by its abbreviated name, and the
                // day and year by number.
                MonthComboBox.SelectedValue = dateOfBirth.ToString("MMM");
                DayComboBox.SelectedValue = dateOfBirth.Day;
                YearComboBox.SelectedValue = dateOfBirth.Year;
            }
            else
            {
                // A date part that is empty or fails to parse clears the date selection, leaving
                // only the age and unit.
                MonthComboBox.SelectedValue = "";
                DayComboBox.SelectedValue = "";
                YearComboBox.SelectedValue = "";
            }

            // The age text and unit are taken as stored, not recomputed from the date.
            AgeTextBox.Text = ageText;
            UnitComboBox.SelectedValue = unitsText;
        }
        finally
        {
            _ignoreAgeTextBoxChangeEvent = false;
            _ignoreComboBoxChangeEvent = false;
        }
    }

    /// <summary>
    /// Returns early when CreateView has not built the row yet, or when a custom event name is set,
    /// leaving the backgrounds untouched.
    /// </summary>
    public override void SetIsUnopened(bool set)
    {
        base.SetIsUnopened(set);

        if(_stackPanel == null || !string.IsNullOrEmpty(CustomEventName))
        {
            return;
        }

        // When unopened, every part is painted with the not-opened brush at once; opening instead
        // animates each part from ColorFrom to ColorTo.
        if (IsUnopened)
        {
            MonthComboBox.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            DayComboBox.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            YearComboBox.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            _ageLabel.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            AgeTextBox.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            UnitComboBox.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            _stackPanel.Background = Helper.Get<Brush>("NotOpenedEventBrush");
            return;
        }

        AnimateBackGroundColor(_stackPanel, ColorFrom, ColorTo);
        AnimateBackGroundColor(MonthComboBox, ColorFrom, ColorTo);
        AnimateBackGroundColor(DayComboBox, ColorFrom, ColorTo);
        AnimateBackGroundColor(YearComboBox, ColorFrom, ColorTo);
        AnimateBackGroundColor(_ageLabel, ColorFrom, ColorTo);
        AnimateBackGroundColor(UnitComboBox, ColorFrom, ColorTo);
        AnimateBackGroundColor(AgeTextBox, ColorFrom, ColorTo);
    }
}
