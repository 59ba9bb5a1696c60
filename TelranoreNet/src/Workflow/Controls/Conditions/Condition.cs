using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Controls.Event;

namespace Telranor.eNet.Workflow.Controls.Conditions
{
    /// <summary>
    /// An action that runs only when a field compares as the template says: "controlName",
    /// "operator" and "controlValue" as in a visibility value (no "controlName": always met). When
    /// met, its "createEvent" events are added and its "showPrompt" prompt is shown; the answer
    /// is reported through PromptResult.
    /// </summary>
    public class Condition
    {
        private readonly TemplateControl _templateControl;

        public VisibilityValue When { get; set; }
        public CreateEvent CreateEvent { get; set; }
        public ShowPrompt ShowPrompt { get; set; }

        public Action<bool> PromptResult;

        private Condition(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public static Condition FromJson(JToken conditionToken, TemplateControl templateControl)
        {
            var condition = new Condition(templateControl)
            {
                When = VisibilityValue.FromJson(conditionToken, templateControl),
                CreateEvent = CreateEvent.FromJson(conditionToken, templateControl),
                ShowPrompt = ShowPrompt.FromJson(conditionToken, templateControl)
            };
            if (condition.ShowPrompt != null)
            {
                condition.ShowPrompt.PromptResult = result => condition.PromptResult?.Invoke(result);
            }
            return condition;
        }

        public bool IsMet()
        {
            if (string.IsNullOrEmpty(When?.ControlName))
            {
                return true;
            }

            var control = _templateControl.GetControl(When.ControlName);
            return control != null && When.IsConditionMet(control.GetVisibilityValue(), control.Type);
        }

        public async Task ExecuteAsync()
        {
            if (!IsMet())
            {
                return;
            }

            await _templateControl.AddEventsAsync(CreateEvent?.ToCaseEvents());
            ShowPrompt?.Execute();
        }
    }
}
