/*
 * Builds and runs a case form field that holds a team: devices picked as members, plus
 * one-time-link guests read from the case. The list is seeded from JSON-defined destinations,
 * grown or replaced from team groups, role filters or a destination window, and restored from
 * stored string ids. SetDestinations is the main write path. It diffs the incoming devices against
 * TeamMembers, updates the list's visibility, raises DevicesChanged and may create a set-field
 * event. It then fetches off-call statuses. Chat windows and unread badges are delegated to a
 * ChatManager shared with the member and group chat buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telranor.eNet.GD_WPF;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Controls.Chat;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Telranor.Utilities;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Team
{
    /// <summary>
    /// Team field control, built only through FromJson; CreateView must run before any call that
    /// reaches UpdateTeamMemberListVisibility, because that method reads _teamMemberListBox without
    /// a null check.
    /// </summary>
    public class TeamControl : MultiValueControl, IDeviceSourceControl, IDestinationCallback
    {
        // properties
        public bool CanAddMembers { get; set; }
        public bool CanGroupChat { get; set; }
        // Roles offered in the add team member menu
        public List<SelectMember> SelectMembers { get; set; }
        public List<TeamGroup> TeamGroups { get; set; }
        public OnSentChatMessage OnSentChatMessage { get; set; }
        public OnSentPrivateChatMessage OnSentPrivateChatMessage { get; set; }
        public VisibilityInfo GroupChatButtonVisibility { get; set; }
        public VisibilityInfo AddAndRemoveMemberButtonsVisibility { get; set; }
        public ChatManager ChatManager { get; private set; }

        // nongrid defined properties
        public ObservableCollection<TeamDevice> TeamMembers { get; } = new ObservableCollection<TeamDevice>();
        public ObservableCollection<GuestTeamMember> Guests { get; } = new ObservableCollection<GuestTeamMember>();
        
        /// <summary>
        /// Toggled by Enable; when false, AddTeamGroup leaves the team untouched but still reports
        /// success.
        /// </summary>
        bool _isEnabled = true;

        /// <summary>
        /// Destinations read from the "destinations" JSON key, turned into the initial team in
        /// CreateView and checked in CreateDefaultEvents.
        /// </summary>
        List<Destination> _predefinedDestinations;
        /// <summary>
        /// Snapshot of the members taken by SetValues before it rebuilds the list, so each rebuilt
        /// member with the same Id can get its IsAcknowledged state back.
        /// </summary>
        readonly List<TeamDevice> _storedTeamMembers = new List<TeamDevice>();
        ListBox _teamMemberListBox;
        ListBox _guestListBox;
        Button _addTeamMemberButton;
        Button _groupChatButton;
        /// <summary>
        /// Set on the add button's PreviewMouseUp, which tunnels before the button raises Click on
        /// release, so the menu opens where the user clicked.
        /// </summary>
        private Point _clickPosition;
        private PopupBaseWindow _addTeamMemberMenu;
        /// <summary>
        /// Menu content is built once and kept here, so each new popup window reuses the same
        /// border and buttons.
        /// </summary>
        private FrameworkElement _menuContent;
        private PromptWindow _groupAddModePrompt;

        /// <summary>
        /// Private so that every instance is made through FromJson; the ChatManager gets this
        /// control and the template so it can open chats for team members.
        /// </summary>
        private TeamControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
            ChatManager = new ChatManager(this, templateControl);
        }

        /// <summary>
        /// Reads all settings from the control's JSON; the predefined destinations are stored here
        /// but only resolved to devices when the view is created.
        /// </summary>
        public static TeamControl FromJson(JToken controlToken, TemplateControl templateControl) => new TeamControl(controlToken, templateControl)
        {
            CanAddMembers = controlToken.ParseBool("canAddMembers"),
            CanGroupChat = controlToken.ParseBool("canGroupChat"),
            SelectMembers = controlToken.ParseArray("selectMembers", SelectMember.FromJson, false),
            TeamGroups = controlToken.ParseArray("teamGroups", TeamGroup.FromJson, templateControl, false),
            OnSentChatMessage = OnSentChatMessage.FromJson(controlToken, templateControl),
            OnSentPrivateChatMessage = OnSentPrivateChatMessage.FromJson(controlToken, templateControl),
            _predefinedDestinations = controlToken.ParseArray("destinations", Destination.FromJson, templateControl, false),
            GroupChatButtonVisibility = VisibilityInfo.FromJson(controlToken, templateControl, "groupChatButtonVisibility"),
            AddAndRemoveMemberButtonsVisibility = VisibilityInfo.FromJson(controlToken, templateControl, "addAndRemoveMemberButtonsVisibility")
        };

        /// <summary>
        /// The two list boxes must exist before SetDestinations runs, because SetDestinations sets
        /// the member list's visibility; false means seeding the predefined team creates no
        /// set-field event here.
        /// </summary>
        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            var stackPanel = new StackPanel();

            _teamMemberListBox = CreateDestinationListBox();
            _guestListBox = CreateGuestListBox();

            var buttonGrid = CreateButtonGrid();
            stackPanel.Children.Add(buttonGrid);
            stackPanel.Children.Add(_teamMemberListBox);
            stackPanel.Children.Add(_guestListBox);
            SetDestinations(DestinationsToDevices(_predefinedDestinations), false);
            UpdateOneTimeLinkGuests();
            return FinalizeView(stackPanel);
        }

        /// <summary>
        /// Only a control with predefined destinations asks for a set-field event, passing true
        /// where SetDestinations passes false.
        /// </summary>
        public override async void CreateDefaultEvents()
        {
            if (_predefinedDestinations.Any())
            {
                await CreateSetFieldEventIfRequired(true);
            }
        }

        /// <summary>
        /// Member list bound to TeamMembers through DataContext = this; it starts collapsed and is
        /// shown only once members exist.
        /// </summary>
        private ListBox CreateDestinationListBox()
        {
            var listBox = new ListBox
            {
                Style = Helper.Get<Style>("UnselectableListBoxStyle"),
                Padding = new Thickness(5),
                ItemTemplate = Helper.Get<DataTemplate>("TeamDeviceTemplate"),
                DataContext = this,
                Visibility = Visibility.Collapsed
            };
            listBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TeamMembers"));
            // IgnoreMouseWheelBehavior is attached when GetBehaviors returns a collection;
            // otherwise the list box is used without it.
            System.Windows.Interactivity.Interaction.GetBehaviors(listBox)?.Add(new IgnoreMouseWheelBehavior());
            listBox.PreviewMouseLeftButtonDown += ListBoxOnPreviewMouseLeftButtonDown;
            return listBox;
        }

        private ListBox CreateGuestListBox()
        {
            var listBox = new ListBox
            {
                Style = Helper.Get<Style>("UnselectableListBoxStyle"),
                Padding = new Thickness(5),
                ItemTemplate = Helper.Get<DataTemplate>("GuestTeamMemberTemplate"),
                DataContext = this,
                Visibility = Visibility.Collapsed
            };
            listBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Guests"));
            var behaviors = System.Windows.Interactivity.Interaction.GetBehaviors(listBox);
            behaviors?.Add(new IgnoreMouseWheelBehavior());
            return listBox;
        }

        /// <summary>
        /// Rebuilds Guests from the case's one-time-link guests on each call, dropping null entries
        /// and entries without a SessionId; with no case or no guest list the result is empty and
        /// the guest list collapses.
        /// </summary>
        public void UpdateOneTimeLinkGuests()
        {
            Guests.Clear();
            var oneTimeLinkGuests = _templateControl?.Case?.OneTimeLinkGuests;
            if (oneTimeLinkGuests != null)
            {
                foreach (var guest in oneTimeLinkGuests)
                {
                    if (guest != null && !string.IsNullOrEmpty(guest.SessionId))
                    {
                        Guests.Add(GuestTeamMember.From(guest));
                    }
                }
            }
            // The guest list box is null before CreateView and after Uninitialize, so only the
            // collection is updated then.
            if (_guestListBox != null)
            {
                _guestListBox.Visibility = Guests.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Click on blank list space opens the destination window when adding members is allowed;
        /// click on a member opens a private chat with them.
        /// </summary>
        private void ListBoxOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            if (!(args.OriginalSource is DependencyObject originalSource))
            {
                return;
            }

            // ContainerFromElement returns no ListBoxItem when the click landed outside any item.
            if (!(ItemsControl.ContainerFromElement(sender as ListBox, originalSource) is ListBoxItem listboxitem))
            {
                // user clicked white space
                if (AddAndRemoveMemberButtonsVisibility?.IsVisible(true) == true || CanAddMembers)
                {
                    ShowDestinationWindow();
                }
                return;
            }
                        
            // user clicked on item
            if (!(listboxitem.DataContext is TeamDevice model))
            {
                return;
            }

            // The logged-in account's own device is listed but never opens a private chat with
            // itself.
            if (model.Id == _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id)
            {
                return;
            }

            ShowChatWindow(true, model);
        }

        /// <summary>
        /// Two equal star columns; group chat goes in column 0 and add-member in column 1, and a
        /// lone button spans both columns so it fills the width.
        /// </summary>
        private Grid CreateButtonGrid()
        {
            var buttonGrid = new Grid { Margin = new Thickness(2) };
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });

            // A button is shown when its visibility rule says visible (defaulting to true) or when
            // the matching JSON flag is set.
            var showGroupChatButton = GroupChatButtonVisibility?.IsVisible(true) == true || CanGroupChat;
            var showAddUserButton = AddAndRemoveMemberButtonsVisibility?.IsVisible(true) == true || CanAddMembers;
            
            // 00 - team chat button
            if (showGroupChatButton == true)
            {
                _groupChatButton = CreateGroupChatButton();
                if (showAddUserButton == false)
                {
                    Grid.SetColumnSpan(_groupChatButton, 2);
                }
                buttonGrid.Children.Add(_groupChatButton);
            }

            // 01 - team member add button
            if (showAddUserButton == true)
            {
                _addTeamMemberButton = CreateAddTeamMemberButton();
                if (showGroupChatButton == false)
                {
                    Grid.SetColumnSpan(_addTeamMemberButton, 2);
                }
                else
                {
                    Grid.SetColumn(_addTeamMemberButton, 1);
                }
                buttonGrid.Children.Add(_addTeamMemberButton);
            }
            return buttonGrid;
        }

        /// <summary>
        /// The badge is handed to ChatManager so group chat unread counts can be shown on this
        /// button.
        /// </summary>
        private Button CreateGroupChatButton()
        {
            var chatBadge = new ChatBadge();
            ChatManager.GroupChatBadge = chatBadge;
            var label = new TextBlock
            {
                Text = "Group Chat",
                Style = Helper.Get<Style>("ButtonTextBlockStyle"),
                Margin = new Thickness(5, 0, 0, 0)
            };

            var stackPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };

            stackPanel.Children.Add(chatBadge);
            stackPanel.Children.Add(label);

            var button = new Button { Content = stackPanel, Style = Helper.Get<Style>("CaseContentButtonStyle") };

            button.Click += CreateGroupChatButtonClick;

            return button;
        }

        private void CreateGroupChatButtonClick(object sender, RoutedEventArgs e)
        {
            ShowChatWindow(false, null);
        }

        private Button CreateAddTeamMemberButton()
        {
            var button = Helper.CreateButton("Add Team Member", "add_user_gray_64x64.png", "CaseButtonStyle");
            button.Click += ShowAddTeamMemberMenuClick;
            button.PreviewMouseUp += OnPreviewMouseUp;
            return button;
        }

        /// <summary>
        /// Acts as a toggle: opens a fresh popup when none is open and closes the open one
        /// otherwise.
        /// </summary>
        private void ShowAddTeamMemberMenuClick(object sender, RoutedEventArgs e)
        {
            if (_addTeamMemberMenu == null || _addTeamMemberMenu.IsClosed)
            {
                _addTeamMemberMenu = new PopupBaseWindow
                {
                    Owner = _templateControl.CaseWindow,
                    OpenUpwards = true,
                    Position = _clickPosition,
                    Content = _menuContent ?? CreateMenuContent(),
                    Background = System.Windows.Media.Brushes.Transparent
                };

                _addTeamMemberMenu.Loaded += AddTeamMemberMenu_Loaded;
                _addTeamMemberMenu.Show();
            }
            else
            {
                _addTeamMemberMenu.Close();
            }
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            _clickPosition = _templateControl.CaseWindow.GetClickPosition(args);
        }

        /// <summary>
        /// The menu opens upwards from the click point, so a tall menu near the top of the screen
        /// is clamped to a Top of 0.
        /// </summary>
        public void AddTeamMemberMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (_addTeamMemberMenu.Top < 0)
            {
                _addTeamMemberMenu.Top = 0;
            }
        }

        /// <summary>
        /// Menu order is team groups, then role-filtered selections, then an unfiltered Other, then
        /// Cancel. Each action closes the menu after it runs. Because the result is cached,
        /// TeamGroups or SelectMembers changed after the first build are not reflected.
        /// </summary>
        private FrameworkElement CreateMenuContent()
        {
            var stackPanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Stretch, MinWidth = 300 };

            foreach (var teamGroup in TeamGroups)
            {
                var button = Helper.CreateButton(teamGroup.Name, style: "CaseButtonStyle");
                button.Click += (sender, args) =>
                {
                    AddTeamGroup(teamGroup);
                    _addTeamMemberMenu.Close();
                };
                stackPanel.Children.Add(button);
            }

            foreach (var selectMember in SelectMembers)
            {
                var button = Helper.CreateButton(selectMember.Text, style: "CaseButtonStyle");
                button.Click += (sender, args) =>
                {
                    ShowDestinationWindow(selectMember.Role);
                    _addTeamMemberMenu.Close();
                };
                stackPanel.Children.Add(button);
            }

            var otherButton = Helper.CreateButton("Other", style: "CaseButtonStyle");
            otherButton.Click += (sender, args) =>
            {
                ShowDestinationWindow();
                _addTeamMemberMenu.Close();
            };
            stackPanel.Children.Add(otherButton);

            var cancelButton = Helper.CreateButton("Cancel", style: "CaseButtonStyle");
            // Cancel only closes the menu.
            cancelButton.Click += (sender, args) => _addTeamMemberMenu?.Close();
            stackPanel.Children.Add(cancelButton);

            var border = new Border
            {
                BorderThickness = new Thickness(5),
                BorderBrush = Helper.Get<Brush>("BackgroundBrush"),
                CornerRadius = new CornerRadius(5),
                Child = stackPanel
            };
            _menuContent = border;
            return border;
        }

        /// <summary>
        /// Disables the add button and blocks team group additions. Clicks on the member list and
        /// the group chat button are not affected.
        /// </summary>
        public override void Enable(bool enable = true)
        {
            _isEnabled = enable;
            if (_addTeamMemberButton != null)
            {
                _addTeamMemberButton.IsEnabled = enable;
            }
        }
        
        /// <summary>
        /// Returns true when the group was applied or the control is disabled; in Ask mode it
        /// returns the prompt's result. An explicit addMode overrides the group's own mode.
        /// </summary>
        private bool AddTeamGroup(TeamGroup teamGroup, AddMode? addMode = null)
        {
            if (!_isEnabled)
            {
                return true;
            }

            if (addMode == null)
            {
                addMode = teamGroup.AddMode;
            }

            var teamGroupDevices = DestinationsToDevices(teamGroup.Destinations);

            // An empty team has nothing to keep, so Ask and Append behave like Replace and no
            // prompt is shown.
            if (addMode == AddMode.Replace || TeamMembers.Count == 0)
            {
                SetDestinations(teamGroupDevices);
            }
            else if (addMode == AddMode.Ask)
            {
                return ShowGroupAddModePrompt(teamGroupDevices);
            }
            else // Append
            {
                AppendDestinations(teamGroupDevices);
            }
            return true;
        }

        /// <summary>
        /// Keeps existing TeamDevice objects and appends only unknown Ids. For example, team [1,2]
        /// plus group [2,3] gives [1,2,3]. The caller's list is modified by RemoveAll.
        /// </summary>
        private void AppendDestinations(List<Device> devices)
        {
            var existingTeamDevices = new List<Device>(TeamMembers);

            // Skip devices that are already team members.
            devices.RemoveAll(d => existingTeamDevices.Any(ed => ed.Id == d.Id));

            var newTeamDevices = new List<TeamDevice>();
            foreach (var device in devices)
            {
                newTeamDevices.Add(DeviceToTeamDevice(device));
            }

            existingTeamDevices.AddRange(newTeamDevices);
            
            SetDestinations(existingTeamDevices);
        }

        /// <summary>
        /// Current members are passed so the window can show them; this control is passed as the
        /// callback. Nothing happens when the template has no message list control.
        /// </summary>
        private void ShowDestinationWindow(string roleFilter = null)
        {
            _templateControl.MessageListControl?.ShowDestinationWindow(TeamMembers.ToList<Device>(), this, roleFilter, true);
        }

        /// <summary>
        /// Resolves destinations in order, without duplicates. A destination is skipped only when
        /// its visibility rule returns false. Each visible role adds its devices, and then the
        /// destination's own DeviceId is added if it resolves. For example, role devices [1,2] plus
        /// DeviceId 2 gives [1,2].
        /// </summary>
        private List<Device> DestinationsToDevices(List<Destination> destinations)
        {
            var devices = new List<Device>();
            foreach (var destination in destinations)
            {
                if (destination.VisibilityInfo?.IsVisible(true) == false)
                {
                    continue;
                }
                foreach (var role in destination.Roles)
                {
                    if (!role.IsVisible)
                    {
                        continue;
                    }
                    var roleDevices = _templateControl.GetDevicesByRole(role.Type);
                    foreach (var roleDevice in roleDevices)
                    {
                        if (!devices.Contains(roleDevice))
                        {
                            devices.Add(roleDevice);
                        }
                    }
                }

                var device = _templateControl.GetDeviceById(destination.DeviceId);
                if (device != null && !devices.Contains(device))
                {
                    devices.Add(device);
                }
            }
            return devices;
        }

        /// <summary>
        /// Yes keeps current members and adds the group's new Ids, No replaces the team with the
        /// group, and Cancel changes nothing. The method returns true only for Yes or No.
        /// </summary>
        private bool ShowGroupAddModePrompt(List<Device> teamGroupDevices)
        {
            _groupAddModePrompt = new PromptWindow
            {
                Owner = _templateControl.CaseWindow,
                Title = "Add team group members",
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png",
                Text = "Keep existing team members?",
                ShowYesButton = true,
                ShowNoButton = true,
                ShowCancelButton = true
            };

            _groupAddModePrompt.YesButtonClicked += (sender, args) =>
            {
                var devices = TeamMembers.ToList<Device>();
                foreach (Device teamDevice in teamGroupDevices)
                {
                    if (devices.All(d => d.Id != teamDevice.Id))
                    {
                        devices.Add(teamDevice);
                    }
                }
                _groupAddModePrompt.DialogResult = true;
                SetDestinations(devices);
            };
            _groupAddModePrompt.NoButtonClicked += (sender, args) =>
            {
                SetDestinations(teamGroupDevices);
                _groupAddModePrompt.DialogResult = true;
            };
            _groupAddModePrompt.CancelButtonClicked += (sender, args) => _groupAddModePrompt.DialogResult = false;
            return _groupAddModePrompt.ShowDialog() == true;
        }

        /// <summary>
        /// Field value is the member device Ids as strings, in list order.
        /// </summary>
        protected override List<string> GetValues()
        {
            return TeamMembers.Select(d => d.Id.ToString()).ToList();
        }

        /// <summary>
        /// Restores the team from stored ids. Ids that no longer resolve to a device are dropped,
        /// and acknowledgement states survive the rebuild. Unlike the public SetDestinations, this
        /// path never creates a set-field event.
        /// </summary>
        public override void SetValues(List<string> values)
        {
            base.SetValues(values);

            StoreTeamMemberProperties();

            // Members are recreated from scratch here, so unread counts are initialised again
            // through DeviceToTeamDevice.
            TeamMembers.Clear();
            foreach (var value in Conversion.StringsToIntegers(values))
            {
                var device = _templateControl.GetDeviceById(value);
                if (device != null)
                {
                    TeamMembers.Add(DeviceToTeamDevice(device));
                }
            }

            RestoreTeamMemberProperties();

            UpdateTeamMemberListVisibility();

            DevicesChanged?.Invoke(this);

            UpdateTeamMemberStatuses();
        }

        private void StoreTeamMemberProperties()
        {
            _storedTeamMembers.Clear();
            foreach (var teamMember in TeamMembers)
            {
                _storedTeamMembers.Add(teamMember);
            }
        }

        private void RestoreTeamMemberProperties()
        {
            foreach (var teamMember in TeamMembers)
            {
                var foundTeamMember = _storedTeamMembers.FirstOrDefault(stm => stm.Id == teamMember.Id);
                if (foundTeamMember != null)
                {
                    teamMember.IsAcknowledged = foundTeamMember.IsAcknowledged;
                }
            }
        }

        /// <summary>
        /// Every member except the logged-in account's device shows a chat badge, and its unread
        /// count is filled in by ChatManager as it is created.
        /// </summary>
        private TeamDevice DeviceToTeamDevice(Device device)
        {
            var teamDevice = TeamDevice.From(device);
            teamDevice.HasChatBadge = teamDevice.Id != _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id;
            ChatManager.UpdateUnreadMessageCount(true, teamDevice);
            return teamDevice;
        }

        /// <summary>
        /// Fire-and-forget refresh. A member removed while the request runs is simply not found and
        /// skipped, and a null reply leaves all statuses unchanged.
        /// </summary>
        private async void UpdateTeamMemberStatuses()
        {
            var teamMemberIds = TeamMembers.Select(tm => tm.Id).ToList();
            var deviceStatuses = await _templateControl.CaseService.GetDeviceAlertsStatus(teamMemberIds);
            if (deviceStatuses == null)
            {
                return;
            }
            foreach (var deviceStatus in deviceStatuses)
            {
                var teamMember = TeamMembers.FirstOrDefault(tm => tm.Id == deviceStatus.DeviceId);
                if (teamMember != null)
                {
                    // Off call means alerts are disabled for that device.
                    teamMember.IsOffCall = !deviceStatus.AreAlertsEnabled;
                }
            }
        }

        public void UpdateViewStatuses(List<CaseViewStatus> viewStatuses)
        {
        }

        /// <summary>
        /// Members without a matching state, or every member when states is null, keep their
        /// current acknowledgement.
        /// </summary>
        public void UpdateAcknowledgeStates(List<Acknowledge.AcknowledgeState> states)
        {
            foreach (var teamMember in TeamMembers)
            {
                var state = states?.FirstOrDefault(s => s.DeviceId == teamMember.Id);
                if (state != null)
                {
                    teamMember.IsAcknowledged = state.IsAcknowledged;
                }
            }
        }

        // IDeviceSourceControl
        public event Action<IDeviceSourceControl> DevicesChanged;
        public System.Windows.Window Window => _templateControl.CaseWindow;
        /// <summary>
        /// A control whose case window is missing counts as closed.
        /// </summary>
        public bool IsClosed => _templateControl.CaseWindow?.IsClosed ?? true;

        /// <summary>
        /// Public entry point, for example from the destination window callback; it always asks for
        /// a set-field event after the change.
        /// </summary>
        public void SetDestinations(List<Device> devices) => SetDestinations(devices, true);

        /// <summary>
        /// Diffs instead of clearing, so members present before and after keep their TeamDevice
        /// object and its acknowledgement and badge state. For example, team [1,2] and devices
        /// [2,3] removes 1, keeps 2 and adds 3. The passed list is emptied of matched devices.
        /// </summary>
        private async void SetDestinations(List<Device> devices, bool createSetFieldEventIfRequired)
        {
            // Walks backwards so removing an item does not shift the indices still to be visited.
            for (int x = TeamMembers.Count - 1; x >= 0; x--)
            {
                var teamDevice = TeamMembers[x];
                var device = devices.FirstOrDefault(d => d.Id == teamDevice.Id);
                if (device == null)
                {
                    TeamMembers.Remove(teamDevice);
                }
                else
                {
                    devices.Remove(device);
                }
            }
            foreach (var device in devices)
            {
                TeamMembers.Add(DeviceToTeamDevice(device));
            }
            UpdateTeamMemberListVisibility();
            // Listeners are notified before the set-field event is awaited and before statuses are
            // fetched.
            DevicesChanged?.Invoke(this);
            if (createSetFieldEventIfRequired)
            {
                await CreateSetFieldEventIfRequired(false);
            }
            UpdateTeamMemberStatuses();
        }

        private void UpdateTeamMemberListVisibility()
        {
            _teamMemberListBox.Visibility = TeamMembers.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on the UI dispatcher at Loaded priority so the containers exist. The badge is set
        /// from the listed member's own UnreadMessageCount; only the sender's Id is used, for
        /// matching.
        /// </summary>
        public void UpdateUnreadMessageCount(TeamDevice senderTeamDevice)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // update the team badge
                    if (_teamMemberListBox != null && _teamMemberListBox.Items.Count > 0)
                    {
                        foreach (var item in _teamMemberListBox.Items)
                        {
                            var teamDevice = item as TeamDevice;

                            if (teamDevice == null)
                            {
                                continue;
                            }

                            if (teamDevice.Id == senderTeamDevice.Id)
                            {
                                // Returns null for an item without a generated container, in which
                                // case no badge is updated.
                                var listBoxItem = _teamMemberListBox.ItemContainerGenerator.ContainerFromItem(item);
                                if (listBoxItem != null)
                                {
                                    var badge = listBoxItem.FindVisualChild<ChatBadge>();
                                    if (badge != null)
                                    {
                                        badge.UnreadMessageCount = teamDevice.UnreadMessageCount;
                                    }
                                }
                            }
                        }
                    }
                }),
                System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// These chat members pass straight through to ChatManager, which owns the chat windows.
        /// </summary>
        public bool IsChatWindowOpen(string chatControlName)
        {
            return ChatManager.IsChatWindowOpen(chatControlName);
        }

        public void ShowChatWindow(bool isPrivate, Device sender)
        {
            ChatManager.ShowChatWindow(isPrivate, sender);
        }

        public void ShowChatWindow(string chatControlName)
        {
            ChatManager.ShowChatWindow(chatControlName);
        }

        public void UpdateChatEvent(Database.Entities.CaseEvent @event)
        {
            ChatManager.UpdateChatMessageEvent(@event);
        }

        #region IDeviceSourceControl

        /// <summary>
        /// Ids in the same order as GetValues, but as integers.
        /// </summary>
        public List<int> GetDeviceIds()
        {
            return TeamMembers.Select(tm => tm.Id).ToList();
        }

        public bool DeviceExists(int deviceId)
        {
            return TeamMembers.Any(tm => tm.Id == deviceId);
        }

        #endregion IDeviceSourceControl

        /// <summary>
        /// An unknown team name is reported as success with no change; otherwise the request's
        /// AddMode is used, or the group's own mode when it is null.
        /// </summary>
        public bool Add(SelectTeam selectTeam)
        {
            var teamGroup = TeamGroups.FirstOrDefault(tg => tg.Name == selectTeam.TeamName);
            if (teamGroup == null)
            {
                return true;
            }
            return AddTeamGroup(teamGroup, selectTeam.AddMode);
        }

        #region cleanup

        /// <summary>
        /// Clears members and closes chats, then unhooks bindings and handlers and drops the view
        /// references before the base cleanup runs last.
        /// </summary>
        public override void Uninitialize()
        {
            TeamMembers.Clear();
            ChatManager.CloseChatWindows();

            if (_teamMemberListBox != null)
            {
                BindingOperations.ClearBinding(_teamMemberListBox, ItemsControl.ItemsSourceProperty);
                _teamMemberListBox.PreviewMouseLeftButtonDown -= ListBoxOnPreviewMouseLeftButtonDown;
                _teamMemberListBox = null;
            }

            if (_guestListBox != null)
            {
                BindingOperations.ClearBinding(_guestListBox, ItemsControl.ItemsSourceProperty);
                _guestListBox = null;
            }
            Guests.Clear();

            if (_addTeamMemberButton != null)
            {
                _addTeamMemberButton.Click -= ShowAddTeamMemberMenuClick;
                _addTeamMemberButton.PreviewMouseUp -= OnPreviewMouseUp;
                _addTeamMemberButton = null;
            }

            if (_groupChatButton != null)
            {
                _groupChatButton.Click -= CreateGroupChatButtonClick;
                _groupChatButton = null;
            }

            // The popup itself is not closed here; only its Loaded handler is removed and the
            // reference dropped.
            if (_addTeamMemberMenu != null)
            {
                _addTeamMemberMenu.Loaded -= AddTeamMemberMenu_Loaded;
                _addTeamMemberMenu = null;
            }

            // Clearing the cached menu's children releases the buttons whose click lambdas capture
            // this control.
            if (_menuContent is Border border)
            {
                if (border.Child is StackPanel stackPanel)
                {
                    stackPanel.Children.Clear();
                }
                _menuContent = null;
            }

            base.Uninitialize();
        }
        #endregion cleanup
    }
}
