/*
 * Defines the contract for the case list. It has callbacks for opened and deleted cases, opens a
 * case window by server id with a reason and the name of a control to scroll to, fetches a case
 * without its events, and checks whether a chat window is open. Case here is the database entity
 * type, selected by the using alias.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UploadState = Telranor.eNet.Workflow.Database.Entities.UploadState;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;

namespace Telranor.eNet.Workflow
{
    public interface ICaseListControl
    {
        Action<Case> OpenedCase { get; set; }
        Action<Case> DeletedCase { get; set; }
        CaseWindow OpenCase(int serverCaseId, OpenCaseReason reason, string nameOfControlToScrollTo);
        Case GetCaseWithoutEventsByServerId(int serverCaseId);
        bool IsChatWindowOpen(int caseId, string chatControlName);
    }

    /// <summary>
    /// TrackingScreen is 0, and values follow declaration order, so inserting a member shifts every
    /// later value.
    /// </summary>
    public enum OpenCaseReason
    {
        TrackingScreen,
        DashboardCard,
        AcknowledgeRequestTimeOut,
        TripArrived,
        TripEtaUpdated,
        CaseLogDoubleClick,
        OpenCaseButtonClicked,
        CaseLogKeyClick,
        AlertWindow
    }
}
