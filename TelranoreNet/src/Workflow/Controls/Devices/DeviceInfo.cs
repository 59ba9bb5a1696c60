/*
 * Collects the device ids that a workflow step should target, drawing on up to three sources: a
 * source control named in the template, a fixed id, and a keyword that picks an id from the case
 * or from the logged-in account. FromJson builds an instance from a JSON token. The source control
 * is looked up by name on first use and kept once it is found. GetDeviceIds adds each source to a
 * single list in turn and does not remove duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Devices
{
    public class DeviceInfo
    {
        private readonly TemplateControl _templateControl;
        private IDeviceSourceControl _sourceControl;

        public string SourceControlName { get; set; }

        public int? DeviceId { get; set; }

        public string DeviceIdSource { get; set; }

        /// <summary>
        /// Returns null for a null token, so an absent device entry yields no DeviceInfo at all
        /// rather than an empty one.
        /// </summary>
        public static DeviceInfo FromJson(JToken deviceToken, TemplateControl templateControl)
        {
            if (deviceToken == null)
                return null;

            return new DeviceInfo(templateControl)
            {
                SourceControlName = deviceToken.ParseString("sourceControl"),
                DeviceId = deviceToken.ParseNullableInt("deviceId"),
                DeviceIdSource = deviceToken.ParseString("deviceIdSource")
            };
        }

        /// <summary>
        /// Only a control that was actually found gets stored. While the name resolves to nothing,
        /// or to a control that is not an IDeviceSourceControl, every access repeats the lookup.
        /// </summary>
        public IDeviceSourceControl SourceControl => _sourceControl ?? GetSourceControl();

        protected DeviceInfo(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        /// <summary>
        /// The list holds the source control's ids first, then DeviceId, then the keyword's id. For
        /// example, a source giving 4 and 7, a DeviceId of 7 and "Self" with device 9 produce 4, 7,
        /// 7, 9.
        /// </summary>
        public List<int> GetDeviceIds(string acknowledgeRequest)
        {
            var deviceIds = SourceControl?.GetDeviceIds() ?? new List<int>();

            if (DeviceId != null)
                deviceIds.Add(DeviceId.Value);

            // The keyword comparison is case-sensitive. A null or unrecognised DeviceIdSource adds
            // nothing.
            switch (DeviceIdSource)
            {
                case "CaseCreator":
                    deviceIds.Add(_templateControl.Case.CreatedByDeviceId);
                    break;
                case "Self":
                    deviceIds.Add(_templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id);
                    break;
                case "AcknowledgeRequester":
                    // Picks the most recent sent notification whose acknowledge request equals the
                    // argument. If no event matches, no id is added.
                    var caseEvent = _templateControl.Case.Events.LastOrDefault(e => e.TypeId == EventTypeId.Notification && e.SubTypeId == EventSubTypeId.Send && e.AcknowledgeRequest == acknowledgeRequest);
                    var deviceId = caseEvent?.CreatedByDeviceId;
                    if (deviceId != null)
                        deviceIds.Add(deviceId.Value);
                    break;
            }

            return deviceIds;
        }

        /// <summary>
        /// A null template control, or a name that resolves to nothing usable, leaves the field
        /// null.
        /// </summary>
        private IDeviceSourceControl GetSourceControl()
        {
            _sourceControl = _templateControl?.GetControl(SourceControlName) as IDeviceSourceControl;
            return _sourceControl;
        }
    }
}
