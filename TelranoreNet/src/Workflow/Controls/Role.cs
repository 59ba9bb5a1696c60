/*
 * Holds one role entry parsed from JSON: a role type plus visibility, read-only, notify and
 * default flags. Visibility comes from a VisibilityInfo when one was parsed, and otherwise from
 * the plain isVisible flag.
 */
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class Role
    {
        public string Type { get; set; }

        public VisibilityInfo VisibilityInfo { get; set; }
        public bool LegacyIsVisible { get; set; }
        /// <summary>
        /// IsVisible is asked with true as its argument; when VisibilityInfo is null, the raw
        /// isVisible value read from JSON decides.
        /// </summary>
        public bool IsVisible => VisibilityInfo?.IsVisible(true) ?? LegacyIsVisible;

        public bool IsReadOnly { get; set; }
        public bool Notify { get; set; }
        public bool Default { get; set; }

        public static Role FromJson(JToken roleToken, TemplateControl templateControl) 
        { 
            // A missing token yields null, not a role with empty values.
            if (roleToken == null)
            {
                return null;
            }
            return new Role
            {
                Type = roleToken.ParseString("type"),
                LegacyIsVisible = roleToken.ParseBool("isVisible"),
                IsReadOnly = roleToken.ParseBool("isReadOnly"),
                Notify = roleToken.ParseBool("notify"),
                Default = roleToken.ParseBool("default"),
                VisibilityInfo = VisibilityInfo.FromJson(roleToken, templateControl)
            };
        }
    }
}
