using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls.Expressions
{
    /// <summary>
    /// A rule set read from one template object: "isVisible" gives the outcome when no rule
    /// matches; "caseTypes", "values" and "devices" hold rules (VisibilityCaseType, VisibilityValue,
    /// VisibilityDeviceInfo), each with its own outcome in "isVisible". Rules are read in that
    /// order and the last one that matches decides.
    /// </summary>
    public abstract class ExpressionInfo
    {
        protected readonly TemplateControl _templateControl;

        public ExpressionType Type { get; }
        public bool? DefaultOutcome { get; set; }
        public List<VisibilityCaseType> CaseTypes { get; set; }
        public List<VisibilityValue> Values { get; set; }
        public List<VisibilityDeviceInfo> Devices { get; set; }

        protected ExpressionInfo(ExpressionType type, JToken token, TemplateControl templateControl)
        {
            Type = type;
            _templateControl = templateControl;
            DefaultOutcome = token.ParseNullableBool("isVisible");
            CaseTypes = token.ParseArray("caseTypes", VisibilityCaseType.FromJson, templateControl);
            Values = token.ParseArray("values", VisibilityValue.FromJson, templateControl);
            Devices = token.ParseArray("devices", VisibilityDeviceInfo.FromJson, templateControl);
        }

        /// <summary>
        /// defaultOutcome stands when the object names no "isVisible" and no rule matches.
        /// </summary>
        public bool Evaluate(bool defaultOutcome)
        {
            var outcome = DefaultOutcome ?? defaultOutcome;

            foreach (var caseType in CaseTypes)
            {
                if (caseType.Type == _templateControl.CaseType)
                {
                    outcome = caseType.IsVisible;
                }
            }

            foreach (var value in Values)
            {
                var control = _templateControl.GetControl(value.ControlName, value.ControlType);
                if (control != null && value.IsConditionMet(control.GetVisibilityValue(), control.Type))
                {
                    outcome = value.IsVisible;
                }
            }

            foreach (var device in Devices)
            {
                if (device.SourceControl?.DeviceExists(_templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id) == true)
                {
                    outcome = device.IsVisible;
                }
            }

            return outcome;
        }
    }
}
