/*
 * Defines the contract for the case service. It opens a case window from a template GUID, with a
 * revision and start arguments that are both optional and default to null. It downloads templates
 * to update the template menu, reads and sets per-device alert status, and exposes callbacks for
 * connection and reconnection.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telranor.eNet.Workflow.Service.Dtos;
using System;
using Telranor.eNet.Workflow.Entities;
using Telranor.eNet.Workflow.Controls.Metrics;
using ContractCase = Telranor.eNet.Workflow.Service.Dtos.Case;
using System.Windows;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Authorization;
using CaseDirection = Telranor.eNet.Workflow.Database.Entities.CaseDirection;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using NLog;
using Newtonsoft.Json;
using DeviceStatus = Telranor.eNet.Workflow.Service.Dtos.DeviceStatus;
using TemplateInfo = Telranor.eNet.Workflow.Service.Dtos.TemplateInfo;

namespace Telranor.eNet.Workflow
{
    public interface ICaseService
    {
        CaseWindow ShowCaseWindow(string caseTemplateGuid, int? caseTemplateRevision = null, string startArguments = null);
        Task DownloadAndUpdateTemplateMenu(IEnumerable<TemplateInfo> configTemplates, bool force);
        /// <summary>
        /// Both alert methods return a list of DeviceStatus. deviceIds defaults to null, and
        /// SetDeviceAlertsStatus defaults deviceId to 0, nextAlertStatusChange to null and
        /// untilNextSchedule to false.
        /// </summary>
        Task<List<DeviceStatus>> GetDeviceAlertsStatus(List<int> deviceIds = null);
        Task<List<DeviceStatus>> SetDeviceAlertsStatus(bool areAlertsEnabled, int deviceId = 0, DateTime? nextAlertStatusChange = null,
            bool untilNextSchedule = false);
        Action CaseServiceConnected { get; set; }
        Action CaseServiceReconnected { get; set; }
    }
}
