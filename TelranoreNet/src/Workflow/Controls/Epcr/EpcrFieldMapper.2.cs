/*
 * Copies values from an ePCR fields response into the matching controls of a template.
 * ApplyFieldsAsync walks the mappings in order. For each one it finds the field by name and
 * resolves the target control, then optionally translates the value through the first matching
 * pattern. Date-of-birth controls get their value rebuilt by FormatDateOfBirthValue from other
 * fields of the same response. The control is then set, its own check or change actions are raised
 * through TriggerSideEffectsAsync, and a set event marked as already applied is recorded, each
 * awaited before the next mapping starts.
 */
using NLog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Controls.DateOfBirth;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
    public static class EpcrFieldMapper
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Applies mapped ePCR field values to matching template controls in a single pass.
        /// Fields are processed in the order the mappings are defined.
        /// </summary>
        public static async Task ApplyFieldsAsync(
            VelnoTor.Epcr.EpcrFieldsResponse response,
            List<EpcrFieldMapping> mappings,
            TemplateControl templateControl)
        {
            // A null response, null field list or null mapping list makes the call a no-op.
            // templateControl is not checked here, so it must be non-null whenever there is work
            // to do.
            if (response?.Fields == null || mappings == null)
                return;

            _logger.Info($"ePCR mapper: {response.Fields.Count} fields, {mappings.Count} mappings");

            // Iterate mappings in their defined order.
            foreach (var mapping in mappings)
            {
                // Only the first field with this exact, case-sensitive name is used; later
                // duplicates in the response are ignored.
                var field = response.Fields.FirstOrDefault(f => f.Name == mapping.Field);
                // An empty source value skips the mapping, so it never clears a control that
                // already holds a value.
                if (field == null || string.IsNullOrEmpty(field.Value))
                    continue;

                var control = templateControl.GetControl(mapping.Control, ControlType.Undefined);
                // A mapping whose control cannot be resolved is skipped without logging.
                if (control == null)
                    continue;

                var value = field.Value;
                if (mapping.MapValues != null)
                {
                    // The first pattern that matches the raw value wins, so entry order matters.
                    // If nothing matches, the mapping is skipped rather than passing the raw value
                    // through, and an empty MapValues list skips every value.
                    var valueMapping = mapping.MapValues.FirstOrDefault(m => m.Pattern.IsMatch(value));
                    if (valueMapping == null)
                        continue;
                    value = valueMapping.ControlValue;
                }

                // Date-of-birth controls expect a combined "dob|age|unit" value.
                if (control is DateOfBirthControl)
                {
                    // This runs after value mapping, so the mapped value is the one tested as a
                    // date or an age.
                    value = FormatDateOfBirthValue(value, response);
                }

                // The same final string is written to the control, passed to the side effects and
                // stored in the event.
                control.SetValues(new List<string> { value });
                await TriggerSideEffectsAsync(control, value, templateControl);

                // Record the field value as an already applied event.
                var valueEvent = new FieldValueEvent
                {
                    SubTypeId = EventSubTypeId.Set,
                    FieldName = mapping.Control,
                    IsAlreadyApplied = true
                };
                valueEvent.FieldValues.Add(new FieldValueEventFieldValue
                {
                    DecryptedFieldValue = value
                });
                // Awaiting here keeps the recorded events in mapping order.
                await templateControl.AddEventAsync(valueEvent);
            }
        }

        /// <summary>
        /// Radio groups and drop-downs match an option by exact Text. Their OnChanged actions are
        /// added even when no option matches. Checkboxes add only OnChecked, and only for "True" or
        /// "YES". Any other control type adds no events.
        /// </summary>
        private static async Task TriggerSideEffectsAsync(Control control, string value, TemplateControl templateControl)
        {
            if (control is RadioButtonGroupControl rbg)
            {
                var rb = rbg.RadioButtons.FirstOrDefault(r => r.Text == value);
                if (rb?.OnChecked != null)
                    await templateControl.AddEventsAsync(rb.OnChecked.ToCaseEvents(rb.Name));

                if (rbg.OnChanged != null)
                    await templateControl.AddEventsAsync(rbg.OnChanged.ToCaseEvents(rbg.Name));
            }
            else if (control is DropDownControl dd)
            {
                var item = dd.DropDownItems.FirstOrDefault(i => i.Text == value);
                if (item?.OnChecked != null)
                    await templateControl.AddEventsAsync(item.OnChecked.ToCaseEvents(dd.Name));

                if (dd.OnChanged != null)
                    await templateControl.AddEventsAsync(dd.OnChanged.ToCaseEvents(dd.Name));
            }
            else if (control is CheckBoxControl cb)
            {
                // The comparison is case-sensitive, so "true" or "Yes" adds no events.
                if (value == "True" || value == "YES")
                {
                    if (cb.OnChecked != null)
                        await templateControl.AddEventsAsync(cb.OnChecked.ToCaseEvents(cb.Name));
                }
            }
        }

        /// <summary>
        /// Example: with value "2001-03-04" and neither ePatient.17 nor ePatient.16 present, the
        /// date parses, so it becomes the dob and the age stays empty, giving "2001-03-04||years".
        /// </summary>
        private static string FormatDateOfBirthValue(string value, VelnoTor.Epcr.EpcrFieldsResponse response)
        {
            // Prefer the date of birth from ePatient.17; fall back to the value itself
            // when it is a valid date.
            var fieldBirthday = response?.Fields?.FirstOrDefault(f => f.Name == "ePatient.17");
            // If neither candidate parses as a date, the dob part stays empty and the result
            // starts with "|".
            string dobValue = "";
            // A parsable ePatient.17 wins even when the mapped value is a different date. Parsing
            // follows the current culture.
            if (fieldBirthday != null && System.DateTime.TryParse(fieldBirthday.Value, out _))
                dobValue = fieldBirthday.Value;
            else if (string.IsNullOrEmpty(dobValue) && System.DateTime.TryParse(value, out _))
                dobValue = value;

            // Age unit is derived from ePatient.16, defaulting to "years".
            var ageUnitValue = "years";
            var fieldAgeUnit = response?.Fields?.FirstOrDefault(f => f.Name == "ePatient.16");
            if (fieldAgeUnit != null && !string.IsNullOrEmpty(fieldAgeUnit.Value))
            {
                // Lowercasing makes the unit case-insensitive. For example, "Hours" becomes
                // "days". Any unlisted text, including "years", keeps the default.
                switch (fieldAgeUnit.Value.ToLowerInvariant())
                {
                    case "days":
                    case "hours":
                    case "minutes":
                        ageUnitValue = "days";
                        break;
                    case "months":
                        ageUnitValue = "months";
                        break;
                }
            }

            // When the value is a date, the age part stays empty; otherwise the value is the age.
            var computedAge = System.DateTime.TryParse(value, out _) ? "" : value;

            return $"{dobValue}|{computedAge}|{ageUnitValue}";
        }
    }
}
