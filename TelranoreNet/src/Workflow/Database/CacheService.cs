/*
 * Keeps per-case cached values derived from case events, stored through CaseRepo, and raises
 * ValuesChanged when a batch changed something. UpdateValues sorts the events and sends each one
 * down a path by type. Custom events named Pod… set the pod name and room number. EMS inbound
 * events set an ETA when the dashboard setting allows it. Other custom events and field-value
 * events write fields that match a dashboard column. The _valuesChanged flag is reset at the start
 * of each batch and set by the repo's CachedValueChanged event, by successful deletes and by
 * CaseType events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Telranor.eNet.Dashboard.Cards;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;

namespace Telranor.eNet.Workflow.Database
{
    public class CacheService
    {
        #region "Constants"

        /// <summary>
        /// This constant and the two below are the value names under which these values are cached
        /// per case.
        /// </summary>
        public static string ETA_VALUE_OBTAINED_FROM_EMS_INBOUND_EVENT = "Eta";

        public static string POD_PROPERTY_NAME = "PodName";

        public static string ROOM_NUMBER_PROPERTY_NAME = "RoomNumber";

        #endregion

        #region "Public events"

        public Action<Case> ValuesChanged;

        #endregion

        #region "Private properties"

        private readonly CaseRepo _caseRepo;

        private readonly ServerSettingsService _serverSettingsService;

        /// <summary>
        /// Only meaningful during one UpdateValues call. It is set from three places: the repo
        /// callback, DeleteValue and CaseType events.
        /// </summary>
        private bool _valuesChanged;

        #endregion

        #region "Constructors"

        public CacheService(CaseRepo caseRepo, ServerSettingsService serverSettingsService)
        {
            _caseRepo = caseRepo;
            _serverSettingsService = serverSettingsService;

            if (_caseRepo != null)
            {
                // Sets report changes only through this event. Without a repo, sets are skipped,
                // but the deletes in DeleteValue still go through the static CaseRepo call and can
                // mark a change.
                _caseRepo.CachedValueChanged += () => { _valuesChanged = true; };
            }
        }

        #endregion

        #region "Public methods"

        public void UpdateValues(Case @case, List<CaseEvent> events)
        {
            // Reset here so the flag reflects only this batch of events.
            _valuesChanged = false;

            // Events are applied by AddedTime, then ItemOrder, then ServerId, so when several
            // events write the same value the last one in this order wins.
            foreach (var caseEvent in events.OrderBy(e => e.AddedTime).ThenBy(e => e.ItemOrder).ThenBy(e => e.ServerId).ToList())
            {
                if (caseEvent.TypeId == EventTypeId.Custom)
                {
                    UpdateValue((CustomEvent)caseEvent);
                }
                else if (caseEvent.TypeId == EventTypeId.FieldValue)
                {
                    UpdateDynamicValue((FieldValueEvent)caseEvent);
                }
                else if (caseEvent.TypeId == EventTypeId.CaseType)
                {
                    // CaseType events cache nothing but still force a ValuesChanged notification.
                    _valuesChanged = true;
                }
            }

            if (_valuesChanged)
            {
                ValuesChanged?.Invoke(@case);
            }
        }

        #region "Update value"

        private void UpdateValue(CustomEvent @event)
        {
            // The prefix check is case-sensitive. Pod events update the pod and room values only
            // and are never handled as dynamic values.
            if (@event.Name.StartsWith("Pod"))
            {
                UpdatePodValue(@event);
                UpdateRoomValue(@event);
            }
            else if (Globals.Settings.Dashboard.UseCaseEtaValues && @event.Name.Contains("EmsInboundEvent"))
            {
                UpdateEtaBasedOnEmsInboundEvent(@event);
            }
            else
            {
                UpdateDynamicValue(@event);
            }
        }

        #endregion

        #region "Update Dynamic value"

        private void UpdateDynamicValue(FieldValueEvent @event)
        {
            // Only Set and Add write a value. Remove and all other subtypes leave dynamic values
            // unchanged.
            bool isSetField = @event.SubTypeId == EventSubTypeId.Set || @event.SubTypeId == EventSubTypeId.Add;

            if (isSetField)
            {
                // Only the first value is used. An empty FieldValues list stores null.
                var fieldValue = @event.FieldValues.FirstOrDefault()?.DecryptedFieldValue;
                UpdateDynamicValue(@event.CaseId, @event.FieldName, fieldValue, @event.CreatedTime);
            }
        }

        private void UpdateDynamicValue(CustomEvent @event)
        {
            if (@event.SubTypeId != EventSubTypeId.Set && @event.SubTypeId != EventSubTypeId.Add)
            {
                return;
            }

            foreach (var field in @event.Fields)
            {
                var fieldValue = field.FieldValues.FirstOrDefault()?.DecryptedFieldValue;
                UpdateDynamicValue(@event.CaseId, field.FieldName, fieldValue, @event.CreatedTime);
            }
        }

        private void UpdateDynamicValue(int caseId, string fieldName, string fieldValue, DateTime createdTime)
        {
            // A field is cached only if the dashboard config has a column or a property column
            // with its name. All other fields are ignored.
            Column column = _serverSettingsService.DashboardConfig.GetColumn(fieldName) ?? _serverSettingsService.DashboardConfig.GetPropertyColumn(fieldName);

            if (column != null)
            {
                SetValue(caseId, fieldName, fieldValue);
                SetEtaArrivalTimeBasedOnField(column, caseId, fieldValue, createdTime);
            }
        }

        /// <summary>
        /// For ETA columns, also stores the arrival time as acquisition time plus the value in
        /// seconds. Example: created at 10:00:00 with the value "300" gives 10:05:00. A value that
        /// is not an integer stores null instead.
        /// </summary>
        private void SetEtaArrivalTimeBasedOnField(Column column, int caseId, string etaPropertyValue, DateTime? etaAcquisitionTime)
        {
            if (!column.IsEta)
            {
                return;
            }

            DateTime? timeOfArrival = null;

            if (etaAcquisitionTime != null && int.TryParse(etaPropertyValue, out int etaDurationInSeconds))
            {
                timeOfArrival = etaAcquisitionTime + TimeSpan.FromSeconds(etaDurationInSeconds);
            }

            // The arrival time is stored as text via DateTime.ToString, which uses the current
            // culture's format.
            SetValue(caseId, column.GetEtaArrivalTimePropertyName(), timeOfArrival?.ToString());
        }

        #endregion

        #region "Update Room value"

        private void UpdateRoomValue(CustomEvent @event)
        {
            // Uses the first field whose name starts with "Room". With no such field, UpdateValue
            // returns without changes.
            var field = @event.Fields.FirstOrDefault(f => f.FieldName.StartsWith("Room"));

            UpdateValue(@event, ROOM_NUMBER_PROPERTY_NAME, field);
        }

        #endregion

        #region "Update EMS Inbound Event"

        private void UpdateEtaBasedOnEmsInboundEvent(CustomEvent @event)
        {
            // The ToLower comparison matches "eta" in any letter case.
            var field = @event.Fields.FirstOrDefault(f => f.FieldName.ToLower() == "eta");

            UpdateValue(@event, ETA_VALUE_OBTAINED_FROM_EMS_INBOUND_EVENT, field);
        }

        /// <summary>
        /// Set and Add store the field's first value, and Remove deletes the named value. A null
        /// field or any other subtype changes nothing.
        /// </summary>
        private void UpdateValue(CaseEvent @event, string valueName, CustomEventField field)
        {
            if (field == null)
            {
                return;
            }

            if (@event.SubTypeId == EventSubTypeId.Set || @event.SubTypeId == EventSubTypeId.Add)
            {
                var newValue = field.FieldValues.FirstOrDefault()?.DecryptedFieldValue;

                SetValue(@event.CaseId, valueName, newValue);
            }
            else if (@event.SubTypeId == EventSubTypeId.Remove)
            {
                DeleteValue(@event.CaseId, valueName);
            }
        }

        #endregion

        #region "Update Pod value"

        private void UpdatePodValue(CustomEvent @event)
        {
            string podName = ExtractPodNameFromEventName(@event.Name);

            if (podName == null)
            {
                return;
            }

            // A Set or Add stores only the name taken from the event name. Field values are not
            // used for the pod.
            if (@event.SubTypeId == EventSubTypeId.Set || @event.SubTypeId == EventSubTypeId.Add)
            {
                SetValue(@event.CaseId, POD_PROPERTY_NAME, podName);
            }
            else if (@event.SubTypeId == EventSubTypeId.Remove)
            {
                // The pod name is passed along with the value name, and the room number is cleared
                // only when this delete reports success.
                if (DeleteValue(@event.CaseId, POD_PROPERTY_NAME, podName))
                {
                    // When Pod is removed, Room number should also be removed.
                    DeleteValue(@event.CaseId, ROOM_NUMBER_PROPERTY_NAME);
                }
            }
        }

        /// <summary>
        /// Returns the text after the last underscore. Example: "Pod_Triage_B" gives "B". "Pod_" or
        /// a name with no underscore gives null, and UpdatePodValue then ignores the pod part of
        /// the event.
        /// </summary>
        private string ExtractPodNameFromEventName(string eventName)
        {
            int lastIndexOfUnderscore = eventName.LastIndexOf('_');

            if (lastIndexOfUnderscore >= 0 && lastIndexOfUnderscore < eventName.Length - 1)
            {
                return eventName.Substring(lastIndexOfUnderscore + 1);
            }

            return null;
        }

        #endregion

        private void SetValue(int localCaseId, string name, string value)
        {
            _caseRepo?.SetCachedValue(localCaseId, name, value);
        }

        /// <summary>
        /// Only a delete that returns true marks the batch as changed. Sets are counted through the
        /// repo's CachedValueChanged event instead.
        /// </summary>
        private bool DeleteValue(int localCaseId, string name, string value = null)
        {
            bool result = CaseRepo.DeleteCachedValue(localCaseId, name, value);

            if (result)
            {
                _valuesChanged = true;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Returns "?" when nothing is cached, unless the caller passes another default.
        /// </summary>
        public string GetValue(int localCaseId, string name, string defaultValue = "?")
        {
            return CaseRepo.GetCachedValue(localCaseId, name) ?? defaultValue;
        }
    }
}
