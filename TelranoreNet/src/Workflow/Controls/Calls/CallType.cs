/*
 * Lists the call kinds Video, Audio, Ask and OneTimeLinkZoom, with values 0 to 3. Values follow
 * declaration order, so reordering the members changes each member's number.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Timers;
using System.Xml.Serialization;

namespace Telranor.eNet.Workflow.Controls.Calls
{
    public enum CallType
    {
        Video, Audio, Ask, OneTimeLinkZoom
    }
}
