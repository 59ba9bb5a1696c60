using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.Entities;
using System.Windows;
using Telranor.eNet.Global;
using NLog;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Configuration;
using Telranor.eNet.Workflow.Trip;
using Telranor.eNet.Authorization;
using Telranor.eNet.Global.Accelerometer;
using PubNubMessaging.Core;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Controls;

namespace Telranor.eNet.Workflow.Controls
{
}
