#nullable enable

namespace Telranor.eNet.Workflow.Controls.Event;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Database.Entities;
using Newtonsoft.Json.Linq;
using Service;
using Button = System.Windows.Controls.Button;
using StackPanel = System.Windows.Controls.StackPanel;

/// <summary>
/// Hosts the list of recorded events and an optional add button, and reports unopened events to the
/// parent group's badge.
/// </summary>
public class EventControl : Control
{
    private EventMenu _eventMenu = null!;

    // menu options
    public bool CanAddEvents { get; set; }

    public List<EventMenuItem>? EventMenuItems { get; set; }

    private EventControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
    {
    }

    public static EventControl FromJson(JToken controlToken, TemplateControl templateControl)
    {
        // The order the fields are set is quite important.  See the BaseControl.FromJson for more details.
        return new EventControl(controlToken, templateControl)
        {
            CanAddEvents = controlToken.ParseBool("canAddEvents"),
            EventMenuItems = controlToken.ParseArray("eventMenu", EventMenuItem.FromJson, templateControl),
        };
    }
    
    /// <summary>
    /// Contains the event list and add button.
    /// </summary>
    private StackPanel? _stackPanel { get; set; }

    /// <summary>
    /// Contains each event triggered for this control.
    /// </summary>
    public EventList EventList { get; private set; } = null!;

    /// <summary>
    /// Clicking this button trigger the add event menu to be displayed.
    /// </summary>
    public Button? AddEventButton { get; private set; }

    public override FrameworkElement CreateView(bool isWrapped = false)
    {
        // The menu is built first because both the event list and the add button are created from
        // it.
        _eventMenu = new EventMenu(_templateControl, EventMenuItems);

        EventList = new EventList(_templateControl, _eventMenu);

        // Stack panel is simpler to drill into when debugging than a DockPanel
        _stackPanel = new StackPanel();

        _stackPanel.Children.Add(EventList.CreateView());

        // Without CanAddEvents no add button is created, so AddEventButton stays null and Disable
        // skips it.
        if (CanAddEvents)
        {
            // add event button section
            AddEventButton = _eventMenu.CreateAddEventButton();
            EventList.AddEventButton = AddEventButton; // ok to link these together
            _stackPanel.Children.Add(AddEventButton);
        }


        _stackPanel.MouseEnter += _stackPanel_MouseEnter;
        _stackPanel.GotFocus += _stackPanel_GotFocus;

        return FinalizeView(_stackPanel);
    }

    /// <summary>
    /// Focus or hover only recounts the badge here; no event is marked as opened by this.
    /// </summary>
    private void _stackPanel_GotFocus(object sender, RoutedEventArgs e)
    {
        SetIsUnopened(false);
    }

    private void _stackPanel_MouseEnter(object sender, MouseEventArgs e)
    {
        SetIsUnopened(false);
    }

    public override void Disable()
    {
        if (AddEventButton != null)
        {
            AddEventButton.IsEnabled = false;
        }

        foreach (var eventListItem in EventList.Events)
        {
            eventListItem.Disable();
        }
    }

    /// <summary>
    /// Passing true makes each menu item re-apply its visibility expression before its button can
    /// be shown.
    /// </summary>
    public override void UpdateVisibility()
    {
        base.UpdateVisibility();

        if (EventMenuItems != null)
        {
            foreach (var eventMenuItem in EventMenuItems)
            {
                // we do this because we want anything that allows multiple, or is not added to always to show
                eventMenuItem.UpdateMenuButtonVisibility(true);
            }
        }
    }

    /// <summary>
    /// Returns null when no menu item has this event name, or when the list adds nothing.
    /// </summary>
    public EventListItem? AddEvent(string eventName, List<CustomEventField>? fields, int creatorDeviceId, int? creatorChildDeviceId, bool wasJustCreatedByLocalUser, string? objectId, bool isOpened = false, bool isGroupCollapsed = false)
    {
        var eventMenuItem = _eventMenu.EventNameToMenuItem(eventName);
        if (eventMenuItem == null)
        {
            // No such addEvent menu item
            return null;
        }

        var eventListItem = EventList.AddEvent(eventMenuItem, creatorDeviceId, objectId, isOpened, isGroupCollapsed, ParentGroup);
        eventListItem?.SetFieldValues(fields, _templateControl.GetDisplayNameByDeviceId(creatorDeviceId), _templateControl.GetDisplayNameByDeviceId(creatorChildDeviceId), ParentGroup, isOpened);
        
        // Only events created on this device get the automatic choice. The task is not awaited, so
        // AddEvent returns before the delay ends.
        if (wasJustCreatedByLocalUser)
        {
            // patient requested by dispatch
            _ = AutomaticallySelectSingleDestinationForTrackingEvent(eventListItem);
        }

        return eventListItem;
    }

    /// <summary>
    /// Acts only on the first radio group of the event, only when that group has exactly one
    /// button, and only when that button's OnChecked carries Tracking.
    /// </summary>
    private async Task AutomaticallySelectSingleDestinationForTrackingEvent(EventListItem? eventListItem)
    {
        if(eventListItem?.Controls.FirstOrDefault(c => c.Type == ControlType.RadioButtonGroup) is RadioButtonGroupControl radioButtonGroupControl)
        {
            if (radioButtonGroupControl.RadioButtons.Count == 1)
            {
                // After the one-second wait the code resumes on the captured synchronization
                // context, which is the UI thread only when it was started there.
                await Task.Delay(1000);

                var radioButton = radioButtonGroupControl.RadioButtons.First();
                // set value AND perform OnClick behavior
                if (radioButton.OnChecked?.Tracking != null)
                {
                    radioButton.IsChecked = true;
                    radioButtonGroupControl.RadioButton_OnClicked(radioButton);
                }
            }
        }
    }

    /// <summary>
    /// Updates an existing event matched by name and object id. It never creates one and returns
    /// null when none matches.
    /// </summary>
    public EventListItem? SetEvent(string eventName, List<CustomEventField>? fields, int creatorDeviceId, int? creatorChildDeviceId, string? objectId, bool isOpened)
    {
        var eventListItem = EventList.GetEventListItemFromEventName(eventName, objectId);

        eventListItem?.SetFieldValues(fields, _templateControl.GetDisplayNameByDeviceId(creatorDeviceId), _templateControl.GetDisplayNameByDeviceId(creatorChildDeviceId), ParentGroup, isOpened);
        return eventListItem;
    }

    public void DeleteEvent(string eventName, string? objectId)
    {
        EventList.DeleteEvent(eventName, objectId);
        UpdateBadgeLabel();
    }
    
    /// <summary>
    /// The argument is not stored; the badge is recounted from each event's own opened state.
    /// </summary>
    public override void SetIsUnopened(bool set)
    {
        // If this is called, the event group must already be being displayed.
        // It can be either expanded or not.
        UpdateBadgeLabel();
    }

    /// <summary>
    /// Example: three events, one opened and one created by this device, give a badge of 1. A
    /// hidden control reports 0 so the group badge leaves it out.
    /// </summary>
    private void UpdateBadgeLabel()
    {
        if (IsVisible)
        {
            // create a count of the number of unopened events
            var unopenedCount = EventList.Events.Count(x => !x.IsOpened && !x.IsCreatedByLocalDevice());

            ParentGroup.UpdateBadgeLabel(unopenedCount);
        }
        else
        {
            ParentGroup.UpdateBadgeLabel(0);
        }
    }

    protected override void VisibilityInfoUpdated()
    {
        UpdateBadgeLabel();
    }

    public override void Uninitialize()
    {
        if (_stackPanel != null)
        {
            _stackPanel.MouseEnter -= _stackPanel_MouseEnter;
            _stackPanel.GotFocus -= _stackPanel_GotFocus;
        }
        
        // EventList is still null when CreateView never ran.
        EventList?.Uninitialize();

        if(EventMenuItems != null)
        {
            foreach (var eventMenuItem in EventMenuItems)
            {
                eventMenuItem.Uninitialize();
            }
            // Each item is uninitialized before the list is cleared, so every ShowOnEvent is
            // released once.
            EventMenuItems.Clear();
        }

        base.Uninitialize();
    }
}
