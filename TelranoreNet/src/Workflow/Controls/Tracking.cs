/*
 * Reads a tracking instruction from the "tracking" child of a JSON token and turns it into a
 * tracking case event. The action text becomes a TrackingAction, which the private SubTypeId
 * property maps to an event subtype; an undefined action produces no event.
 */
using System;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class Tracking
    {
        #region methods and functions
        public static Tracking FromJson(JToken parent, TemplateControl templateControl)
        {
            // A null parent and a missing "tracking" child both give null.
            JToken jTrackingToken = parent?["tracking"];

            if(jTrackingToken == null)
            {
                return null;
            }

            return new Tracking()
            {
                Action = StringToAction(jTrackingToken.ParseString("action")),
                DeviceId = jTrackingToken.ParseNullableInt("deviceId"),
                EtaControl = jTrackingToken.ParseString("etaControl"),
                EventUpdateInterval = jTrackingToken.ParseNullableInt("eventUpdateInterval"),
                OnArrived = OnArrived.FromJson(jTrackingToken, templateControl)
            };
        }

        private static TrackingAction StringToAction(string actionString)
        {
            // Matching is exact and case-sensitive, so any other text, such as "start", becomes
            // Undefined.
            switch(actionString)
            {
                case "Start":
                    return TrackingAction.Start;
                case "Stop":
                    return TrackingAction.Stop;
                default:
                    return TrackingAction.Undefined;
            }
        }

        public CaseEvent ToCaseEvent()
        {
            if (SubTypeId == EventSubTypeId.Undefined)
            {
                return null;
            }
            // The event carries the destination device, the ETA control name and the update
            // interval as read from JSON.
            return new TrackingEvent()
            {
                TypeId = EventTypeId.Tracking,
                SubTypeId = SubTypeId,
                IsAlreadyApplied = true,
                DestinationDeviceId = DeviceId,
                EtaControlName = EtaControl,
                EtaUpdateInterval = EventUpdateInterval,
                OnArrivedJsonPath = OnArrived?.JsonPath
            };
        }
        #endregion

        #region properties
        public TrackingAction Action { get; set; }
        public int? DeviceId { get; set; }
        public string EtaControl { get; set; }
        public Int32? EventUpdateInterval { get; set; }
        public OnArrived OnArrived { get; set; }
        /// <summary>
        /// Start maps to the Start subtype and Stop to Stop; anything else maps to Undefined, which
        /// ToCaseEvent turns into a null result.
        /// </summary>
        private EventSubTypeId SubTypeId
        {
            get
            {
                switch (Action)
                {
                    case TrackingAction.Start:
                        return EventSubTypeId.Start;
                    case TrackingAction.Stop:
                        return EventSubTypeId.Stop;
                    default:
                        return EventSubTypeId.Undefined;
                }
            }
        }
        #endregion
    }
}
