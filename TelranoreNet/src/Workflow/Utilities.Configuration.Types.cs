/*
 * Holds workflow configuration options and their defaults: most flags start false, the proxy
 * option starts true, and both lists start empty rather than null.
 */
using System.Collections.Generic;
using static Telranor.Utilities.Time;

namespace Telranor.eNet.Workflow;

public class Settings
{
    public bool Enable { get; set; }
    public bool EnableSettingTemplates { get; set; }
    public List<string> TemplateGuids { get; set; } = new();
    public bool DisplayDebugInfoInWindowTitleBar { get; set; }
    public bool MakeAllCaseControlsVisible { get; set; }

    /// <summary>
    /// Read together with CaseDeleteThresholdUnit; the defaults give a threshold of 7 days.
    /// </summary>
    public int CaseDeleteThreshold { get; set; } = 7;
    public Unit CaseDeleteThresholdUnit { get; set; } = Unit.Days;
    public bool EnablePreviewTemplate { get; set; }
    public List<string> PreviewTemplateRoles { get; set; } = new();
    public bool SuppressNotificationsToLinkedAlarmDevices { get; set; } = false;
    public bool UseMidatraProxySettings { get; set; } = true;
}
