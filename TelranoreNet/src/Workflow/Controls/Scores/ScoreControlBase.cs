/*
 * Base for score controls that draw a grid of radio buttons, one row per ScoreRowInfo. It adds up
 * the checked scores into a total and stores the picks as a '|'-separated string. CreateView
 * builds the rows and the button matrix from GetRowInfos. Every click, SetValue or
 * SetArgumentValue then runs UpdateScore, which refreshes the total box and the parent group's
 * {Score} title parameter and then awaits the set-field event step. GetValue and
 * PopulateButtonMatrix convert between matrix and string by row position, so CreateView must run
 * before either does anything.
 */
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Windows;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.Utilities;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public abstract class ScoreControlBase : SingleValueControl
    {
        /// <summary>
        /// Holds one inner list per row, in view order; a row's index is its position in the stored
        /// value. The field stays null until CreateView runs.
        /// </summary>
        private List<List<System.Windows.Controls.RadioButton>> _buttonMatrix;
        private PromptWindow _helpDialog;
        /// <summary>
        /// Starts as a panel that is never shown and is replaced on every CreateView.
        /// </summary>
        private StackPanel rowStackPanel = new StackPanel();
        /// <summary>
        /// Stays null when Score is null; UpdateScore checks for that before writing the total.
        /// </summary>
        private TextBox _totalScoreTextBox;

        protected ScoreControlBase(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        protected abstract List<ScoreRowInfo> GetRowInfos();

        protected virtual Score Score { get; set; }

        /// <summary>
        /// Rebuilds the matrix from scratch on each call, so any earlier checked state is lost
        /// until a value is applied again.
        /// </summary>
        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            _buttonMatrix = new List<List<System.Windows.Controls.RadioButton>>();
            rowStackPanel = new StackPanel();

            foreach (var rowInfo in GetRowInfos())
            {
                var buttonRow = CreateButtonRow(rowInfo);
                var row = CreateLabelRow(CreateLabel(rowInfo.Label, CreateHelpButton(rowInfo.Label, rowInfo.Help)), buttonRow, isWrapped, 0.4);
                rowStackPanel.Children.Add(row);
            }

            if (Score != null)
            {
                var scoreTextBox = CreateScoreTextBox();
                var scoreRow = CreateLabelRow(CreateLabel(Score.Label, CreateHelpButton(Score.Label, Score.Help)), scoreTextBox, isWrapped, 0.4);
                rowStackPanel.Children.Add(scoreRow);
            }

            // Either hovering over the rows or focusing one marks the control as opened.
            rowStackPanel.MouseEnter += RowStackPanel_MouseEnter;
            rowStackPanel.GotFocus += RowStackPanel_GotFocus;

            return FinalizeView(rowStackPanel);
        }

        private void RowStackPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            if (IsUnopened)
                SetIsUnopened(false);

            // Stops the routed GotFocus event from bubbling further up to ancestor elements.
            e.Handled = true;
        }

        private void RowStackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsUnopened)
                SetIsUnopened(false);

            e.Handled = true;
        }

        /// <summary>
        /// Returns null when the title or the help text is missing or empty, so that row gets no
        /// help button.
        /// </summary>
        private Button CreateHelpButton(string helpTitle, string helpText)
        {
            if (string.IsNullOrEmpty(helpTitle) || string.IsNullOrEmpty(helpText))
                return null;

            var button = Helper.CreateHelpButton();
            button.Click += (sender, args) =>
            {
                ShowHelpWindow(helpTitle, helpText);
            };

            return button;
        }

        /// <summary>
        /// Shows a modeless dialog owned by the case window that closes when it loses activation.
        /// Only the most recent dialog is held in the field, and opening another replaces that
        /// reference.
        /// </summary>
        private void ShowHelpWindow(string title, string text)
        {
            _helpDialog = new PromptWindow
            {
                Owner = _templateControl.CaseWindow,
                Title = title,
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/question_gray_64x64_96dpi.png",
                Text = text,
                MessageAlignment = TextAlignment.Left,
                ShowOkButton = true,
                CloseOnDeactivation = true
            };

            _helpDialog.OkButtonClicked += (sender, args) =>
            {
                _helpDialog.Close();
                _helpDialog = null;
            };

            _helpDialog.Closing += (sender, args) =>
            {
                // Clears Owner while the dialog closes, whether it was closed by the button or by
                // deactivation.
                _helpDialog.Owner = null;
            };

            _helpDialog.Show();
        }

        /// <summary>
        /// Read-only and disabled, so the displayed total can change only through the score
        /// buttons.
        /// </summary>
        private TextBox CreateScoreTextBox()
        {
            _totalScoreTextBox = new TextBox
            {
                Style = Helper.Get<Style>("DefaultTextBoxStyle"),
                IsReadOnly = true,
                IsEnabled = false,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 100,
                Height = 50,
                Margin = new Thickness(5),
            };

            return _totalScoreTextBox;
        }

        /// <summary>
        /// WPF groups radio buttons that have no GroupName by their parent panel. Each row has its
        /// own panel, so checking a score unchecks only the other scores in that row.
        /// </summary>
        private StackPanel CreateButtonRow(ScoreRowInfo row)
        {
            var buttons = new List<System.Windows.Controls.RadioButton>();
            var buttonStackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
            };

            foreach (var score in row.Scores)
            {
                var button = CreateButton(score.ToString(), score);
                buttonStackPanel.Children.Add(button);
                buttons.Add(button);
            }

            _buttonMatrix.Add(buttons);

            return buttonStackPanel;
        }

        /// <summary>
        /// Tag holds the integer score; GetValue, PopulateButtonMatrix and CalculateScore cast it
        /// back to int.
        /// </summary>
        private System.Windows.Controls.RadioButton CreateButton(string text, int scoreValue)
        {
            var button = new System.Windows.Controls.RadioButton
            {
                Content = text,
                Tag = scoreValue,
                Style = Helper.Get<Style>("CaseToggleButtonStyle"),
                Width = 50,
                Height = 50,
                Margin = new Thickness(2, 2, 2, 2),
            };

            button.Click += (sender, args) => 
            {
                UpdateScore();
            };

            return button;
        }

        /// <summary>
        /// Changes only the score buttons; the help buttons and the total box are left alone.
        /// </summary>
        public override void Enable(bool enable)
        {
            foreach (List<System.Windows.Controls.RadioButton> buttonGrouping in _buttonMatrix)
            {
                foreach (System.Windows.Controls.RadioButton button in buttonGrouping)
                {
                    button.IsEnabled = enable;
                }
            }
        }

        /// <summary>
        /// Produces one entry per row in matrix order: the checked button's score, or an empty
        /// string for an unanswered row. For example, picks of 2, none and 1 give the entries "2",
        /// "" and "1", which ListToString then joins with '|'.
        /// </summary>
        public override string GetValue()
        {
            var values = new List<string>();

            if (_buttonMatrix != null)
            {
                foreach (var buttonGroup in _buttonMatrix)
                {
                    var value = "";
                    foreach (var button in buttonGroup)
                    {
                        if (button.IsChecked == true)
                        {
                            value = ((int)button.Tag).ToString();
                            break;
                        }
                    }
                    values.Add(value);
                }
            }

            return Telranor.Utilities.Conversion.ListToString(values, "|");
        }

        public override void SetValue(string value)
        {
            // Order matters: the value is stored, the buttons are set, and the total and title are
            // refreshed before listeners are told of the change.
            base.SetValue(value);

            PopulateButtonMatrix(value);

            UpdateScore();


            NotifyValueChange();
        }

        public override void SetArgumentValue(string value)
        {
            // Applies the value to the buttons and the total only; nothing is stored through the
            // base and no change notification is raised.
            PopulateButtonMatrix(value);

            UpdateScore();
        }

        /// <summary>
        /// Extra entries beyond the row count are ignored. An empty or missing entry clears the
        /// row; a non-number or a score the row lacks leaves it unchanged. With duplicate scores
        /// in a row, the first match is checked.
        /// </summary>
        private void PopulateButtonMatrix(string value)
        {
            // Before CreateView there are no buttons, so the value is dropped.
            if (_buttonMatrix == null)
                return;

            var values = Telranor.Utilities.Conversion.StringToList(value, "|");

            for (var i = 0; i < _buttonMatrix.Count; i++)
            {
                if (i < _buttonMatrix.Count)
                {
                    // Rows beyond the supplied entries read as empty. For example, "1|2" on three
                    // rows checks 1 in row 0 and 2 in row 1, and clears row 2.
                    var buttonTagString = i < values.Count ? values[i] : "";

                    if (string.IsNullOrEmpty(buttonTagString))
                    {
                        _buttonMatrix[i].ForEach(rc => rc.IsChecked = false);
                    }
                    else
                    {
                        // Checking the matching button relies on radio grouping to uncheck that
                        // row's previous choice.
                        if (int.TryParse(buttonTagString, out var buttonTag))
                        {
                            var button = _buttonMatrix[i].FirstOrDefault(b => (int)b.Tag == buttonTag);
                            if (button != null)
                                button.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null total leaves the box empty but shows "N/A" in the title. The set-field step is
        /// awaited only after both of those have been updated.
        /// </summary>
        private async void UpdateScore()
        {
            var total = CalculateScore();

            if (_totalScoreTextBox != null)
                _totalScoreTextBox.Text = total?.ToString() ?? "";

            ParentGroup.UpdateTitleParameter("{Score}", total?.ToString() ?? "N/A");

            await CreateSetFieldEventIfRequiredAsync();
        }

        /// <summary>
        /// Returns null when nothing is checked and 0 only when every checked score is zero.
        /// Unanswered rows add nothing, so picks of 2, none and 0 give 2.
        /// </summary>
        public int? CalculateScore()
        {
            int? sum = null;

            if (_buttonMatrix != null)
            {
                foreach (var buttonGroup in _buttonMatrix)
                {
                    foreach (var button in buttonGroup)
                    {
                        if (button.IsChecked == true)
                        {
                            if (sum != null)
                                sum += (int)button.Tag;
                            else
                                sum = (int)button.Tag;
                        }
                    }
                }
            }

            return sum;
        }

        /// <summary>
        /// A control with a CustomEventName keeps its background unchanged. Otherwise an unopened
        /// control gets the not-opened brush, and an opened one animates between ColorFrom and
        /// ColorTo.
        /// </summary>
        public override void SetIsUnopened(bool set)
        {
            base.SetIsUnopened(set);

            if (rowStackPanel == null || !string.IsNullOrEmpty(CustomEventName))
                return;

            if (IsUnopened) // Not visited
                rowStackPanel.Background = NotOpenedBackgroundBrush();
            else // Was visited
                AnimateBackGroundColor(rowStackPanel, ColorFrom, ColorTo);
        }

        /// <summary>
        /// Here an unanswered control counts as 0, whereas the title shows "N/A".
        /// </summary>
        public override string GetVisibilityValue()
        {
            var score = CalculateScore() ?? 0;
            return score.ToString();
        }
    }
}
