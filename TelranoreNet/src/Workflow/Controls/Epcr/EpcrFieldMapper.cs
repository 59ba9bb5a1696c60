using Telranor.eNet.Workflow.Controls.DateOfBirth;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using VelnoTor.Epcr;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
    /// <summary>
    /// Applies mapped ePCR field values to template controls and records
    /// <see cref="FieldValueEvent"/> entries (IsAlreadyApplied = true).
    /// </summary>
    public static class EpcrFieldMapper
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Applies all field mappings from an ePCR response to the current template controls.
        /// </summary>
        public static async Task ApplyFieldsAsync(
            EpcrFieldsResponse response, List<EpcrFieldMapping> mappings, TemplateControl templateControl)
        {

            // A null response, null field list or null mappings makes this a no-op, so nothing is
            // set or recorded.
            if (response?.Fields == null || mappings == null) return;
            _logger.Info($"ePCR mapper: {response.Fields.Count} fields, {mappings.Count} mappings");

            foreach (var mapping in mappings)
            {
                // Find the matching ePCR field
                var epcrField = response.Fields.FirstOrDefault(f => f.Name == mapping.Field);
                // Only the first ePCR field with a matching name is used. Empty values are
                // skipped, so a blank report field leaves the control untouched instead of
                // clearing it.
                if (epcrField == null || string.IsNullOrEmpty(epcrField.Value)) continue;

                // Find the matching template control by its control name
                var control = templateControl.GetControl(mapping.Control);
                // A mapping whose control is absent from this template is skipped without logging.
                if (control == null) continue;

                var value = epcrField.Value;

                // Apply value mapping if defined
                if (mapping.MapValues != null)
                {
                    // The first matching pattern wins, so list order matters. When MapValues is
                    // defined but nothing matches, the field is skipped rather than applied
                    // unmapped.
                    var matchedMapping = mapping.MapValues.FirstOrDefault(m => m.Pattern.IsMatch(value));
                    if (matchedMapping == null) continue;
                    value = matchedMapping.ControlValue;
                }

                // Date of birth has a special encoding; every other control gets
                // the ePCR field value as-is.
                if (control is DateOfBirthControl)
                {
                    // This runs after value mapping, so the date-of-birth encoding sees the mapped
                    // value.
                    value = FormatDateOfBirthValue(value, response);
                }

                // The control, its triggers and the history entry all receive the same final
                // value.
                control.SetValues(new List<string> { value });
                await RecordAppliedValueAsync(control, value, mapping.Control, templateControl);
            }
        }

        /// <summary>
        /// Adds a FieldValueEvent for the applied value.
        /// Uses IsAlreadyApplied to skip re-applying (and re-triggering events) on load.
        /// </summary>
        internal static async Task RecordAppliedValueAsync(
            Control control, string value, string fieldName, TemplateControl templateControl)
        {
            // Trigger events are added before the FieldValueEvent for the value itself.
            await TriggerSideEffectsAsync(control, value, templateControl);

            var fieldEvent = new FieldValueEvent
            {
                SubTypeId = EventSubTypeId.Set,
                FieldName = fieldName,
                IsAlreadyApplied = true
            };
            fieldEvent.FieldValues.Add(new FieldValueEventFieldValue { DecryptedFieldValue = value });

            await templateControl.AddEventAsync(fieldEvent);
        }

        /// <summary>
        /// Adds the events of the control's and/or the selected option's triggers
        /// for the selected value.
        /// </summary>
        private static async Task TriggerSideEffectsAsync(
            Control control, string value, TemplateControl templateControl)
        {
            switch (control)
            {
                case RadioButtonGroupControl rbg:
                {
                    // Options match on exact display text. If no option matches, the group's
                    // OnChanged still fires.
                    var option = rbg.RadioButtons.FirstOrDefault(r => r.Text == value);
                    if (option?.OnChecked != null)
                        await templateControl.AddEventsAsync(option.OnChecked.ToCaseEvents(option.Name));

                    if (rbg.OnChanged != null)
                        await templateControl.AddEventsAsync(rbg.OnChanged.ToCaseEvents(rbg.Name));
                    break;
                }
                case DropDownControl dd:
                {
                    var option = dd.DropDownItems.FirstOrDefault(i => i.Text == value);
                    if (option?.OnChecked != null)
                        await templateControl.AddEventsAsync(option.OnChecked.ToCaseEvents(dd.Name));

                    if (dd.OnChanged != null)
                        await templateControl.AddEventsAsync(dd.OnChanged.ToCaseEvents(dd.Name));
                    break;
                }
                // The comparison is case-sensitive, so "yes" or "true" fire nothing. Check boxes
                // have no OnChanged handling here.
                case CheckBoxControl cb:
                    // Only the "checked" state carries the OnChecked trigger.
                    if ((value == "True" || value == "YES") && cb.OnChecked != null)
                        await templateControl.AddEventsAsync(cb.OnChecked.ToCaseEvents(cb.Name));

                    break;
            }
        }

        /// <summary>
        /// The "Date of birth" control uses a pipe-encoded format:
        /// DateOfBirth | EstimatedAge | AgeCategory.
        /// </summary>
        private static string FormatDateOfBirthValue(string value, EpcrFieldsResponse response)
        {
            // ePatient.17 is preferred when it parses as a date, then the value itself. Otherwise
            // the date part stays empty.
            var dateField = response?.Fields?.FirstOrDefault(f => f.Name == "ePatient.17");
            var dateOfBirth = "";
            if (dateField != null && DateTime.TryParse(dateField.Value, out _))
                dateOfBirth = dateField.Value;
            else if (DateTime.TryParse(value, out _))
                dateOfBirth = value;

            // The age unit defaults to years. Days, hours and minutes all become days, months
            // stays months, and any other text falls back to years.
            var ageType = "years";
            var ageField = response?.Fields?.FirstOrDefault(f => f.Name == "ePatient.16");
            if (ageField != null && !string.IsNullOrEmpty(ageField.Value))
            {
                switch (ageField.Value.ToLowerInvariant())
                {
                    case "days":
                    case "hours":
                    case "minutes":
                        ageType = "days"; break;
                    case "months":
                        ageType = "months"; break;
                }
            }

            // The estimated age is the value only when it isn't a date. Value "42" with
            // ePatient.16 "Months" and no parseable ePatient.17 gives "|42|months". Value
            // "2001-03-04" alone gives "2001-03-04||years".
            var estimatedAge = DateTime.TryParse(value, out _) ? "" : value;
            return $"{dateOfBirth}|{estimatedAge}|{ageType}";
        }
    }
}
