/*
 * A visibility rule tied to a case type, read from JSON as a "type" string and an "isVisible"
 * flag. FromJson returns null for a null token. The template control passed in is kept in a
 * read-only field.
 */
using System;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls
{
    public class VisibilityCaseType 
    {
        readonly TemplateControl _templateControl;
        public string Type { get; set; }
        public bool IsVisible { get; set; }

        public static VisibilityCaseType FromJson(JToken visibilityCaseTypeToken, TemplateControl templateControl)
        {
            if (visibilityCaseTypeToken == null) return null;

            return new VisibilityCaseType(templateControl)
            {
                Type = visibilityCaseTypeToken.ParseString("type"),
                IsVisible = visibilityCaseTypeToken.ParseBool("isVisible")
            };
        }

        public VisibilityCaseType(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }
    }
}
