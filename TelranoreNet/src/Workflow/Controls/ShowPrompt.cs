/*
 * Shows a non-modal confirmation prompt, configured from an optional showPrompt JSON object, and
 * reports the user's answer through PromptResult. The Yes and No buttons show unless turned off,
 * and OK stays hidden unless turned on. Each instance keeps at most one window: Execute activates
 * it while it is open and builds a new one after it closes.
 */
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;

namespace Telranor.eNet.Workflow.Controls
{
    public class ShowPrompt
    {
        private readonly TemplateControl _templateControl;

        /// <summary>
        /// Receives true for Yes or OK and false for No. It is read at the moment a button is
        /// clicked, so it must be assigned before the user answers.
        /// </summary>
        public Action<bool> PromptResult;
        private PromptWindow _prompt;

        public static ShowPrompt FromJson(JToken parent,  TemplateControl templateControl)
        {
            JToken showPromptToken = parent?["showPrompt"];
            if (showPromptToken == null)
            {
                return null;
            }

            return new ShowPrompt(templateControl)
            {
                Text = showPromptToken.ParseString("text"),
                ShowYes = showPromptToken.ParseNullableBool("showYes") ?? true,
                ShowNo = showPromptToken.ParseNullableBool("showNo") ?? true,
                ShowOk = showPromptToken.ParseNullableBool("showOk") ?? false
            };
        }

        public string Text { get; set; }
        public bool ShowYes { get; set; }
        public bool ShowNo { get; set; }
        public bool ShowOk { get; set; }

        public ShowPrompt(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public void Execute()
        {
            ShowPromptWindow();
        }

        private void ShowPromptWindow()
        {
            if (_prompt == null || _prompt.IsClosed)
            {
                _prompt = new PromptWindow
                {
                    Owner = _templateControl.CaseWindow,
                    Title = "Confirm",
                    MinWidth = 400,
                    Image = "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png",
                    Text = Text ?? "",
                    ShowYesButton = ShowYes,
                    ShowNoButton = ShowNo,
                    ShowOkButton = ShowOk
                };

                // The callback runs before the window closes, so a callback that calls Execute
                // again finds the old window open and only activates it.
                _prompt.YesButtonClicked += (sender, args) =>
                {
                    PromptResult?.Invoke(true);
                    _prompt.Close();
                };
                _prompt.NoButtonClicked += (sender, args) =>
                {
                    PromptResult?.Invoke(false);
                    _prompt.Close();
                };
                _prompt.OkButtonClicked += (sender, args) =>
                {
                    PromptResult?.Invoke(true);
                    _prompt.Close();
                };

                // Show rather than ShowDialog, so Execute returns before the user answers.
                _prompt.Show();
            }
            else
            {
                _prompt.Activate();
            }
        }
    }
}
