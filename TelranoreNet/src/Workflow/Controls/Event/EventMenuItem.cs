/*
 * Holds one entry of an event menu as read from a JSON token, and decides whether the entry's menu
 * button shows. FromJson fills the settings from the token, and the token itself is kept so
 * GetControls can parse the entry's child controls when they are needed.
 * UpdateMenuButtonVisibility reads IsAdded, AllowMultiple, ShowOnEvent and VisibilityInfo to show
 * or collapse MenuButton, which is assigned from outside.
 */
namespace Telranor.eNet.Workflow.Controls.Event;

using System.Collections.Generic;
using System.Windows;
using Controls.Expressions;
using Controls.Metrics;
using Newtonsoft.Json.Linq;
using Service;
using Button = System.Windows.Controls.Button;

public class EventMenuItem
{
    private readonly JToken _eventToken;
    private readonly TemplateControl _templateControl;

    public string? Name { get; set; }

    public string? Text { get; set; }

    public int ImageId { get; set; }
    
    public VisibilityInfo? VisibilityInfo { get; set; }

    public AddMetricsLabel? AddMetricsLabel { get; set; }
    
    public StartMetrics? StartMetrics { get; set; }

    public SendNotification? SendNotification { get; set; }

    public List<SendNotification>? SendNotifications { get; set; }

    public Tracking? Tracking { get; set; }

    public ShowOnEvent? ShowOnEvent { get; set; }

    public bool AllowMultiple { get; set; }

    /// <summary>
    /// True when the token has a "controls" key; the key's contents are not parsed to decide this.
    /// </summary>
    public bool HasControls { get; set; }

    public bool IsAdded { get; set; }

    public Button? MenuButton { get; set; }

    public static EventMenuItem FromJson(JToken eventToken, TemplateControl templateControl)
    {
        return new EventMenuItem(eventToken, templateControl)
        {
            // Order is important here.  See BaseControl.FromJson for more details.
            Name = eventToken.ParseString("name"),
            Text = eventToken.ParseString("text"),
            ImageId = eventToken.ParseInt("imageId"),
            VisibilityInfo = VisibilityInfo.FromJson(eventToken, templateControl, "visibility"),
            AddMetricsLabel = AddMetricsLabel.FromJson(eventToken),
            StartMetrics = StartMetrics.FromJson(eventToken),
            SendNotification = SendNotification.FromJson(eventToken, templateControl),
            SendNotifications = eventToken.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl, true),
            Tracking = Tracking.FromJson(eventToken, templateControl),
            ShowOnEvent = ShowOnEvent.FromJson(eventToken, templateControl),
            HasControls = eventToken["controls"] != null,
            AllowMultiple = eventToken.ParseBool("allowMultiple"),
        };
    }

    private EventMenuItem(JToken eventToken, TemplateControl templateControl)
    {
        _eventToken = eventToken;
        _templateControl = templateControl;
    }
    
    /// <summary>
    /// Parses the "controls" array from the stored token again on every call.
    /// </summary>
    public List<Control> GetControls()
    {
        return _eventToken.ParseArray("controls", Control.FromJson, _templateControl);
    }
    
    /// <summary>
    /// Checks run in order and the first match wins. A single-use item already added is collapsed,
    /// as is one whose ShowOnEvent event has not occurred. Otherwise applyVisibility re-evaluates
    /// VisibilityInfo first, and the button is shown only when there is no VisibilityInfo or it
    /// reports visible. When it reports hidden, the button's current visibility is left as it is.
    /// </summary>
    public void UpdateMenuButtonVisibility(bool applyVisibility = false)
    {
        if (MenuButton == null)
        {
            return;
        }
        
        if (!AllowMultiple && IsAdded)
        {
            MenuButton.Visibility = Visibility.Collapsed;
            return;
        }
        
        if (ShowOnEvent is {HasEventOccured: false})
        {
            MenuButton.Visibility = Visibility.Collapsed;
            return;
        }
        
        if (VisibilityInfo != null && applyVisibility)
        {
            VisibilityInfo.ReApply();
        }

        if (VisibilityInfo is null or {_IsVisible: true})
        {
            MenuButton.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Releases only ShowOnEvent; MenuButton and the other settings are left as they are.
    /// </summary>
    public void Uninitialize()
    {
        ShowOnEvent?.Uninitialize();
    }
}
