/*
 * Builds radio-button rows for a score form, one row per entry from the subclass's GetRowInfos,
 * and keeps the buttons in _buttonMatrix. Clicks and SetValue recompute the total, write it into
 * the parent group's title through the {Score} parameter and raise a set-field event. GetValue
 * writes out the checked score of each row. CreateView must run before Enable, GetValue, SetValue
 * or CalculateScore, because only it creates the matrix.
 */
using Telranor.Utilities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Score
{
    public abstract class ScoreControlBase : SingleValueControl
    {
        /// <summary>
        /// The outer list is indexed by row in GetRowInfos order and the inner list by score, so
        /// _buttonMatrix[r][s] carries Tag s.
        /// </summary>
        private List<List<RadioButton>> _buttonMatrix;

        protected abstract List<ScoreRowInfo> GetRowInfos();

        protected ScoreControlBase(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {
        }

        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            // Rebuilt on every call, so buttons from an earlier view are no longer tracked.
            _buttonMatrix = new List<List<RadioButton>>();

            var grid = new StackPanel();

            foreach (var row in GetRowInfos())
            {
                var buttonsPanel = CreateButtonRow(row);
                var rowStack = CreateLabelRow(CreateLabel(row.Label), buttonsPanel, isWrapped, 0.4);
                grid.Children.Add(rowStack);
            }

            return FinalizeView(grid);
        }

        private StackPanel CreateButtonRow(ScoreRowInfo row)
        {
            var buttonList = new List<RadioButton>();

            var rowStack = new StackPanel { Orientation = Orientation.Horizontal };
            // Inclusive bound: an end number of 2 yields buttons 0, 1 and 2.
            for (int i = 0; i <= row.EndNumber; i++)
            {
                var radioButton = CreateButton(i.ToString(), i);
                rowStack.Children.Add(radioButton);
                buttonList.Add(radioButton);
            }
            _buttonMatrix.Add(buttonList);
            return rowStack;
        }

        private RadioButton CreateButton(string text, int scoreValue)
        {
            var button = new RadioButton
            {
                Content = text,
                Tag = scoreValue,
                Style = Helper.Get<Style>("CaseToggleButtonStyle"),
                Width = 50,
                Height = 50,
                Margin = new Thickness(2)
            };

            button.Click += (sender, args) =>
            {
                UpdateScore();
            };

            return button;
        }

        public override void Enable(bool enable)
        {
            foreach (var row in _buttonMatrix)
            {
                foreach (var button in row)
                {
                    button.IsEnabled = enable;
                }
            }
        }

        public override string GetValue()
        {
            var values = new List<string>();

            foreach (var row in _buttonMatrix)
            {
                // Stays empty when no button in the row is checked, keeping one slot per row so
                // positions line up in SetValue.
                var value = "";
                foreach (var button in row)
                {
                    // The buttons in a row share one parent panel, so WPF lets at most one of them
                    // be checked.
                    if (button.IsChecked == true)
                    {
                        value = ((int) button.Tag).ToString();
                        break;
                    }
                }
                values.Add(value);
            }
            return values.ListToString("|");
        }

        public override void SetValue(string value)
        {
            base.SetValue(value);
            var values = value.StringToList("|");
            for (int i = 0; i < values.Count; i++)
            {
                // Entries beyond the row count are ignored, and rows without an entry keep their
                // current state.
                if (i >= _buttonMatrix.Count)
                    continue;
                if (string.IsNullOrEmpty(values[i]))
                {
                    _buttonMatrix[i].ForEach(rc => rc.IsChecked = false);
                }
                else
                {
                    // The parsed number doubles as the button index because button i scores i.
                    // Non-numeric or too-large entries leave the row unchanged.
                    if (int.TryParse(values[i], out int intValue) && intValue < _buttonMatrix[i].Count)
                    {
                        _buttonMatrix[i][intValue].IsChecked = true;
                    }
                }
            }
            UpdateScore();
        }

        private async void UpdateScore()
        {
            var score = CalculateScore();

            // With nothing checked, the title shows N/A rather than 0.
            ParentGroup.UpdateTitleParameter("{Score}", score != null ? score.ToString() : "N/A");
            await CreateSetFieldEventIfRequiredAsync(false);
        }

        public int? CalculateScore()
        {
            // Stays null until some button is checked, so a single checked 0 gives 0, not null.
            // For example, rows at 2, unset and 0 give 2.
            int? score = null;

            foreach(var row in _buttonMatrix)
            {
                foreach (var button in row)
                {
                    if (button.IsChecked == true)
                    {
                        if(score.HasValue)
                        {
                            score += (int) button.Tag;
                        }
                        else
                        {
                            score = (int) button.Tag;
                        }
                    }
                }
            }
            return score;
        }
    }

    public class ScoreRowInfo
    {
        public string Label { get; set; }
        public int EndNumber { get; set; }

        /// <summary>
        /// The end number is the highest selectable score, inclusive, and defaults to 2.
        /// </summary>
        public ScoreRowInfo(string label, int endNumber = 2)
        {
            Label = label;
            EndNumber = endNumber;
        }
    }
}
