/*
 * Turns one recipient entry from a template's JSON into a list of device ids. FromJson reads a
 * fixed device id, an optional visibility rule, a list of roles and a source name. ToDeviceIds
 * then combines three things, with duplicates removed: the fixed id, the devices the template
 * control returns for each visible role, and the devices named by the source. The source is either
 * one of two keywords, read from the current case or the logged-in account, or the name of another
 * control on the template that can list devices. The source control that is found is cached for
 * later calls.
 */
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class Destination
    {
        private readonly TemplateControl _templateControl;
        private IDeviceSourceControl _sourceControl;

        public int DeviceId { get; set; }

        public VisibilityInfo VisibilityInfo { get; set; }

        public List<Role> Roles { get; set; }

        public string Source { get; set; }

        public Destination(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public static Destination FromJson(JToken destinationToken, TemplateControl templateControl)
        {
            return new Destination(templateControl)
            {
                DeviceId = destinationToken.ParseInt("deviceId"),
                VisibilityInfo = VisibilityInfo.FromJson(destinationToken, templateControl, "visibility"),
                Roles = destinationToken.ParseArray("roles", token => Role.FromJson(token, templateControl)),
                Source = destinationToken.ParseString("source")
            };
        }

        /// <summary>
        /// Flattens several destinations into one id list, so an id reached through more than one
        /// destination appears once.
        /// </summary>
        public static List<int> ToDeviceIds(List<Destination> destinations)
        {
            List<int> deviceIds = new List<int>();
            foreach (Destination d in destinations)
            {
                List<int> tmp = d.ToDeviceIds();
                if (tmp.Count > 0)
                {
                    deviceIds.AddRange(tmp);
                }
            }

            return deviceIds.Distinct().ToList();
        }

        public List<int> ToDeviceIds()
        {
            List<int> deviceIds = new List<int>();

            // A visibility rule that evaluates to false hides the whole destination and returns an
            // empty list. A missing rule counts as visible, because null compared with false is
            // not equal.
            if (VisibilityInfo?.IsVisible(true) == false)
            {
                return deviceIds;
            }

            // Zero is treated as no fixed device and is skipped.
            if ( DeviceId != 0 )
            {
                deviceIds.Add(DeviceId);
            }
            AppendRoleDeviceIds(deviceIds);

            //If the Destination has a source, list the deviceIds for that control
            AppendSourceDeviceIds(deviceIds);

            return deviceIds.Distinct().ToList();
        }

        private void AppendRoleDeviceIds(List<int> deviceIds)
        {

            // Roles is iterated without a null check, so it must be set; FromJson fills it from
            // the roles array.
            foreach (var role in Roles)
            {
                if (!role.IsVisible)
                {
                    //Role is not visible. Skip
                    continue;
                }

                var roleDevices = _templateControl.GetDevicesByRole(role.Type);
                foreach (Device d in roleDevices)
                {
                    deviceIds.Add(d.Id);
                }
            }
        }

        private IDeviceSourceControl GetSourceControl(string controlName)
        {
            // The ??= caches only a control that was found; when the lookup yields null or a
            // control that cannot list devices, the next call searches again. The cache ignores
            // the name, so a change to Source after a successful lookup keeps returning the first
            // control.
            return _sourceControl ??= _templateControl?.GetControl(controlName, ControlType.Undefined) as IDeviceSourceControl;
        }


        private void AppendSourceDeviceIds(List<int> deviceIds)
        {
            // Example: Source "CaseCreator" adds the case creator's device id and stops. A name
            // that matches no device-listing control adds nothing, because the null result is
            // skipped.
            switch (Source)
            {
                case "CaseCreator":
                    deviceIds.Add(_templateControl.Case.CreatedByDeviceId);
                    return;
                case "Self":
                    deviceIds.Add(_templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id);
                    return;
                default:
                    var deviceIdSourceControl = GetSourceControl(Source);
                    List<int> ids = deviceIdSourceControl?.GetDeviceIds();
                    if (ids != null)
                    {
                        deviceIds.AddRange(ids);
                    }
                    break;
            }


           
        }
    }
}
