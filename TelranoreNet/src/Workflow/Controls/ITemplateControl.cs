using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Entities;
using Telranor.eNet.Workflow.Service;
using NLog;
using System.Windows;
using System.Windows.Controls;
using Telranor.eNet.Authorization;

namespace Telranor.eNet.Workflow.Controls
{
}
