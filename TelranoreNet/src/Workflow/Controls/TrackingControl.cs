using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.Entities;
using System.Windows;
using NLog;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Authorization;

namespace Telranor.eNet.Workflow.Controls
{
}
