/*
 * Resolves values for case-naming expressions. Field.ExtractFieldsFromEvents replays field-value
 * and custom events in time order into a list that holds the latest value for each field name.
 * ExpressionParser looks fields up in the template control and turns score, date, checkbox and
 * ETA-minutes controls into text. When a control gives nothing, it falls back to a checkbox
 * group's value. It also expands one special token into the display names of unacknowledged
 * devices. Its ETA branch reloads the case's events to decide which day an ETA time of day refers
 * to.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Scores;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telranor.eNet.Workflow.CaseNaming
{
    public class Field
    {
        public Field(string name = null, string value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; set; }

        /// <summary>
        /// Only FieldValue or Custom events with an Add or Set subtype count. They are sorted by
        /// added time, with item order, server id, created time and id as tie-breakers, and later
        /// events overwrite earlier values. Example: Add Color=red then Set Color=blue yields one
        /// Field Color=blue.
        /// </summary>
        public static List<Field> ExtractFieldsFromEvents(List<CaseEvent> events)
        {
            List<Field> fields = new List<Field>();
            foreach (CaseEvent _event in events.Where(e => (e.TypeId == EventTypeId.FieldValue || e.TypeId == EventTypeId.Custom) && (e.SubTypeId == EventSubTypeId.Add || e.SubTypeId == EventSubTypeId.Set)).OrderBy(e => e.AddedTime).ThenBy(e => e.ItemOrder).ThenBy(e => e.ServerId).ThenBy(e => e.CreatedTime).ThenBy(e => e.Id))
            {
                // Matching events of other classes are skipped. Each value is the decrypted first
                // entry of FieldValues, or null when there is none.
                if (_event is FieldValueEvent eventOne)
                {
                    UpdateFields(fields, eventOne.FieldName, eventOne.FieldValues.FirstOrDefault()?.DecryptedFieldValue);
                    continue;
                }
                else if (_event is CustomEvent eventFive)
                {
                    foreach (CustomEventField field in eventFive.Fields)
                        UpdateFields(fields, field.FieldName, field.FieldValues.FirstOrDefault()?.DecryptedFieldValue);
                }

            }
            return fields;
        }
        private static void UpdateFields(List<Field> fields, string fieldName, string fieldValue)
        {
            Field field = fields.FirstOrDefault(f => f.Name == fieldName);
            if (field == null)
                fields.Add(new Field(fieldName, fieldValue));
            else
                field.Value = fieldValue;
        }
    }
    public class ExpressionParser : ExpressionParserBase
    {
        private readonly ITemplateControl _templateControl;

        protected override string UnknownValue
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// A null template control gives the base a null Case and a null AuthService.
        /// </summary>
        public ExpressionParser(string text, string caseType, ITemplateControl templateControl)
          : base(text, caseType, (templateControl != null ? templateControl.Case : null), (templateControl != null ? templateControl.AuthService : null), null)
        {
            this._templateControl = templateControl;
        }

        /// <summary>
        /// When the control yields null or empty text, the checkbox group with the same field name
        /// is tried.
        /// </summary>
        protected override string GetFieldValue(Expression expression)
        {
            string str = this.GetParameterValueFromControlName(expression.FieldName, expression.PropertyName);
            if (str == null || str.Equals(""))
              str = this._templateControl.GetCheckBoxGroupValue(expression.FieldName);
            return str;
        }

        /// <summary>
        /// Other tokens go to the base class, and a null result from either path becomes empty
        /// text.
        /// </summary>
        protected override string GetSpecialValue(string fieldValue)
        {
            string str;
            if (fieldValue == "UnacknowledgedDisplayNames")
                str = Conversion.ListToString<string>(this._templateControl.AcknowledgeService.GetUnAcknowledgedList().Select(deviceId => this._templateControl.GetDisplayNameByDeviceId(deviceId)).ToList(), ",");
            else
                str = base.GetSpecialValue(fieldValue);
            if (!string.IsNullOrEmpty(str))
                return str;
            return "";
        }

        /// <summary>
        /// Returns null only for a null control name; a missing control or an empty value gives
        /// empty text. The ETA minutes property name is matched case-insensitively.
        /// </summary>
        private string GetParameterValueFromControlName(string controlName, string  propertyName = "")
        {
            if (controlName == null)
                return null;
            Control control = this._templateControl.GetControl(controlName, ControlType.Undefined);
            string parameterValue1 = null;
            if (control != null)
            {
                if (control is ScoreControlBase scoreControlBase && propertyName == "Score")
                {
                    int? nullable = scoreControlBase.CalculateScore();
                    parameterValue1 = nullable.HasValue ? nullable.Value.ToString() : null;
                }
                else if (control is DateTimePickerControl)
                {
                    DateTime? dateTimeValue = (control as DateTimePickerControl).GetDateTimeValue();
                    parameterValue1 = dateTimeValue.HasValue ? dateTimeValue.Value.ToString() : null;
                }
                else
                {
                    if (controlName == ETA_FIELD_NAME && propertyName?.ToLower() == ETA_MINUTES_PROPERTY)
                    {
                        parameterValue1 = GetMinutes(control.GetValue());
                    }
                    else
                    {
                        parameterValue1 = control.GetValue();
                    }

                    
                }
            }
            // Gives Yes only when the value equals bool.TrueString; any other value, null
            // included, gives No.
            if (control is CheckBoxControl)
                parameterValue1 = (parameterValue1 == bool.TrueString ? "Yes" : "No");
            if (string.IsNullOrEmpty(parameterValue1))
                parameterValue1 = "";
            return parameterValue1;
        }

        /// <summary>
        /// Only the ETA's time of day is used, placed on today's local date and on the next day.
        /// The candidate nearer the creation time of the custom event holding this exact string
        /// wins, or the one nearer now when no event holds it. Example: 00:10 set at 23:50 picks
        /// tomorrow, 20 minutes off, over today, which is almost a day off.
        /// </summary>
        private string GetMinutes(string fieldValue)
        {
            if (string.IsNullOrEmpty(fieldValue))
                return fieldValue;


            CustomEvent etaUpdate = this._templateControl.CaseService
                .GetCaseWithEvents(this._templateControl.Case.Id)
                .Events
                .Where(x => x is CustomEvent)
                .Cast<CustomEvent>()
                .FirstOrDefault(x =>
                    x.Fields.Any(f => f.FieldValues.FirstOrDefault()?.DecryptedFieldValue == fieldValue)
                );

            // ParseExact throws FormatException when the text does not match the ETA format.
            DateTime selectedEta = DateTime.ParseExact(fieldValue, DATE_TIME_FORMAT_ETA, CultureInfo.InvariantCulture);
            DateTime utcTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Today.Add(selectedEta.TimeOfDay));
            DateTime altUtcTime = utcTime.AddDays(1);
            var totalSecondsUtc1 = new DateTimeOffset(utcTime).ToUnixTimeSeconds();
            var totalSecondsUtc2 = new DateTimeOffset(altUtcTime).ToUnixTimeSeconds();
            var etaUpdateTimeString = etaUpdate?.CreatedTime.ToString();
            // CreatedTime is treated as UTC whatever Kind it was stored with.
            var etaUpdateTimeStampSeconds = string.IsNullOrWhiteSpace(etaUpdateTimeString) ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() : new DateTimeOffset(DateTime.SpecifyKind(etaUpdate.CreatedTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
            var correctTime = Math.Abs(totalSecondsUtc1 - etaUpdateTimeStampSeconds) < Math.Abs(totalSecondsUtc2 - etaUpdateTimeStampSeconds) ? totalSecondsUtc1 : totalSecondsUtc2;

            var currentTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var diffTime = correctTime - currentTime;


            // Division and remainder truncate toward zero, so seconds round half up: 150 s gives
            // 3, while 20 s gives 0 and returns "<1". Any past ETA also returns "<1", e.g. -90 s
            // gives -1.
            var minutes = diffTime / 60;
            var seconds = diffTime % 60;

            var formatMinutes = seconds >= 30 ? minutes + 1 : minutes;

            if (formatMinutes >= 1)
            {
                return formatMinutes.ToString();
            }

            return "<1";
        }
    }
}
