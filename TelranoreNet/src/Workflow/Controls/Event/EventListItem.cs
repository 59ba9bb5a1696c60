/*
 * Shows one entry of a case's event list as a WPF expander whose header holds a delete control, a
 * title and a timestamp, and whose body holds the menu item's controls. It tracks whether the
 * local user has opened the event and whether its group is collapsed; events from other devices
 * start highlighted and are marked opened in the case service once hovered or focused. It also
 * turns itself into CustomEvent case events for adding, changing the timestamp and removing,
 * bundled with label metrics, tracking and notification events. CreateView must run first, because
 * the handlers, SetFieldValues, Disable and the set and remove conversions use the TimeStamp,
 * delete control and panels it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telranor.eNet.Workflow.Controls.Helpers;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.Wpf;

namespace Telranor.eNet.Workflow.Controls.Event
{
    public class EventListItem
    {
        /// <summary>
        /// Added to the title while collapsed and removed on expand, so both places depend on this
        /// exact text.
        /// </summary>
        private const string TAP_TO_EXPAND_TEXT = " (tap to expand)";
        private readonly TemplateControl _templateControl;
        /// <summary>
        /// Refilled by CreateContent; these controls supply the field values of the Add event and
        /// are scanned for notifications.
        /// </summary>
        public List<Control> Controls { get; set; } = new List<Control>();
        public EventMenuItem EventMenuItem { get; }
        public string ObjectId { get; }
        /// <summary>
        /// True once the local user has seen the event; events from the local device are never
        /// treated as unopened.
        /// </summary>
        public bool IsOpened { get; set; }
        public bool IsGroupCollapsed { get; set; }
        /// <summary>
        /// Set from the creatorDeviceId passed to CreateView and compared with the logged-in device
        /// in IsCreatedByLocalDevice.
        /// </summary>
        public int CreatorDeviceId { get; set; }
        private Group ParentGroup { get; set; }

        public EventListItem(EventMenuItem eventMenuItem, 
            TemplateControl templateControl, string objectId, bool isOpened = false, bool isGroupCollapsed = false, Group parentGroup = null)
        {
            _templateControl = templateControl;
            EventMenuItem = eventMenuItem;
            ObjectId = objectId;
            IsOpened = isOpened;
            IsGroupCollapsed = isGroupCollapsed;
            ParentGroup = parentGroup;
        }

        /// <summary>
        /// Raised with this item after the delete control confirms deletion.
        /// </summary>
        public Action<EventListItem> Deleted;
        public FrameworkElement View { get; private set; }
        public TimeStamp TimeStamp { get; set; }

        /// <summary>
        /// Start and end colours of the fade shown when an unopened event is first viewed.
        /// </summary>
        protected Color ColorFrom = Helper.Get<SolidColorBrush>("NotOpenedEventBrush").Color;
        protected Color ColorTo = Helper.Get<SolidColorBrush>("TextBoxBackgroundBrush").Color;
        private readonly SolidColorBrush _dockPanelColorBrush = Helper.Get<SolidColorBrush>("BorderBrush");
        private readonly SolidColorBrush _expanderContentColorBrush = Helper.Get<SolidColorBrush>("ButtonBackgroundBrush");

        /// <summary>
        /// TimeStamp and the delete control are built before CreateHeader, which adds their views;
        /// HighlightGroup runs last because it needs View and the header panel.
        /// </summary>
        public FrameworkElement CreateView(int creatorDeviceId)
        {
            CreatorDeviceId = creatorDeviceId;
            TimeStamp = new TimeStamp(_templateControl);
            // A local timestamp edit becomes Set events that the template control adds to the
            // case.
            TimeStamp.ChangedLocally += async (utcTime) => { await CreateSetTimeStampEvent(utcTime); };
            _deleteControl = new DeleteControl(_templateControl, EventMenuItem.Text);
            _deleteControl.DeleteConfirmed += () => { Deleted?.Invoke(this); };

            // IsExpanded is set in the initialiser, before the handlers below are attached, so the
            // starting state does not fire Expanded or Collapsed.
            var expander = new System.Windows.Controls.Expander()
            {
                Header = CreateHeader(EventMenuItem, creatorDeviceId),
                Content = CreateContent(EventMenuItem, creatorDeviceId),
                IsExpanded = !IsGroupCollapsed,
                Style = Helper.Get<Style>("DefaultExpanderStyle"),
                Background = Helper.Get<Brush>("ButtonBrush"),
                Foreground = Helper.Get<Brush>("DefaultForegroundBrush"),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(2)
            };
            expander.Expanded += Expander_Expanded;
            expander.Collapsed += Expander_Collapsed;
            expander.MouseEnter += ExpanderOnMouseEnter;
            expander.GotFocus += ExpanderOnGotFocus;
            // Items without controls get no body and no toggle, and the expand and collapse
            // handlers return at once for them.
            if (!EventMenuItem.HasControls)
            {
                Telranor.Wpf.Expander.SetToggleImageVisibility(expander, Visibility.Collapsed); // don't render the "toggle image" (triangle)
            }
            View = expander;

            // Uses IsOpened as CreateContent may have recomputed it.
            if (IsUnopenedEvent())
            {
                HighlightGroup();
            }

            return View;
        }

        private bool IsUnopenedEvent()
        {
            return !IsOpened && !IsCreatedByLocalDevice();
        }

        private void ExpanderOnGotFocus(object sender, RoutedEventArgs e)
        {
            // Marks the item viewed only when it is still unopened and its group reports itself
            // visible to the user.
            if (IsUnopenedEvent() && ParentGroup.IsGroupVisibleForUser())
            {
                ItemIsBeingViewed();
            }
        }

        private void ExpanderOnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsUnopenedEvent() && ParentGroup.IsGroupVisibleForUser())
            {
                ItemIsBeingViewed();
            }
        }

        public bool IsCreatedByLocalDevice()
        {
            return CreatorDeviceId == _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id;
        }

        /// <summary>
        /// Collapsing appends the hint, strips parameters from the title, and stores the new
        /// collapsed state through a Set event that carries the current timestamp.
        /// </summary>
        private async void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (!EventMenuItem.HasControls)
            {
                // Marking the event handled also stops it reaching enclosing elements for items
                // that cannot toggle.
                e.Handled = true;
                return;
            }

            titleTextBlock.Text = ParameterHelper.RemoveParameters(titleTextBlock.Text + TAP_TO_EXPAND_TEXT);
            IsGroupCollapsed = true;
            // Marked handled before the await, while the event is still routing.
            e.Handled = true;
            await _templateControl.CaseService.UpdateGroupCollapsedStateForEvent(ToCaseEvent(Enums.EventSubTypeId.Set, TimeStamp.GetValue()));
        }

        private async void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            if (!EventMenuItem.HasControls)
            {
                e.Handled = true;
                return;
            }
            // Only the hint is removed here; the parameters stripped on collapse are not put back.
            titleTextBlock.Text = titleTextBlock.Text.Replace(TAP_TO_EXPAND_TEXT, "");
            IsGroupCollapsed = false;
            e.Handled = true;
            await _templateControl.CaseService.UpdateGroupCollapsedStateForEvent(ToCaseEvent(Enums.EventSubTypeId.Set, TimeStamp.GetValue()));
        }

        /// <summary>
        /// Fades the header panel, the expander and, if built, the body panel over 0.6 seconds;
        /// each gets a new SolidColorBrush, so the animation changes only that element and not the
        /// shared resource brush.
        /// </summary>
        protected void AnimateBackGroundColor(Color? from, Color? to)
        {
            var colorAnimation = new System.Windows.Media.Animation.ColorAnimation
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(0.6))
            };

            colorAnimation.To = _expanderContentColorBrush.Color;
            dockPanel.Background = new SolidColorBrush(from.GetValueOrDefault());
            dockPanel.Background.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);

            var view = (System.Windows.Controls.Expander)View;
            colorAnimation.To = _expanderContentColorBrush.Color;
            view.Background = new SolidColorBrush(from.GetValueOrDefault());
            view.Background.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);

            if (_expanderContentDockPanel != null)
            {
                colorAnimation.To = _dockPanelColorBrush.Color;
                _expanderContentDockPanel.Background = new SolidColorBrush(from.GetValueOrDefault());
                _expanderContentDockPanel.Background.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation); 
            }
        }

        /// <summary>
        /// Paints header, expander and body with the unopened brush; AnimateBackGroundColor later
        /// replaces these brushes when the item is viewed.
        /// </summary>
        private void HighlightGroup()
        {
	        ((System.Windows.Controls.Expander)View).Background = Helper.Get<SolidColorBrush>("NotOpenedEventBrush");
	        dockPanel.Background = Helper.Get<SolidColorBrush>("NotOpenedEventBrush");
	        if (_expanderContentDockPanel != null)
	        {
		        _expanderContentDockPanel.Background = Helper.Get<SolidColorBrush>("NotOpenedEventBrush");
	        }
        }

        private async System.Threading.Tasks.Task CreateSetTimeStampEvent(DateTime? utcTimeStamp)
        {
            var events = ToSetCaseEvents(utcTimeStamp);
            await _templateControl.AddEventsAsync(events);
        }

        private DockPanel dockPanel { get; set; }
        private TextBlock titleTextBlock { get; set; }
        /// <summary>
        /// All children dock left in the order delete control, title, timestamp; LastChildFill is
        /// false so the timestamp is not stretched, and 25 units stay free on the right.
        /// </summary>
        private FrameworkElement CreateHeader(EventMenuItem menuItem, int creatorDeviceId)
        {
            CreatorDeviceId = creatorDeviceId;
            dockPanel = new DockPanel
            {
                Margin = new Thickness(0, 0, 25, 0),
                LastChildFill = false,
            };

            titleTextBlock = new TextBlock
            {
                Text = IsGroupCollapsed ? ParameterHelper.RemoveParameters(menuItem.Text + TAP_TO_EXPAND_TEXT) : menuItem.Text,
                Style = Helper.Get<Style>("SmallCapsTextBlockStyle"),
                FontSize = 18,
                TextWrapping = TextWrapping.Wrap,
                MinWidth = 100
            };
            DockPanel.SetDock(titleTextBlock, System.Windows.Controls.Dock.Left);

            dockPanel.Children.Add(_deleteControl.CreateView(creatorDeviceId));
            dockPanel.Children.Add(titleTextBlock);
            dockPanel.Children.Add(TimeStamp.CreateView(creatorDeviceId));

            return dockPanel;
        }

        /// <summary>
        /// Runs its work at most once: after IsOpened is set, later hovers and focus return early;
        /// it lowers the group badge, plays the fade and records the opened state.
        /// </summary>
        public void ItemIsBeingViewed()
        {
            if (IsCreatedByLocalDevice() || IsOpened)
            {
                return;
            }
            IsOpened = true;
            ParentGroup?.UpdateBadgeLabel(false);
            AnimateBackGroundColor(ColorFrom, ColorTo);
            SetUnopenedControlOpened();
        }

        /// <summary>
        /// Each control is marked opened by its ObjectId when it has one, otherwise by its name,
        /// and finally the item's own ObjectId is marked.
        /// </summary>
        protected void SetUnopenedControlOpened()
        {
            int caseId = _templateControl.Case.Id;
            foreach (var control in EventMenuItem.GetControls())
            {
                if (!string.IsNullOrEmpty(control.ObjectId))
                {
                    _templateControl.CaseService.SetUnopenedEventIsOpenedByObjectId(caseId, control.ObjectId);
                }
                else
                {
                    _templateControl.CaseService.SetUnopenedEventOpened(caseId, control.Name);
                }
            }
            _templateControl.CaseService.SetUnopenedEventIsOpenedByObjectId(caseId, ObjectId);
        }

        private DeleteControl _deleteControl;
        private DockPanel _expanderContentDockPanel;
        /// <summary>
        /// Controls is cleared first so a repeated call does not duplicate entries; every control
        /// from the menu item is kept in Controls even when its view is null and it is not shown.
        /// </summary>
        private FrameworkElement CreateContent(EventMenuItem menuItem, int creatorDeviceId)
        {
            CreatorDeviceId = creatorDeviceId;
            if (!menuItem.HasControls)
            {
                return null;
            }

            _expanderContentDockPanel = new DockPanel { LastChildFill = false };
            Controls.Clear();
            List<Control> controls = menuItem.GetControls();
            foreach (var control in controls)
            {
                Controls.Add(control);
                control.CustomEventName = EventMenuItem.Name;
                control.ObjectId = ObjectId;
                var view = control.CreateView(false);
                if (view == null)
                    continue;

                control.View = view;

                // Users who are neither the creator nor an admin see the controls read-only.
                if (!_templateControl.IsCreatorOrAdmin(creatorDeviceId))
                {
                    control.Disable();
                }
                if (!IsCreatedByLocalDevice() && !IsOpened && control.CanHighlight())
                {
                    control.IsUnopened = true;
                }

                view.Margin = new Thickness(2);
                DockPanel.SetDock(view, System.Windows.Controls.Dock.Top);
                _expanderContentDockPanel.Children.Add(view);
            }
            // Example: an event from another device, not yet opened, with one highlightable
            // control marks that control unopened, so IsOpened becomes false; for a locally
            // created event IsOpened ends true.
            IsOpened = !controls.Where(x => x.CanHighlight()).Any(x => x.IsUnopened && !IsCreatedByLocalDevice());

            var border = new Border
            {
                Child = _expanderContentDockPanel,
                Padding = new Thickness(2),
                Background = Helper.Get<Brush>("BorderBrush")
            };

            return border;
        }

        /// <summary>
        /// Order is start metrics, the Add event, the add-label event, tracking, then
        /// notifications; an entry is null when the menu item lacks that part.
        /// </summary>
        public List<CaseEvent> ToAddCaseEvents()
        {
            var result = new List<CaseEvent>
            {
                EventMenuItem.StartMetrics?.ToCaseEvent(),
                ToAddCaseEvent(),
                EventMenuItem.AddMetricsLabel?.ToCaseEvent(null, Enums.EventSubTypeId.AddLabel),
                EventMenuItem.Tracking?.ToCaseEvent()
            };

            // A SendNotifications list, when present, replaces the single SendNotification.
            if (EventMenuItem.SendNotifications != null)
                foreach (var sn in EventMenuItem.SendNotifications)
                {
                    result.Add(sn.ToCaseEvent(EventMenuItem.Name, null, null));
                }
            else
            {
                result.Add(EventMenuItem.SendNotification?.ToCaseEvent(EventMenuItem.Name, null, null));
            }

            return result;
        }

        /// <summary>
        /// The Add event is stamped with the current UTC time and carries the value of every
        /// control.
        /// </summary>
        private CustomEvent ToAddCaseEvent()
        {
            var timeStamp = DateTime.UtcNow;
            return ToCaseEvent(Enums.EventSubTypeId.Add, timeStamp, Controls);
        }

        /// <summary>
        /// Builds the Set event, an update-label event whose CreatedTime is the given time or now,
        /// and one notification per relevant entry with a message about the timestamp change and no
        /// acknowledge request.
        /// </summary>
        public List<CaseEvent> ToSetCaseEvents(DateTime? utcTimeStamp)
        {
            var result = new List<CaseEvent> { ToCaseEvent(Enums.EventSubTypeId.Set, utcTimeStamp) };
            var updateLabelCaseEvent = EventMenuItem.AddMetricsLabel?.ToCaseEvent(utcTimeStamp, Enums.EventSubTypeId.UpdateLabel);
            if (updateLabelCaseEvent != null)
            {
                updateLabelCaseEvent.CreatedTime = utcTimeStamp ?? DateTime.UtcNow;
                result.Add(updateLabelCaseEvent);
            }
            var sendNotifications = FindRelevantSendNotifications();
            foreach (var sn in sendNotifications)
            {
                // The null-conditional skips the null entries FindRelevantSendNotifications can
                // return.
                var ce = sn?.ToCaseEvent(EventMenuItem.Name, "'" + EventMenuItem.Text + "' event timestamp was updated.", null);
                if (ce != null)
                {
                    ce.AcknowledgeRequest = null;
                    result.Add(ce);
                }
            }
            return result;
        }

        /// <summary>
        /// Base event shared by add, set and remove: marked as just created locally and not yet
        /// applied, carrying the current opened and collapsed state, with the timestamp stored as a
        /// field.
        /// </summary>
        private CustomEvent ToCaseEvent(Enums.EventSubTypeId subTypeId, DateTime? utcTimeStamp)
        {
            var result = new CustomEvent
            {
                SubTypeId = subTypeId,
                IsAlreadyApplied = false,
                Name = EventMenuItem.Name,
                ObjectId = ObjectId,
                WasJustCreatedByLocalUser = true,
                IsOpened = IsOpened,
                IsGroupCollapsed = IsGroupCollapsed,
                CaseId = _templateControl.Case.Id
            };
            result.AddTimeStampField(utcTimeStamp);
            return result;
        }

        /// <summary>
        /// Adds one field per control, holding that control's GetValue result, and flags the event
        /// as default.
        /// </summary>
        private CustomEvent ToCaseEvent(Enums.EventSubTypeId subTypeId, DateTime? utcTimeStamp, List<Control> controls)
        {
            var result = ToCaseEvent(subTypeId, utcTimeStamp);
            result.IsDefault = true;
            result.WasJustCreatedByLocalUser = true;
            foreach (var c in controls)
            {
                var field = new CustomEventField { FieldName = c.Name };
                field.FieldValues.Add(new CustomEventFieldValue { DecryptedFieldValue = c.GetValue() });
                result.Fields.Add(field);
            }
            return result;
        }

        public List<CaseEvent> ToRemoveCaseEvents(DateTime? utcTimeStamp)
        {
            var result = new List<CaseEvent> { ToCaseEvent(Enums.EventSubTypeId.Remove, utcTimeStamp) };
            // The label event takes the displayed timestamp as its value, while its CreatedTime
            // comes from utcTimeStamp or now.
            var removeLabelCaseEvent = EventMenuItem.AddMetricsLabel?.ToCaseEvent(TimeStamp.GetValue(), Enums.EventSubTypeId.RemoveLabel);
            if (removeLabelCaseEvent != null)
            {
                removeLabelCaseEvent.CreatedTime = utcTimeStamp ?? DateTime.UtcNow;
                result.Add(removeLabelCaseEvent);
            }
            var sendNotifications = FindRelevantSendNotifications();
            foreach (var sn in sendNotifications)
            {
                // Removal notifications carry the event control's name rather than the menu item's
                // name.
                var ce = sn?.ToCaseEvent(_templateControl.GetEventControl()?.Name, "'" + EventMenuItem.Text + "' event was removed.", null);
                if (ce != null)
                {
                    ce.AcknowledgeRequest = null;
                    result.Add(ce);
                }
            }
            return result;
        }

        /// <summary>
        /// Gathers the menu item's notifications plus those of edit boxes, radio groups and each of
        /// their buttons, and check boxes; wherever a list is absent the single notification is
        /// added, so entries may be null.
        /// </summary>
        private List<SendNotification> FindRelevantSendNotifications()
        {
            var result = new List<SendNotification>();
            if (EventMenuItem.SendNotifications != null)
                result.AddRange(EventMenuItem.SendNotifications);
            else
            result.Add(EventMenuItem.SendNotification);
            foreach (var c in Controls)
            {
                if (c is EditBox.EditBoxControl eb && eb.OnChanged != null)
                {
                    if (eb.OnChanged.SendNotifications != null)
                        result.AddRange(eb.OnChanged.SendNotifications);
                    else
                    result.Add(eb.OnChanged.SendNotification);
                }
                if (c is RadioButtonGroupControl rb)
                {
                    if (rb.OnChanged?.SendNotifications != null)
                        result.AddRange(rb.OnChanged.SendNotifications);
                    else
                    result.Add(rb.OnChanged?.SendNotification);
                    foreach (var r in rb.RadioButtons)
                    {
                        if (r.OnChecked?.SendNotifications != null)
                            result.AddRange(r.OnChecked.SendNotifications);
                        else
                    result.Add(r.OnChecked?.SendNotification);
                    }
                }
                if (c is CheckBoxControl cb)
                {
                    if (cb.OnChecked?.SendNotifications != null)
                        result.AddRange(cb.OnChecked.SendNotifications);
                    else
                    result.Add(cb.OnChecked?.SendNotification);
                }
            }
            return result;
        }

        /// <summary>
        /// Applies stored fields: the "TimeStamp" field sets the timestamp with the creator's
        /// names, and any other field is looked up by name through the template control, not
        /// through Controls.
        /// </summary>
        public void SetFieldValues(List<CustomEventField> fields, string creatorDisplayName, string creatorChildDisplayName, Group parentGroup, bool isOpened = false)
        {
            foreach (var field in fields)
            {
                var values = new List<string>();
                field.FieldValues.ForEach(fv => values.Add(fv.DecryptedFieldValue));
                // Fields with no values are skipped, so values[0] below always exists.
                if (values.Count == 0)
                    continue;

                if (field.FieldName == "TimeStamp")
                {
                    // A timestamp that does not parse is ignored and the current value stays.
                    if (DateTime.TryParse(values[0], out var timeStamp))
                    {
                        TimeStamp.SetValue(timeStamp, creatorDisplayName, creatorChildDisplayName);
                    }
                }
                else
                {
                    var control = _templateControl.GetControl(field.FieldName);
                    control?.SetValues(values);
                    if (control == null) continue;
                    control.CustomEventName = EventMenuItem.Name;
                    control.ParentGroup = parentGroup;
                    // A highlightable field from another device, on an item not yet opened, marks
                    // the control unopened, resets IsOpened and repaints the highlight.
                    if (!isOpened && control.CanHighlight(field.FieldName) && !IsCreatedByLocalDevice())
                    {
                        control.IsUnopened = !IsCreatedByLocalDevice();
                        if (control.IsUnopened)
                        {
                            IsOpened = false;
                            HighlightGroup();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Relies on CreateView having built the timestamp and delete control.
        /// </summary>
        public void Disable()
        {
            TimeStamp.Disable();
            _deleteControl.Disable();

            foreach (var c in Controls)
            {
                c.Disable();
            }
        }
    }
}
