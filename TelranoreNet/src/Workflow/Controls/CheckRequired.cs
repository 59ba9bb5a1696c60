/*
 * Checks that required controls on a template are filled in before going on. FromJson reads a
 * "checkRequired" child holding a list of control names and a default text, and returns null when
 * that child is missing. Execute walks the named controls, or every control of the template when
 * no names are given, and looks for visible ones that have a required error. On the first such
 * control it scrolls that control into view, builds Text from DefaultText plus one line per
 * failing named control, and returns false. It returns true when nothing fails and leaves Text as
 * it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls
{
    public class CheckRequired
    {
        readonly TemplateControl _templateControl;
        public List<string> ControlNames { get; set; }
        public string DefaultText { get; set; }
        public string Text { get; set; }

        public static CheckRequired FromJson(JToken parent, TemplateControl templateControl)
        {
            var checkRequiredToken = parent["checkRequired"];
            if (checkRequiredToken == null) return null;

            return new CheckRequired(templateControl)
            {
                ControlNames = checkRequiredToken.ParseArray<string>("controls"),
                DefaultText = checkRequiredToken.ParseString("text"),
            };
        }

        private CheckRequired(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }
        public bool Execute()
        {
            Control firstRequiredControlInError = null;
            var errorTexts = new List<string>();

            // A null or empty name list falls back to a scan of all controls. In that case
            // errorTexts stays empty, so Text becomes DefaultText alone.
            if (ControlNames?.Count > 0)
            {
                foreach (var controlName in ControlNames)
                {
                    Control control = _templateControl.GetControl(controlName);
                    // Names the template cannot resolve, and hidden controls, are skipped even if
                    // they carry a required error.
                    if (control != null && control.HasRequiredError && control.IsVisible)
                    {
                        // Only the first failing control in list order is scrolled to. Every
                        // failing control still adds a line.
                        if (firstRequiredControlInError == null)
                        {
                            firstRequiredControlInError = control;
                        }
                        // The label is shown in upper case, and the control name is used when
                        // there is no label. For example, Label "Email" gives "- EMAIL".
                        errorTexts.Add($"- {(!string.IsNullOrEmpty(control.Label) ? control.Label.ToUpper() : controlName)}");
                    }
                }
            }
            else
            {
                firstRequiredControlInError = _templateControl.GetControls().FirstOrDefault(c => c.HasRequiredError && c.IsVisible);
            }

            if (firstRequiredControlInError == null) return true;
            
            _templateControl.ScrollIntoView(firstRequiredControlInError.Name);
            // For example, DefaultText "Please fill in:" with failing controls labelled Email and
            // Phone gives "Please fill in:\r\n- EMAIL\r\n- PHONE".
            Text = DefaultText + (errorTexts.Count > 0 ? $"\r\n{string.Join("\r\n", errorTexts)}" : string.Empty);
            return false;
        }
    }
}
