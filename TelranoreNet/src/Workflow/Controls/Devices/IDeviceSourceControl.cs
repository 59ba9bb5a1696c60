/*
 * Defines the contract for a source of device ids. It offers a membership check and the current id
 * list, and raises an event carrying the source itself when its devices change.
 */
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using Telranor.eNet.Authorization;

namespace Telranor.eNet.Workflow.Controls.Devices
{
    public interface IDeviceSourceControl
    {
        bool DeviceExists(int deviceId);
        event Action<IDeviceSourceControl> DevicesChanged;
        List<int> GetDeviceIds();
    }
}
