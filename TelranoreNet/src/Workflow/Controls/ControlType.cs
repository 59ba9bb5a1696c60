/*
 * Provides shared types for template-built workflow controls. These are the control kinds, the
 * layout enums for docking and orientation, the numeric input flag and tracking start and stop.
 * ITemplateControl gives a control its case, services, check box group values, device display
 * names and other controls looked up by name. Each enum here starts with Undefined, which is 0.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Workflow.Service.Dtos;
using NLog;
using Newtonsoft.Json;
using System.Windows.Controls;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;

namespace Telranor.eNet.Workflow.Controls
{
    public enum ControlType
    {
        Undefined, Destination, EditBox, RadioButtonGroup,
        CheckBox, Attachment, DateTimePicker, FastEdScore, NihsScore, RaceScore, Team, Metrics, Event,
        Button, StackPanel, DateOfBirth, RadioButton, Weight, DropDown, CustomScore, CaseSummary
    }

    /// <summary>
    /// Inside this namespace, this Dock and the Orientation below take precedence over the WPF
    /// types of the same names that come from the System.Windows.Controls import.
    /// </summary>
    public enum Dock
    {
        Undefined, Bottom, Top, Left, Right
    }

    public enum Orientation
    {
        Undefined, Horizontal, Vertical
    }

    public enum InputType
    {
        Undefined, Numeric
    }

    public enum TrackingAction
    {
        Undefined, Start, Stop
    }

    public interface ITemplateControl
    {
        Case Case { get; }
        AuthService AuthService { get; }
        CaseService CaseService { get; }
        Workflow.Acknowledge.AcknowledgeService AcknowledgeService { get; }
        string GetCheckBoxGroupValue(string checkBoxGroupName);
        string GetDisplayNameByDeviceId(int deviceId);
        /// <summary>
        /// controlType is optional and defaults to ControlType.Undefined.
        /// </summary>
        Control GetControl(string controlName, ControlType controlType = ControlType.Undefined);
    }

    /// <summary>
    /// Handlers of this delegate receive the name of the custom event that was added.
    /// </summary>
    public delegate void OnAddedCustomEventHandler(string eventName);
}
