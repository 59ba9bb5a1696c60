using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Microsoft.AspNet.SignalR.Client;
using NLog;
using PubNubMessaging.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using Telranor.eNet.Video.Services;
using ContractDeviceLocation = Telranor.eNet.Workflow.Service.Dtos.PubNubDeviceLocation;
using ContractDeviceStatus = Telranor.eNet.Workflow.Service.Dtos.PubNubDeviceStatus;
using Telranor.eNet.Authorization;

namespace Telranor.eNet.Workflow.Controls.Devices
{
    /// <summary>
    /// DevicesChanged passes the source itself, so one handler can serve several
    /// IDeviceSourceControl instances.
    /// </summary>
    public interface IDeviceSourceControl
    {
        bool DeviceExists(int deviceId);
        event Action<IDeviceSourceControl> DevicesChanged;
        List<int> GetDeviceIds();
    }
}
