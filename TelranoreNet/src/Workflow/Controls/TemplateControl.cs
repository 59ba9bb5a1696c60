/*
 * Turns a stored template's JSON "caseTemplate" node into a live case form and runs that form
 * against one case. The constructor reads the template settings, screens, acknowledge requests and
 * ePCR configs, and builds a new outgoing case when none is passed in. CreateView then builds the
 * WPF panel with its banners and first screen, and for a new case it seeds the events. Events pass
 * through EventService and are replayed in a fixed order by ApplyEvents. Controls are found by
 * walking screens, groups and nested controls, with lookups cached by name until
 * RemoveControlsFromCache or UninitializeView clears them.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Messenger.Devices;
using Telranor.eNet.PatientDataImport;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Telemetry.Zentevik;
using Telranor.eNet.Telemetry.Ralberen;
using Telranor.eNet.Tracking;
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Zoom;
using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.Controls.Acknowledge;
using Telranor.eNet.Workflow.Controls.CaseSummary;
using Telranor.eNet.Workflow.Controls.Chat;
using Telranor.eNet.Workflow.Controls.Epcr;
using Telranor.eNet.Workflow.Controls.EditBox;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Controls.StartArguments;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Database;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telranor.Utilities;
using Case = Telranor.eNet.Workflow.Database.Entities.Case;
using CaseEvent = Telranor.eNet.Workflow.Database.Entities.CaseEvent;
using CustomEvent = Telranor.eNet.Workflow.Database.Entities.CustomEvent;
using Template = Telranor.eNet.Workflow.Database.Entities.Template;
using Device = Telranor.eNet.Messenger.Device;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Holds the parsed template, the case it edits, the services it uses and the view it builds.
    /// Child controls get this instance when they are parsed, so they can reach back into it.
    /// </summary>
    public class TemplateControl : ITemplateControl
    {
        /// <summary>
        /// These values are read from the template JSON in the constructor. CaseType is later
        /// replaced by the stored type when an existing case is opened.
        /// </summary>
        public int SchemaVersion { get; set; }
        public string Guid { get; set; }
        public int Revision { get; set; }
        public int OrganizationId { get; set; }
        public AdditionalDestinations AdditionalDestinations { get; set; }
        public string CaseType { get; set; }
        public string Name { get; set; }
        public OnStarted OnStarted { get; set; }
        /// <summary>
        /// The three banners are created by CreateView through the Prepend methods and set back to
        /// null by UninitializeView, so they are null outside that window.
        /// </summary>
        public ErrorBanner ErrorBanner { get; set; }
        public InfoBanner InfoBanner { get; set; }
        public ToastInfoBanner ToastInfoBanner { get; set; }
        public List<Screen> Screens { get; set; }
        public List<AcknowledgeRequest> AcknowledgeRequests { get; set; }


        /// <summary>
        /// Raised with the custom event's name only when the event's subtype is Add.
        /// </summary>
        public event OnAddedCustomEventHandler OnAddedCustomEvent;



        /// <summary>
        /// Set only in the constructor: either the case passed in or one built by CreateNewCase. It
        /// stays null if the template JSON has no caseTemplate node.
        /// </summary>
        public Case Case { get; }
        public AuthService AuthService { get; }
        public CaseService CaseService { get; }
        /// <summary>
        /// Built at the end of the constructor for the final Case, so it is null when the
        /// constructor returned early.
        /// </summary>
        public EventService EventService { get; }
        public AcknowledgeService AcknowledgeService { get; }
        public LifenetService LifenetService { get; }
        public ZentevikService ZentevikService { get; }
        public RalberenService RalberenService { get; }
        public ServerSettingsService ServerSettingsService { get; }
        public EpcrService EpcrService { get; set; }
        public List<EpcrConfig> Epcrs { get; set; }
        public IVideoService VideoService { get; set; }
        /// <summary>
        /// Assigned by CreateView and cleared by UninitializeView; it becomes the owner of print
        /// prompts.
        /// </summary>
        public CaseWindow CaseWindow { get; private set; }
        public DockPanel _templateDockPanel { get; private set; }

        private readonly Template _templateEntity;
        /// <summary>
        /// True only when the constructor received a null case. CreateView uses it to choose
        /// between seeding events and cancelling reminders.
        /// </summary>
        private readonly bool _isNewCase;

        /// <summary>
        /// Remembered per ePCR name and overwritten on each set. The getters return 0 or null for
        /// names never set.
        /// </summary>
        private readonly Dictionary<string, int> _lastDownloadedReportDbIds = new Dictionary<string, int>();
        private readonly Dictionary<string, VelnoTor.Epcr.EpcrInfo> _lastDownloadedEpcrInfos = new Dictionary<string, VelnoTor.Epcr.EpcrInfo>();

        private readonly JToken _json;

        private readonly IPatientDataImporter _patientDataImporter;

        /// <summary>
        /// Parsed only for a new case. It stays null when no JSON was given or when parsing failed.
        /// </summary>
        private readonly Arguments StartArguments;

        /// <summary>
        /// For a new case, CreateView adds these events after the default-value events, in list
        /// order.
        /// </summary>
        public readonly List<CaseEvent> StartEvents = new List<CaseEvent>();

        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Matched exactly and with case sensitivity against the role names of the logged-in
        /// device.
        /// </summary>
        private const string ADMIN_ROLE_NAME = "Admin";

        /// <summary>
        /// Maps a control name to the first control found under that name. Entries stay until they
        /// are removed explicitly or the view is uninitialized.
        /// </summary>
        private readonly Dictionary<string, Control> _controlNameCache = new Dictionary<string, Control>();

        private FrameworkElement _bannerView;

        /// <summary>
        /// Created lazily by OnArrivedCache on first access.
        /// </summary>
        List<OnArrived> _onArrivedCache;

        /// <summary>
        /// The services are stored before parsing because child FromJson calls receive this
        /// instance. If the caseTemplate node is missing, the constructor returns early and Case,
        /// EventService and the parsed settings keep their defaults.
        /// </summary>
        public TemplateControl(Template templateEntity, CaseService caseService, Case @case, AuthService authService, CaseRepo caseRepo, AcknowledgeService acknowledgeService, LifenetService lifenetService, ZentevikService zentevikService, RalberenService ralberenService, ServerSettingsService serverSettingsService, IVideoService videoService, IPatientDataImporter patientDataImporter, string startArgumentsJson = null)
        {
            _logger.Debug($"Creating template control for case #{@case?.SequenceNumber}");

            _templateEntity = templateEntity;
            AuthService = authService;
            CaseService = caseService;
            AcknowledgeService = acknowledgeService;
            LifenetService = lifenetService;
            ZentevikService = zentevikService;
            RalberenService = ralberenService;
            ServerSettingsService = serverSettingsService;
            VideoService = videoService;
            _patientDataImporter = patientDataImporter;

            // JObject.Parse throws on malformed JSON. A valid document without a caseTemplate node
            // yields null, which leads to the early return below.
            _json = JObject.Parse(templateEntity.Content.Json)?["caseTemplate"];
            if (_json == null)
            {
                return;
            }

            SchemaVersion = _json.ParseInt("schemaVersion");
            Guid = _json.ParseString("guid");
            Revision = _json.ParseInt("revision");
            OrganizationId = _json.ParseInt("organizationId");
            AdditionalDestinations = AdditionalDestinations.FromJson(_json);
            CaseType = _json.ParseString("caseType");
            Name = _json.ParseString("name");
            // Parsers get this instance so that screens, handlers and configs can call back into
            // the template.
            OnStarted = OnStarted.FromJson(_json, this);
            Screens = _json.ParseArray("screens", Screen.FromJson, this);
            AcknowledgeRequests = _json.ParseArray("acknowledgeRequests", AcknowledgeRequest.FromJson, this);
            Epcrs = _json.ParseArray("epcrs", EpcrConfig.FromJson, this);

            Case = @case;
            if (Case == null)
            {
                _isNewCase = true;
                // CreateNewCase reads CaseType and the template entity, so it must run after
                // CaseType has been parsed above.
                Case = CreateNewCase();
                if (!string.IsNullOrEmpty(startArgumentsJson))
                {
                    try
                    {
                        // Start arguments matter only for a new case. A parse failure is logged
                        // and leaves StartArguments null rather than failing construction.
                        StartArguments = Arguments.FromJson(JObject.Parse(startArgumentsJson));
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, $"Error parsing start arguments json: {startArgumentsJson}");
                    }
                }
            }
            else
            {
                // For an existing case, the stored case type wins over the template's caseType
                // value.
                CaseType = Case.Type;
            }

            // Created last, because the EventService needs the final Case: either the one passed
            // in or the newly built one.
            EventService = new EventService(CaseService, Case, authService, caseRepo);
        }

        /// <summary>
        /// Builds an unsaved outgoing case owned by the logged-in standard or parent account. Its
        /// status and priority are Undefined and it has no attachments yet.
        /// </summary>
        private Case CreateNewCase()
        {
            // The "B" format wraps the GUID in braces, and ToUpper makes the hex digits uppercase,
            // giving the shape {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}.
            var c = new Case
            {
                ClientId = System.Guid.NewGuid().ToString("B").ToUpper(),
                TemplateId = _templateEntity.Id,
                OrganizationId = _templateEntity.OrganizationId,
                Type = CaseType,
                StatusId = CaseStatusId.Undefined,
                CreatedBy = AuthService.LoggedInStandardOrParentAccount.User.Username
            };

            // The child account fields are filled only while a child account is logged in;
            // otherwise they stay null.
            c.CreatedByChild = AuthService.ChildAccount.IsLoggedIn ? AuthService.ChildAccount.User.Username : null;
            c.CreatedByDisplayName = AuthService.LoggedInStandardOrParentAccount.Device.Alias;
            c.CreatedByDeviceId = AuthService.LoggedInStandardOrParentAccount.Device.Id;
            c.CreatedByChildDeviceId = AuthService.ChildAccount.IsLoggedIn ? AuthService.ChildAccount.Device.Id : (int?)null;
            c.CreatedByFacilityName = AuthService.LoggedInStandardOrParentAccount.Device.Facility.Name;
            c.CreatedByOrganizationName = AuthService.LoggedInStandardOrParentAccount.Device.OrganizationName;
            c.CreatedTime = DateTime.UtcNow;
            c.Direction = CaseDirection.Outgoing;
            c.AttachmentCount = 0;
            c.LastUpdatedTime = DateTime.UtcNow;
            c.LocalOwnerUsername = AuthService.LoggedInStandardOrParentAccount.User.Username;
            c.Priority = Priority.Undefined;
            c.Template = _templateEntity;

            return c;
        }

        /// <summary>
        /// Must be called before any member that uses the banners or CaseWindow. The banners are
        /// docked top, top and bottom. The screen view is added last, because LastChildFill makes
        /// the final child take the remaining space.
        /// </summary>
        public UIElement CreateView(CaseWindow caseWindow)
        {
            _logger.Debug("Creating template control view");

            CaseWindow = caseWindow;

            _templateDockPanel = new DockPanel
            {
                LastChildFill = true,
                Margin = new Thickness(2)
            };

            PrependErrorBanner(_templateDockPanel);
            PrependInfoBanner(_templateDockPanel);
            PrependToastInfoBanner(_templateDockPanel);

            // Only the first screen gets a view here.
            UIElement screenView = Screens?[0].CreateView();
            _templateDockPanel.Children.Add(screenView);

            if (_isNewCase)
            {
                // Neither OnStarted nor AddEventsAsync is awaited, so the panel is returned while
                // the start actions and event additions may still be running.
                OnStarted?.ExecuteAsync();

                // Default-value events are created before StartEvents are added, so StartEvents
                // can follow the defaults.
                AppendDefaultValueEvents();
                AddEventsAsync(StartEvents);
            }
            else
            {
                // Opening an existing case cancels its pending notification reminders through
                // CaseService.
                CaseService.CancelNotificationReminders(Case);
            }

            return _templateDockPanel;
        }

        /// <summary>
        /// Uses GetControls with its default flags, so embedded event controls and radio buttons
        /// also create their default events.
        /// </summary>
        private void AppendDefaultValueEvents()
        {
            foreach (var control in GetControls())
            {
                control.CreateDefaultEvents();
            }
        }

        /// <summary>
        /// True when the logged-in standard or parent device created the case, or when that device
        /// holds the Admin case role.
        /// </summary>
        public bool IsCreatorOrAdmin(int creatorDeviceId)
        {
            return IsCreator(creatorDeviceId) || IsAdmin();
        }

        public bool IsCreator(int creatorDeviceId)
        {
            return AuthService.LoggedInStandardOrParentAccount.Device.Id == creatorDeviceId;
        }

        public bool IsAdmin()
        {
            return AuthService.LoggedInStandardOrParentAccount.Device.CaseRoles.Any(r => r.Name == ADMIN_ROLE_NAME);
        }

        /// <summary>
        /// Passes this template along, so the EventService can work against the template's
        /// controls. The result is whatever bool the EventService returns.
        /// </summary>
        public async Task<bool> AddEventAsync(CaseEvent caseEvent)
        {
            return await EventService.AddEventAsync(caseEvent, this);
        }

        /// <summary>
        /// Each event is awaited before the next one starts, so events are added strictly in list
        /// order. A null list does nothing.
        /// </summary>
        public async Task AddEventsAsync(List<CaseEvent> caseEvents)
        {
            if (caseEvents == null)
            {
                return;
            }

            foreach (var caseEvent in caseEvents)
            {
                await AddEventAsync(caseEvent);
            }
        }

        public async Task RemoveEventByClientIdAsync(string clientId)
        {
            await EventService.RemoveEventByClientIdAsync(clientId);
        }

        public void ApplyCase()
        {
            ApplyEvents(Case.Events);
        }

        /// <summary>
        /// Sorts by AddedTime, then ItemOrder, then ServerId, so the replay order is fixed. For
        /// example, two events with the same AddedTime and ItemOrder 2 and 1 are applied as 1 then
        /// 2. The passed list itself is not reordered.
        /// </summary>
        public void ApplyEvents(List<CaseEvent> caseEvents)
        {
            if (caseEvents == null)
            {
                return;
            }

            foreach (var caseEvent in caseEvents.OrderBy(e => e.AddedTime).ThenBy(e => e.ItemOrder).ThenBy(e => e.ServerId))
            {
                caseEvent.ApplyTo(this);
            }
        }

        public void ApplyStartArguments()
        {
            StartArguments?.Apply(this);
        }

        /// <summary>
        /// An unknown device or a missing MessageListControl gives an empty string rather than
        /// null.
        /// </summary>
        public string GetDisplayNameByDeviceId(int deviceId)
        {
            return GetDeviceById(deviceId)?.Alias ?? "";
        }

        public string GetDisplayNameByDeviceId(int? deviceId)
        {
            if (!deviceId.HasValue)
            {
                return "";
            }

            return GetDeviceById(deviceId.Value)?.Alias ?? "";
        }

        /// <summary>
        /// Every device lookup goes through MessageListControl and returns null when it is not set.
        /// </summary>
        public Device GetDeviceById(int? deviceId)
        {
            if (!deviceId.HasValue)
            {
                return null;
            }

            return MessageListControl?.GetDeviceById(deviceId.Value);
        }

        public Device GetDeviceById(int deviceId)
        {
            return MessageListControl?.GetDeviceById(deviceId);
        }

        public Device GetDeviceByDisplayName(string displayName)
        {
            if (displayName == null)
            {
                return null;
            }

            return MessageListControl?.GetDeviceByDisplayName(displayName);
        }

        /// <summary>
        /// Searches the template's organization, the logged-in device's organization and any
        /// additional destination organizations. Ids are not deduplicated, so a template and a
        /// device both in organization 7 yield [7, 7].
        /// </summary>
        public List<Device> GetDevicesByRole(string roleName)
        {
            var organizationIds = new List<int> { OrganizationId, AuthService.LoggedInStandardOrParentAccount.Device.OrganizationId };
            if (AdditionalDestinations?.OrganizationIds != null)
            {
                organizationIds.AddRange(AdditionalDestinations.OrganizationIds);
            }

            return GetDevicesByRole(roleName, organizationIds);
        }

        /// <summary>
        /// Returns an empty list instead of null when there is no MessageListControl.
        /// </summary>
        public List<Device> GetDevicesByRole(string roleName, List<int> organizationIds)
        {
            return MessageListControl?.GetDevicesByRole(roleName, organizationIds) ?? new List<Device>();
        }

        /// <summary>
        /// Null when messages are off: device lookups then find no device.
        /// </summary>
        public MessageListControl MessageListControl { get; set; }

        public void OpenAttachment(Attachment attachment)
        {
            MessageListControl?.MessageService?.AttachmentManager?.OpenAttachment(attachment);
        }

        /// <summary>
        /// Add raises OnAddedCustomEvent. Scrolling happens only when the event has embedded
        /// controls and the local user just created it, and focus is requested only for Add.
        /// </summary>
        public void RaiseOnAddedOrSetCustomEvent(CustomEvent customEvent, EventSubTypeId subTypeId, bool hasEmbeddedControls)
        {
            if (subTypeId == EventSubTypeId.Add)
            {
                OnAddedCustomEvent?.Invoke(customEvent.Name);
            }

            if (hasEmbeddedControls && customEvent.WasJustCreatedByLocalUser)
            {
                ScrollIntoView(customEvent.Name, subTypeId == EventSubTypeId.Add, customEvent.ObjectId);
            }
        }

        /// <summary>
        /// A lazy iterator. Each screen yields its group controls first and then its screen-level
        /// controls, so name lookups find group controls before screen controls of the same name.
        /// The flags apply to the top level of that walk.
        /// </summary>
        public IEnumerable<Control> GetControls(bool inludeEmbeddedControls = true, bool includeRadioButtonControls = true)
        {
            foreach (var screen in Screens)
            {
                foreach (var group in screen.Groups)
                {
                    foreach (var control in GetControlAndChildControls(group.Controls, inludeEmbeddedControls, includeRadioButtonControls))
                    {
                        yield return control;
                    }
                }
                foreach (var control in GetControlAndChildControls(screen.Controls, inludeEmbeddedControls, includeRadioButtonControls))
                {
                    yield return control;
                }
            }
        }

        /// <summary>
        /// Recurses into stack panels and event list items. Those recursive calls use the default
        /// flags, so controls nested inside them include radio buttons and embedded event controls
        /// whatever the caller passed.
        /// </summary>
        private IEnumerable<Control> GetControlAndChildControls(IEnumerable<Control> controls, bool includeEmbeddedControls = true, bool includeRadioButtonControls = true)
        {
            foreach (var control in controls)
            {
                if (control.Type == ControlType.RadioButtonGroup)
                {
                    // The radio button group itself is always yielded; only its buttons depend on
                    // includeRadioButtonControls.
                    yield return control;
                    if (includeRadioButtonControls)
                    {
                        foreach (var radioButton in (control as RadioButtonGroupControl).RadioButtons)
                        {
                            yield return radioButton;
                        }
                    }
                }
                else if (control.Type == ControlType.StackPanel)
                {
                    yield return control;
                    foreach (var childControl in GetControlAndChildControls((control as StackPanelControl).Controls))
                    {
                        yield return childControl;
                    }
                }
                else if (control.Type == ControlType.Event)
                {
                    yield return control;
                    if (includeEmbeddedControls)
                    {
                        // An event control without an event list, or without events, yields only
                        // itself.
                        var eventListItems = (control as EventControl).EventList?.Events;
                        if (eventListItems != null)
                        {
                            foreach (var eli in eventListItems)
                            {
                                foreach (var childControl in GetControlAndChildControls(eli.Controls))
                                {
                                    yield return childControl;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return control;
                }
            }
        }

        /// <summary>
        /// These lookups use fixed control names and require the matching control type as well.
        /// </summary>
        public EventControl GetEventControl()
        {
            return GetControl("EventControl", ControlType.Event) as EventControl;
        }

        public TeamControl GetTeamControl()
        {
            return GetControl("Team", ControlType.Team) as TeamControl;
        }

        public AttachmentControl GetAttachmentControl()
        {
            return GetControl("Attachments", ControlType.Attachment) as AttachmentControl;
        }

        public CaseSummaryControl GetCaseSummaryControlByControlName(string controlName)
        {
            return GetControl(controlName, ControlType.CaseSummary) as CaseSummaryControl;
        }

        /// <summary>
        /// Returns an empty list, never null, for a missing group name or for no matches.
        /// </summary>
        public List<CheckBoxControl> GetGroupCheckBoxControls(string checkBoxGroupName)
        {
            List<CheckBoxControl> checkBoxControls = new List<CheckBoxControl>();
            if (string.IsNullOrEmpty(checkBoxGroupName))
            {
                return checkBoxControls;
            }

            foreach (var control in GetControls())
            {
                if (control.Type == ControlType.CheckBox && control is CheckBoxControl checkboxControl)
                {
                    if (checkboxControl?.Group == checkBoxGroupName)
                    {
                        checkBoxControls.Add(checkboxControl);
                    }
                }
            }

            return checkBoxControls;
        }

        /// <summary>
        /// Joins the labels of the checked boxes with ", ", preferring NotificationText over Text.
        /// For example, boxes "Fever" and "Cough" both checked give "Fever, Cough". No checked
        /// boxes give an empty string.
        /// </summary>
        public string GetCheckBoxGroupValue(string checkBoxGroupName)
        {
            var checkBoxControls = GetGroupCheckBoxControls(checkBoxGroupName);

            if (checkBoxControls.Count == 0)
            {
                return "";
            }

            var checkedCheckboxNames = new List<string>();
            foreach (CheckBoxControl control in checkBoxControls)
            {
                // A checked state is recognized only by the exact string "True" from GetValue.
                if (control.GetValue() == "True")
                {
                    checkedCheckboxNames.Add(control.NotificationText ?? control.Text);
                }
            }
            var result = checkedCheckboxNames.ListToString(", ");
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return "";
        }

        /// <summary>
        /// The cache is keyed by name only. A later call with the same name returns the cached
        /// control whatever controlType it passes, and a name with no match is not cached and is
        /// searched again each time.
        /// </summary>
        public Control GetControl(string controlName, ControlType controlType = ControlType.Undefined)
        {
            if (string.IsNullOrEmpty(controlName))
            {
                return null;
            }

            if (_controlNameCache.ContainsKey(controlName))
            {
                return _controlNameCache[controlName];
            }

            foreach (var control in GetControls())
            {
                if (ControlMatches(control, controlName, controlType))
                {
                    _controlNameCache.Add(controlName, control);
                    return control;
                }
            }

            return null;
        }

        /// <summary>
        /// With both a name and a type, both must match. With only a name, the name decides. The
        /// type-only branch applies only when the name is empty, which GetControl never passes.
        /// </summary>
        private bool ControlMatches(Control control, string controlName, ControlType controlType)
        {
            var nameMatches = control.Name == controlName;
            var typeMatches = control.Type == controlType;

            if (!string.IsNullOrEmpty(controlName) && controlType != ControlType.Undefined)
            {
                return nameMatches && typeMatches;
            }
            if (!string.IsNullOrEmpty(controlName))
            {
                return nameMatches;
            }

            return typeMatches;
        }

        /// <summary>
        /// Removes the names of the given controls and all their nested children from the cache.
        /// Call it when those controls are removed, so GetControl does not keep returning them.
        /// </summary>
        public void RemoveControlsFromCache(IEnumerable<Control> controls)
        {
            if (controls == null)
            {
                return;
            }

            foreach (var control in GetControlAndChildControls(controls))
            {
                _controlNameCache.Remove(control.Name);
            }
        }

        /// <summary>
        /// Tries three targets in order: a named control (expanding its collapsed group first),
        /// then an event list item, then a chat window. The first match returns.
        /// </summary>
        public void ScrollIntoView(string controlName, bool focus = false, string objectId = null)
        {
            Control control = GetControl(controlName);
            if (control != null)
            {
                if (control.ParentGroup?.Expander != null && !control.ParentGroup.Expander.IsExpanded)
                {
                    control.ParentGroup.Expander.IsExpanded = true;
                    control.ParentGroup.Expander.BringIntoView();
                }

                control.View?.BringIntoView();
                return;
            }

            var eventListItem = GetEventListItem(controlName, objectId);
            if (eventListItem != null)
            {
                var eventControl = GetEventControl();
                // When events can still be added, the view scrolls to the add button rather than
                // to the item itself.
                if (eventControl?.CanAddEvents == true)
                {
                    eventControl.AddEventButton.BringIntoView();
                }
                else
                {
                    eventListItem.View?.BringIntoView();
                }

                if (focus)
                {
                    var firstEditBoxControl = eventListItem.Controls?.FirstOrDefault(c => c is EditBoxControlBase) as EditBoxControlBase;
                    if (firstEditBoxControl != null)
                    {
                        // The continuation of Task.Delay is marshalled through the application
                        // dispatcher, because TextBox.Focus must run on the UI thread. Focus is
                        // set about 100 ms after the call.
                        Task.Delay(100).ContinueWith(_ => Application.Current.Dispatcher.Invoke(() =>
                        {
                            firstEditBoxControl.TextBox.Focus();
                        }));
                    }
                }

                return;
            }

            if (ChatUtils.IsChatControl(controlName))
            {
                GetTeamControl()?.ShowChatWindow(controlName);
                return;
            }
        }
        
        public bool IsChatWindowOpen(string chatControlName)
        {
           return GetTeamControl()?.IsChatWindowOpen(chatControlName) ?? false;
        }

        /// <summary>
        /// When objectId is set it decides alone; otherwise the menu item name is matched. FindLast
        /// returns the latest matching item in the list.
        /// </summary>
        private EventListItem GetEventListItem(string eventName, string objectId)
        {
            EventControl eventControl = GetEventControl();
            if(!string.IsNullOrEmpty(objectId))
            {
                return eventControl?.EventList?.Events?.FindLast(eli => eli.ObjectId == objectId);
            }
            return eventControl?.EventList?.Events?.FindLast(eli => eli.EventMenuItem?.Name == eventName);
        }

        /// <summary>
        /// Re-evaluates every case summary that has an expression and is not marked for evaluation
        /// on demand.
        /// </summary>
        public void CheckEvaluateExpressions()
        {
            foreach (var control in GetControls())
            {
                if (control is CaseSummaryControl cs && !string.IsNullOrEmpty(cs.Expression) && !cs.EvaluateOnDemand)
                {
                    cs.EvaluateExpression();
                }
            }
        }

        /// <summary>
        /// Within each group, the controls update their visibility before the group does, and the
        /// group's new-item badge is reset afterwards. Screen-level controls are updated after all
        /// groups.
        /// </summary>
        public void UpdateControlsVisibility()
        {
            foreach (var screen in Screens)
            {
                foreach (var group in screen.Groups)
                {
                    foreach (var control in GetControlAndChildControls(group.Controls))
                    {
                        control?.UpdateVisibility();
                    }
                    group?.UpdateVisibility();
                    group?.ResetNewItemBadge();
                }
                foreach (var control in GetControlAndChildControls(screen.Controls))
                {
                    if (control == null)
                    {
                        continue;
                    }
                    control.UpdateVisibility();
                }
            }
        }

        /// <summary>
        /// Docked at the top under the error banner, with a 2-pixel bottom margin.
        /// </summary>
        private void PrependInfoBanner(DockPanel templateDockPanel)
        {
            InfoBanner = new InfoBanner(this);
            var bannerView = InfoBanner.CreateView();
            bannerView.Margin = new Thickness(0, 0, 0, 2);
            DockPanel.SetDock(bannerView, System.Windows.Controls.Dock.Top);
            templateDockPanel.Children.Add(bannerView);
        }

        /// <summary>
        /// Docked at the bottom and collapsed until a toast is shown.
        /// </summary>
        private void PrependToastInfoBanner(DockPanel templateDockPanel)
        {
            ToastInfoBanner = new ToastInfoBanner();
            var toastBannerView = ToastInfoBanner.CreateView();
            toastBannerView.Margin = new Thickness(0, 0, 0, 2);
            toastBannerView.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(toastBannerView, System.Windows.Controls.Dock.Bottom);
            templateDockPanel.Children.Add(toastBannerView);
        }

        public void ShowCopyToClipboardMessage(string caseSummaryName)
        {
            ToastInfoBanner.SetCopiedToClipboardMessage(caseSummaryName);
        }
        
        /// <summary>
        /// Tells the user, over the case window, why printing cannot go on.
        /// </summary>
        public void PrintPromptWindow(string text)
        {
            // Modal and owned by CaseWindow, so it blocks the case window until OK closes it.
            var prompt = new Telranor.eNet.Windows.PromptWindow
            {
                Owner = CaseWindow,
                Title = "Printing",
                MinWidth = 400,
                Text = text,
                ShowOkButton = true
            };
            prompt.OkButtonClicked += (sender, args) => prompt.Close();
            prompt.ShowDialog();
        }

        /// <summary>
        /// A text block of the printed page in the named style.
        /// </summary>
        public TextBlock TextBlock(string text, string styleName)
        {
            // The style is looked up by name, and the text wraps to the page width.
            return new TextBlock { Text = text, Style = Helper.Get<Style>(styleName), TextWrapping = TextWrapping.Wrap };
        }

        public void ShowSuccessToast(string text)
        {
            ToastInfoBanner.ShowSuccessAndAutoHide(text);
        }

        /// <summary>
        /// Uploads a mute/unmute state update to server to notify other devices about the local mute state update of the CaseWindow branch page.
        /// </summary>
        /// <param name="deviceId">The device id of the local device</param>
        /// <param name="caseId">Server Id of this case</param>
        /// <param name="isMuted">Whether or not the case should be muted</param>
        /// <returns>Task status.</returns>
        public async Task UploadCaseMuteStatusAsync(int deviceId, int caseId, bool isMuted)
        {
            // Passes the call through to CaseService.UploadCaseMuteStatusesAsync.
            await CaseService.UploadCaseMuteStatusesAsync(deviceId, caseId, isMuted);
        }

        /// <summary>
        /// Creates new one-time link for this case
        /// </summary>
        public async Task<OneTimeLinkResponse> CreateOneTimeLinkAsync()
        {
            // Both link calls use the case's ServerId, so they apply to a case the server already
            // knows.
            return await CaseService.CreateOneTimeLinkAsync(Case.ServerId);
        }

        /// <summary>
        /// Revokes one-time link for this case
        /// </summary>
        public async Task<OneTimeLinkResponse> RevokeOneTimeLinkAsync()
        {
            return await CaseService.RevokeOneTimeLinkAsync(Case.ServerId);
        }
    
        /// <summary>
        /// Applies mute status upon opening the case window.
        /// </summary>
        /// <param name="isCaseMuted">Whether or not the case window branch page should be muted</param>
        public void ApplyCaseMuteStatus(bool isCaseMuted)
        {
            // Requires CreateView to have run first, since InfoBanner is created there.
            InfoBanner.SetCaseMuteStatus(isCaseMuted);
        }

        /// <summary>
        /// The error banner starts collapsed, and Update then sets its current state. It is kept in
        /// _bannerView.
        /// </summary>
        private void PrependErrorBanner(DockPanel templateDockPanel)
        {
            ErrorBanner = new ErrorBanner(this);
            _bannerView = ErrorBanner.CreateView();
            _bannerView.Visibility = Visibility.Collapsed;
            _bannerView.Margin = new Thickness(0, 0, 0, 2);
            DockPanel.SetDock(_bannerView, System.Windows.Controls.Dock.Top);
            templateDockPanel.Children.Add(_bannerView);
            ErrorBanner.Update();
        }

        /// <summary>
        /// An async void method, so callers cannot await it. The fetch happens only when the case
        /// status is Opened.
        /// </summary>
        public async void UpdateViewStatuses()
        {
            if (Case.StatusId != CaseStatusId.Opened)
            {
                return;
            }

            List<CaseViewStatus> viewStatuses = await CaseService.GetCaseViewStatuses(Case.ServerId);
            UpdateViewStatuses(viewStatuses);
        }

        public void UpdateViewStatuses(List<CaseViewStatus> viewStatuses)
        {
            // View statuses are shown only through the team control; without one, the call does
            // nothing.
            GetTeamControl()?.UpdateViewStatuses(viewStatuses);
        }

        /// <summary>
        /// True only when the element is visible and lies entirely inside the container's area. For
        /// example, in a 300-pixel-high container, an element 40 pixels high at y=280 ends at 320,
        /// so it counts as not visible.
        /// </summary>
        public bool IsControlVisibleForUser(FrameworkElement element, FrameworkElement container)
        {
            if (!element.IsVisible || container == null)
            {
                return false;
            }
            Rect bounds = element
                .TransformToAncestor(container)
                .TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            return rect.Contains(bounds);
        }

        /// <summary>
        /// Returns the first request with the given name, or null when none matches or the list is
        /// null.
        /// </summary>
        public AcknowledgeRequest GetAcknowledgeRequest(string name)
        {
            if (AcknowledgeRequests == null)
            {
                return null;
            }

            return AcknowledgeRequests.FirstOrDefault(ar => ar.Name == name);
        }

        public List<OnArrived> OnArrivedCache => _onArrivedCache ?? (_onArrivedCache = new List<OnArrived>());

        /// <summary>
        /// Shows the arrival time as local "HH:mm" in the named ETA edit box. For example, at 10:50
        /// with EtaInSeconds 900, it shows "11:05". Arrived trips, trips without an ETA and a
        /// missing edit box are skipped.
        /// </summary>
        public void UpdateTripEta(Trip trip)
        {
            if (trip.IsArrived || !trip.EtaInSeconds.HasValue)
            {
                return;
            }

            if (!(GetControl(trip.EtaControlName, ControlType.EditBox) is Workflow.Controls.EditBox.EditBoxControl control))
            {
                return;
            }

            // No date is shown, so an ETA past midnight displays as an early-morning time.
            var target = DateTime.Now + TimeSpan.FromSeconds(trip.EtaInSeconds.Value);

            control.TextBox.Text = target.ToString("HH:mm");
        }

        /// <summary>
        /// Returns the first ePCR config with the given name, or null.
        /// </summary>
        public EpcrConfig GetEpcrByName(string name)
        {
            if (Epcrs == null)
            {
                return null;
            }

            return Epcrs.FirstOrDefault(e => e.Name == name);
        }

        public void SetLastDownloadedReportDbId(string epcrName, int reportDbId)
        {
            _lastDownloadedReportDbIds[epcrName] = reportDbId;
        }

        public int GetLastDownloadedReportDbId(string epcrName)
        {
            return _lastDownloadedReportDbIds.TryGetValue(epcrName, out var dbId) ? dbId : 0;
        }

        public void SetLastDownloadedEpcrInfo(string epcrName, VelnoTor.Epcr.EpcrInfo info)
        {
            _lastDownloadedEpcrInfos[epcrName] = info;
        }

        public VelnoTor.Epcr.EpcrInfo GetLastDownloadedEpcrInfo(string epcrName)
        {
            return _lastDownloadedEpcrInfos.TryGetValue(epcrName, out var info) ? info : null;
        }

        /// <summary>
        /// Does nothing when no patient data importer was supplied.
        /// </summary>
        public async Task ImportData(string documentPath, string transcriptionText = null)
        {
            if (_patientDataImporter != null)
            {
                await _patientDataImporter.Import(documentPath, this, transcriptionText);
            }
        }

        /// <summary>
        /// Returns null when no importer was supplied.
        /// </summary>
        public async Task<string> GenerateNarrative(Dictionary<string, string> keyValuePairs)
        {
            if (_patientDataImporter != null)
            {
                return await _patientDataImporter.GenerateNarrative(keyValuePairs);
            }

            return null;
        }

        /// <summary>
        /// Drops the banners, uninitializes each screen, clears the control cache and empties the
        /// root panel. Cached controls would otherwise outlive the torn-down views.
        /// </summary>
        public void UninitializeView()
        {
            ErrorBanner = null;
            _bannerView = null;
            InfoBanner = null;
            ToastInfoBanner = null;

            if (Screens != null)
            {
                foreach (var screen in Screens)
                {
                    screen.Uninitialize();
                }
            }

            _controlNameCache.Clear();

            if (_templateDockPanel != null)
            {
                _templateDockPanel.Children.Clear();
                _templateDockPanel = null;
            }

            CaseWindow = null;
        }
    }
}
