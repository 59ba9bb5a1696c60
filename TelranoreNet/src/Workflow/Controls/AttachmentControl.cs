/*
 * Shows, inside a case template, a row of add-attachment buttons above a horizontal list of the
 * case's attachments, and tracks which attachments are still unopened. CreateView builds both
 * parts and picks up the attachment manager, which the button handlers call with this control as
 * the callback. Through IAttachmentCallback the manager reports each processed attachment back;
 * success records an add event through the template control and may also import the file's data.
 * The monitor-data button opens one of three menu windows chosen by the server's monitor type, and
 * items picked there are attached through a shared helper. CreateView must run before
 * AddAttachment, which uses the list box it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telranor.Utilities;
using Telranor.eNet.GD_WPF;
using Telranor.eNet.Messenger;
using Telranor.eNet.Telemetry;
using Telranor.eNet.Telemetry.Lifenet;
using Telranor.eNet.Telemetry.Zentevik;
using Telranor.eNet.Telemetry.Ralberen;
using Telranor.eNet.Telemetry.Ralberen.Control;
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Acts as the IAttachmentCallback the attachment manager reports to, and supplies it with the
    /// owning window through Window and IsClosed.
    /// </summary>
    public class AttachmentControl : Control, IAttachmentCallback
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These flags are set only by FromJson and are read once in CreateButtonView, so changing
        /// them after the view is built does not add or remove buttons.
        /// </summary>
        public bool HasPictureAttachment { get; set; }
        public bool HasAlbumAttachment { get; set; }
        public bool HasVideoAttachment { get; set; }
        public bool HasAudioAttachment { get; set; }
        public bool HasMonitorDataAttachment { get; set; }
        /// <summary>
        /// Only paths that exist on disk when CreateDefaultEvents runs are passed on.
        /// </summary>
        public List<string> DefaultAttachmentPaths { get; set; }
        /// <summary>
        /// The list box binds to this property by name ("Attachments"), with the control itself as
        /// DataContext, so renaming it breaks the binding.
        /// </summary>
        public ObservableCollection<Attachment> Attachments { get; set; } = new ObservableCollection<Attachment>();

        /// <summary>
        /// Gates every button handler and is handed to each new popup window; Enable is the only
        /// place it changes.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Stays null until CreateView runs, or if the template has no message service; every use
        /// goes through ?. so actions then do nothing.
        /// </summary>
        private AttachmentManager _attachmentManager;

        private ListBox _attachmentListBox;
        /// <summary>
        /// Kept in a field so that Uninitialize removes the same handler that CreateAttachmentView
        /// added.
        /// </summary>
        private readonly MouseButtonEventHandler _attachmentMouseDownHandler;

        private Button _monitorDataButton;
        /// <summary>
        /// Each window field below is kept so a second click on its button closes the open window
        /// instead of opening another.
        /// </summary>
        private PromptWindow _importingDataPrompt;
        private AttachmentPopupWindow _attachmentPopupWindow;
        private LifenetMenuWindow _lifenetMenuWindow;
        private ZentevikMenuWindow _zentevikMenuWindow;
        private RalberenMenuWindow _ralberenMenuWindow;

        /// <summary>
        /// Instances are created only through FromJson.
        /// </summary>
        private AttachmentControl(Newtonsoft.Json.Linq.JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {
            _attachmentMouseDownHandler = AttachmentListBoxOnMouseDown;
        }

        public static AttachmentControl FromJson(Newtonsoft.Json.Linq.JToken controlToken, TemplateControl templateControl)
        {
            // Only whether each key is present matters, not its value.
            return new AttachmentControl(controlToken, templateControl)
            {
                HasPictureAttachment = controlToken["pictureAttachment"] != null,
                HasAlbumAttachment = controlToken["albumAttachment"] != null,
                HasVideoAttachment = controlToken["videoAttachment"] != null,
                HasAudioAttachment = controlToken["audioAttachment"] != null,
                HasMonitorDataAttachment = controlToken["monitorDataAttachment"] != null,
                DefaultAttachmentPaths = controlToken.ParseArray<string>("defaultAttachmentPaths")
            };
        }

        /// <summary>
        /// The manager is looked up after both views are built; a missing MessageListControl or
        /// MessageService leaves it null.
        /// </summary>
        public override FrameworkElement CreateView(bool isWrapped = false)
        {
            StackPanel stackPanel = new StackPanel();
            stackPanel.Children.Add(CreateButtonView());
            stackPanel.Children.Add(CreateAttachmentView());
            _attachmentManager = _templateControl.MessageListControl?.MessageService?.AttachmentManager;
            return FinalizeView(stackPanel);
        }

        private ListBox CreateAttachmentView()
        {
            // The list starts collapsed and is shown by the first AddAttachment; RemoveAttachment
            // does not collapse it again.
            _attachmentListBox = new ListBox
            {
                Style = Helper.Get<Style>("HorizontalListBoxStyle"),
                ItemTemplate = Helper.Get<DataTemplate>("CaseAttachmentTemplate"),
                DataContext = this,
                Visibility = Visibility.Collapsed,
                Margin = new Thickness(2)
            };
            _attachmentListBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Attachments"));
            // handledEventsToo is true so clicks still reach the handler after the list box items
            // have already marked the mouse event handled.
            _attachmentListBox.AddHandler(UIElement.MouseDownEvent, _attachmentMouseDownHandler, true);
            _attachmentListBox.MouseEnter += _attachmentListBox_MouseEnter;
            _attachmentListBox.GotFocus += _attachmentListBox_GotFocus;
            Interaction.GetBehaviors(_attachmentListBox)?.Add(new IgnoreMouseWheelBehavior());
            return _attachmentListBox;
        }


        /// <summary>
        /// GotFocus bubbles up from the items. Any source other than the ListBox itself is cast to
        /// ListBoxItem, and its DataContext is cast to Attachment.
        /// </summary>
        private void _attachmentListBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is ListBox)
            {
                return;
            }

            var attachment = (Attachment)((ListBoxItem)e.OriginalSource).DataContext;
            if (attachment.IsUnopened)
            {
                // The two-argument overload marks just this attachment opened and then recomputes
                // the badge and highlight.
                SetIsUnopened(false, attachment.FileId);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Hovering anywhere over the list marks every attachment opened at once.
        /// </summary>
        private void _attachmentListBox_MouseEnter(object sender, MouseEventArgs e)
        {
            SetIsUnopened(false);
            e.Handled = true;
        }

        private StackPanel CreateButtonView()
        {
            var buttonStackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            // Buttons appear in this order: Picture, Video, Audio, File, Monitor Data, each only
            // when its condition holds.
            var buttons = new List<Button>();
            if (HasPictureAttachment)
            {
                buttons.Add(CreateAddAttachmentButton("Picture", "camera_gray_64x64.png", OnPictureClicked));
            }

            if (HasVideoAttachment )
            {
                buttons.Add(CreateAddAttachmentButton("Video", "video_camera_gray_64x64.png", OnVideoClicked));
            }

            if (HasAudioAttachment)
            {
                buttons.Add(CreateAddAttachmentButton("Audio", "microphone_gray_64x64.png", OnAudioClicked));
            }

            // The File button needs both the template flag and the server setting.
            if (HasAlbumAttachment && _templateControl.ServerSettingsService.EnableDeviceStorageFileAttachments)
            {
                buttons.Add(CreateAddAttachmentButton("File", "attach_gray_64x64.png", OnOtherClicked));
            }

            // From schema 21 on, the template's monitorDataAttachment key decides. Older schemas
            // show the button whenever the server's monitor type is not None. For example, schema
            // 20 with MonitorType.Lifenet shows it even without the key, while schema 21 without
            // the key hides it.
            if (_templateControl.SchemaVersion >= 21 ? HasMonitorDataAttachment : _templateControl.ServerSettingsService.MonitorType != MonitorType.None)
            {
                // Kept in a field because the monitor menu windows are placed just below this
                // button.
                _monitorDataButton = CreateAddAttachmentButton("Monitor Data", "monitor_heart_rate_gray_64x64_96dpi.png", OnMonitorDataClicked);
                buttons.Add(_monitorDataButton);
            }

            buttons.ForEach(button => buttonStackPanel.Children.Add(button));
            return buttonStackPanel;
        }

        private void OnPictureClicked(object sender, RoutedEventArgs e)
        {
            if (_isEnabled)
            {
                _attachmentManager?.ShowVideoWindow(this);
            }
        }

        private void OnVideoClicked(object sender, RoutedEventArgs e)
        {
            if (_isEnabled)
            {
                _attachmentManager?.ShowVideoWindow(this);
            }
        }
        
        private void OnAudioClicked(object sender, RoutedEventArgs e)
        {
            if (_isEnabled)
            {
                _attachmentManager?.ShowAudioWindow(this);
            }
        }

        private void OnOtherClicked(object sender, RoutedEventArgs e)
        {
            if (_isEnabled)
            {
                _attachmentManager?.ShowAttachmentWindow(this);
            }
        }

        /// <summary>
        /// MonitorType.None does nothing. Ralberen and LegacyRalberen open the same menu, and the
        /// bool returned by the Show methods is ignored here.
        /// </summary>
        private void OnMonitorDataClicked(object sender, RoutedEventArgs e)
        {
            if (!_isEnabled)
            {
                return;
            }

            switch (_templateControl.ServerSettingsService.MonitorType)
            {
                case MonitorType.None:
                    break;
                case MonitorType.Zentevik:
                    ShowZentevikMenu();
                    break;
                case MonitorType.Lifenet:
                    ShowLifenetMenu();
                    break;
                case MonitorType.Ralberen:
                case MonitorType.LegacyRalberen:
                    ShowRalberenMenu();
                    break;
            }
        }

        /// <summary>
        /// The image is loaded from a relative pack URI under Resources/Buttons/HighResImages in
        /// the eNet assembly, so image must be a file name there.
        /// </summary>
        private static Button CreateAddAttachmentButton(string text, string image, RoutedEventHandler clickHandler)
        {
            var button = new Button
            {
                Style = Helper.Get<Style>("ImageButtonStyle"),
                Content = text,
                Margin = new Thickness(2)
            };
            button.Click += clickHandler;
            Telranor.Wpf.Button.SetImage(button, new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/eNet;component/Resources/Buttons/HighResImages/" + image, System.UriKind.Relative)));
            return button;
        }

        /// <summary>
        /// A null list, or one where none of the files exist, does nothing. Otherwise the
        /// attachment window opens once with all remaining paths.
        /// </summary>
        public override void CreateDefaultEvents()
        {
            var paths = DefaultAttachmentPaths?.Where(File.Exists).ToList();
            if (paths != null && paths.Any())
            {
                _attachmentManager?.ShowAttachmentWindow(this, null, paths);
            }
        }
        
        public Window Window => _templateControl.CaseWindow;
        /// <summary>
        /// A missing case window counts as closed, so ActivateWindow then does nothing.
        /// </summary>
        public bool IsClosed => _templateControl.CaseWindow?.IsClosed ?? true;

        /// <summary>
        /// A failed result is ignored. On success the add event is awaited first, so it is recorded
        /// before the optional AI demo import starts.
        /// </summary>
        public async Task OnProcessedAttachment(bool success, Attachment attachment)
        {
            if (success)
            {
                await _templateControl.AddEventAsync(CreateAddAttachmentEvent(attachment));

                if (Globals.Settings.General.EnableAiDemoMode)
                {
                    await ImportAttachmentData(attachment);
                }
            }
        }

        /// <summary>
        /// The prompt stays up for the whole import. Any exception is logged and swallowed, and the
        /// finally block closes the prompt on both success and failure.
        /// </summary>
        private async Task ImportAttachmentData(Attachment attachment)
        {
            ShowImportingDataPrompt(true);
            try
            {
                // A null manager makes the check not equal to true, but Decrypt then also does
                // nothing through ?..
                if (_attachmentManager?.IsDecrypted(attachment) != true)
                {
                    _attachmentManager?.Decrypt(attachment);
                }
                await _templateControl.ImportData(attachment.DecryptedPath, attachment.TranscriptionText);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "AI attachment data import failed");
            }
            finally
            {
                ShowImportingDataPrompt(false);
            }
        }

        /// <summary>
        /// If no prompt is open, show creates one and hide does nothing. If one is open, show
        /// brings it to the front and hide closes it.
        /// </summary>
        private void ShowImportingDataPrompt(bool show)
        {
            if (_importingDataPrompt == null || _importingDataPrompt.IsClosed)
            {
                if (show)
                {
                    _importingDataPrompt = new PromptWindow();

                    var owner = Window.GetWindow(View);
                    // An owner is set only when the hosting window exists and is loaded.
                    if (owner != null && owner.IsLoaded)
                    {
                        _importingDataPrompt.Owner = owner;
                    }
                    _importingDataPrompt.Title = "Importing Data";
                    _importingDataPrompt.Image = "/Resources/Buttons/HighResImages/attach_gray_64x64.png";
                    _importingDataPrompt.ShowSpinner = true;
                    _importingDataPrompt.Text = "Importing Data.  Please Wait...";
                    _importingDataPrompt.ShowOkButton = true;
                    _importingDataPrompt.Show();
                }
            }
            else
            {
                if (show)
                {
                    _importingDataPrompt.Activate();
                }
                else
                {
                    _importingDataPrompt.Close();
                }
            }
        }

        /// <summary>
        /// Called after a batch has been processed, to bring the case window back to the front.
        /// </summary>
        public Task OnProcessedAllAttachments()
        {
            ActivateWindow();
            return Task.CompletedTask;
        }

        public void AddAttachment(Attachment attachment, string creatorDisplayName, string creatorChildDisplayName, DateTime createdTimeStamp, int createdByDeviceId)
        {
            // For example, "Station 1" with child "Medic 4" becomes "Station 1 (Medic 4)", and an
            // empty or null child leaves just "Station 1".
            attachment.CreatorDisplayName = string.IsNullOrEmpty(creatorChildDisplayName) ? creatorDisplayName : $"{creatorDisplayName} ({creatorChildDisplayName})";
            // The timestamp is converted to local time and uses a 24-hour clock. The "/" and ":"
            // in the custom format are replaced by the current culture's date and time separators.
            attachment.TimeStamp = $"{createdTimeStamp.ToLocalTime():MM/dd/yyyy HH:mm:ss}";
            attachment.CreatedByDeviceId = createdByDeviceId;
            Attachments.Add(attachment);
            // This throws if CreateView has not built the list box yet.
            _attachmentListBox.Visibility = Visibility.Visible;
        }

        private void ActivateWindow()
        {
            if (Window != null && !IsClosed)
            {
                Window.Activate();
            }
        }

        /// <summary>
        /// Clicks on empty space in the list, outside any item, open no popup.
        /// </summary>
        private void AttachmentListBoxOnMouseDown(object sender, MouseButtonEventArgs args)
        {
            if (GetClickedItem(args.OriginalSource) != null)
            {
                ShowAttachmentPopup(_templateControl.CaseWindow.GetClickPosition(args));
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element. It stops at the first ListBoxItem,
        /// which it returns, or at the ListBox itself or the tree root, where it returns null.
        /// </summary>
        private ListBoxItem GetClickedItem(object originalSource)
        {
            DependencyObject source = (DependencyObject)originalSource;
            while (source != null && !(source is ListBoxItem) && !(source is ListBox))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return source as ListBoxItem;
        }

        /// <summary>
        /// A second click while the popup is open closes it. The enabled state is captured only
        /// when a popup is created, and handlers are attached to each new window.
        /// </summary>
        private void ShowAttachmentPopup(Point clickPoint)
        {
            if (_attachmentPopupWindow == null || _attachmentPopupWindow.IsClosed)
            {
                _attachmentPopupWindow = new AttachmentPopupWindow(_isEnabled)
                {
                    Owner = _templateControl.CaseWindow,
                    Position = clickPoint
                };
                _attachmentPopupWindow.OnOpenButtonClicked += _attachmentPopupWindow_OnOpenButtonClicked;
                _attachmentPopupWindow.OnRemoveButtonClicked += _attachmentPopupWindow_OnRemoveButtonClicked;
                _attachmentPopupWindow.Show();
            }
            else
            {
                _attachmentPopupWindow.Close();
            }
        }

        private void _attachmentPopupWindow_OnOpenButtonClicked(object sender, EventArgs e)
        {
            _attachmentPopupWindow.Close();
            // Opens the list's current single selection; the cast expects it to be an Attachment.
            _templateControl.OpenAttachment((Attachment)_attachmentListBox.SelectedItem);
        }

        /// <summary>
        /// The selection is copied with ToList because removing items from the bound collection
        /// also changes SelectedItems during the loop.
        /// </summary>
        private async void _attachmentPopupWindow_OnRemoveButtonClicked(object sender, EventArgs e)
        {
            _attachmentPopupWindow.Close();
            foreach (var selectedItem in _attachmentListBox.SelectedItems.OfType<Attachment>().ToList())
            {
                // A case with Id 0 drops the attachment locally and deletes its pending add event
                // by client id. Otherwise only a remove event is recorded, and this list is not
                // changed here.
                if (_templateControl.Case.Id == 0)
                {
                    Attachments.Remove(selectedItem);
                    await _templateControl.RemoveEventByClientIdAsync(selectedItem.AddAttachmentEventClientId);
                }
                else
                {
                    await _templateControl.AddEventAsync(CreateRemoveAttachmentEvent(selectedItem));
                }
            }
        }

        /// <summary>
        /// Removes the first attachment with a matching FileId; an unknown id is ignored.
        /// </summary>
        public void RemoveAttachment(int fileId)
        {
            var attachment = Attachments.FirstOrDefault(a => a.FileId == fileId);
            if (attachment != null)
            {
                Attachments.Remove(attachment);
            }
        }

        /// <summary>
        /// Type and file name both come from the encrypted path. For example, a path ending in
        /// "scan.pdf" gives extension ".pdf" to ExtensionToAttachmentTypeId and FileName
        /// "scan.pdf".
        /// </summary>
        private AttachmentEvent CreateAddAttachmentEvent(Attachment attachment)
        {
            return new AttachmentEvent()
            {
                SubTypeId = EventSubTypeId.Add,
                AttachmentTypeId = AttachmentType.ExtensionToAttachmentTypeId(Path.GetExtension(attachment.EncryptedPath)),
                ControlName = Name,
                LocalPath = attachment.EncryptedPath,
                FileName = Path.GetFileName(attachment.EncryptedPath),
                IsOpened = attachment.IsUnopened
            };
        }

        /// <summary>
        /// Unlike the add event, this one carries FileId and no AttachmentTypeId.
        /// </summary>
        private AttachmentEvent CreateRemoveAttachmentEvent(Attachment attachment)
        {
            return new AttachmentEvent()
            {
                SubTypeId = EventSubTypeId.Remove,
                FileId = attachment.FileId,
                ControlName = Name,
                LocalPath = attachment.EncryptedPath,
                FileName = Path.GetFileName(attachment.EncryptedPath),
                IsOpened = attachment.IsUnopened
            };
        }

        /// <summary>
        /// Only the flag changes; the buttons stay visible and clickable but their handlers return
        /// early.
        /// </summary>
        public override void Enable(bool enable = true)
        {
            _isEnabled = enable;
        }

        /// <summary>
        /// The parameter fieldId is matched against FileId. After this one flag changes, the
        /// single-argument overload gets whether any attachment from another device is still
        /// unopened. For example, with two such attachments, focusing one leaves one and passes
        /// true.
        /// </summary>
        public void SetIsUnopened(bool set, int fieldId)
        {
            var attachment = Attachments.FirstOrDefault(x => x.FileId == fieldId);
            if (attachment != null)
            {
                attachment.IsUnopened = set;
            }
            SetIsUnopened(Attachments.Any(x => x.IsUnopened && !IsCreatedByLocalDevice(x.CreatedByDeviceId)));
        }

        /// <summary>
        /// Passing false first clears every attachment's flag; passing true keeps them. The badge
        /// counts unopened attachments created on other devices.
        /// </summary>
        public override void SetIsUnopened(bool set)
        {
            if (!set)
            {
                foreach (var attachment in Attachments)
                {
                    attachment.IsUnopened = false;
                }
            }

            ParentGroup.UpdateBadgeLabel(Attachments.Count(x => x.IsUnopened && !IsCreatedByLocalDevice(x.CreatedByDeviceId)));

            // This branch runs when every attachment is opened and from another device (an empty
            // list counts) and the control is not already flagged. Any locally created attachment
            // fails this test and leads to the list-box branch.
            if (Attachments.All(x => !x.IsUnopened && !IsCreatedByLocalDevice(x.CreatedByDeviceId)) && !IsUnopened)
            {
                if (IsAnyUnopenedEvent())
                {
                    SetUnopenedControlOpened();
                }
            }
            else if (_attachmentListBox != null)
            {
                if (Attachments.Any(x => x.IsUnopened && !IsCreatedByLocalDevice(x.CreatedByDeviceId)))
                {
                    _attachmentListBox.Background = NotOpenedBackgroundBrush();
                    IsUnopened = true;
                }
                else if (IsUnopened)
                {
                    // Animates the highlight back instead of dropping it at once, and only when
                    // the control had been flagged unopened.
                    AnimateBackGroundColor(ColorFrom, ColorTo);
                    IsUnopened = false;
                    SetUnopenedControlOpened();
                }
            }
        }

        /// <summary>
        /// The brush starts at the from colour, with null giving the default Color, and animates to
        /// the to colour over 0.6 seconds.
        /// </summary>
        private void AnimateBackGroundColor(Color? from, Color? to)
        {
            var colorAnimation = new ColorAnimation
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(.6))
            };
            _attachmentListBox.Background = new SolidColorBrush(from.GetValueOrDefault());
            _attachmentListBox.Background.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        }

        public bool IsCreatedByLocalDevice(int createdByDeviceId)
        {
            // Compared against the device of the logged-in standard or parent account.
            return createdByDeviceId == _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id;
        }

        /// <summary>
        /// Returns silently when no Lifenet service is available. The window is placed at the
        /// bottom-left corner of the monitor-data button, turned into screen coordinates and scaled
        /// by Dpi.Scale.
        /// </summary>
        private void ShowLifenetMenu()
        {
            if (_templateControl.LifenetService == null)
            {
                return;
            }

            if (_lifenetMenuWindow == null || _lifenetMenuWindow.IsClosed)
            {
                _lifenetMenuWindow = new LifenetMenuWindow(_templateControl.LifenetService)
                {
                    Owner = Window.GetWindow(View),
                    Position = Dpi.Scale(_monitorDataButton.PointToScreen(new Point(0, _monitorDataButton.ActualHeight))),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = false
                };
                // An exception thrown while fetching the record is not caught here.
                _lifenetMenuWindow.PatientRecordInfoClicked += async (info) => await OnPatientRecordInfoClicked(info);
                _lifenetMenuWindow.Show();
            }
            else
            {
                _lifenetMenuWindow.Close();
            }
        }

        /// <summary>
        /// Asks only for reports and vitals message text, not for events, vitals or snapshot
        /// vitals, and hands the record to the helper with this control as the callback.
        /// </summary>
        private async Task OnPatientRecordInfoClicked(VelnoTor.Lifenet.PatientRecordInfo info)
        {
            var record = await _templateControl.LifenetService.GetPatientRecord(new VelnoTor.Lifenet.GetPatientRecordRequest
            {
                RecordId = info.RecordId,
                IncludeEvents = false,
                IncludeReports = true,
                IncludeVitals = false,
                IncludeSnapshotVitals = false,
                IncludeVitalsMessageText = true
            });
            Telemetry.Ralberen.Control.Helpers.Attach12LeadReports(record, this, _attachmentManager);
        }

        /// <summary>
        /// Returns false when the service is missing or not configured. It returns true whether the
        /// window was opened or closed.
        /// </summary>
        private bool ShowZentevikMenu()
        {
            if (_templateControl.ZentevikService == null || !_templateControl.ZentevikService.IsConfigured())
            {
                return false;
            }

            if (_zentevikMenuWindow == null || _zentevikMenuWindow.IsClosed)
            {
                _zentevikMenuWindow = new ZentevikMenuWindow(_templateControl.ZentevikService, _templateControl.ServerSettingsService)
                {
                    Owner = Window.GetWindow(View),
                    Position = Dpi.Scale(_monitorDataButton.PointToScreen(new Point(0, _monitorDataButton.ActualHeight))),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = false
                };
                _zentevikMenuWindow.TwelveLeadInfoClicked += async (info) => await OnTwelveLeadInfoClicked(info);
                _zentevikMenuWindow.Show();
            }
            else
            {
                _zentevikMenuWindow.Close();
            }

            return true;
        }

        private async Task OnTwelveLeadInfoClicked(VelnoTor.Zentevik.TwelveLeadInfo info)
        {
            // The downloaded data goes to the same helper, with this control and the manager.
            Telemetry.Ralberen.Control.Helpers.Attach12Lead(await _templateControl.ZentevikService.Get12Lead(info, false), this, _attachmentManager);
        }

        /// <summary>
        /// Works like ShowZentevikMenu but checks only that the service exists.
        /// </summary>
        private bool ShowRalberenMenu()
        {
            if (_templateControl.RalberenService == null)
            {
                return false;
            }
            
            if (_ralberenMenuWindow == null || _ralberenMenuWindow.IsClosed)
            {
                _ralberenMenuWindow = new RalberenMenuWindow(_templateControl.RalberenService, _templateControl.ServerSettingsService)
                {
                    Owner = Window.GetWindow(View),
                    Position = Dpi.Scale(_monitorDataButton.PointToScreen(new Point(0, _monitorDataButton.ActualHeight))),
                    AutoFadeOut = false,
                    FadeOutOnDeactivation = false                    
                };
                _ralberenMenuWindow.WebServiceCatalogItemClicked += async (item) => await OnOnWebServiceCatalogItemClicked(item);
                _ralberenMenuWindow.Show();
            }
            else
            {
                _ralberenMenuWindow.Close();
            }

            return true;
        }

        private async Task OnOnWebServiceCatalogItemClicked(RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem item)
        {
            // The item's ID is used to download the data and convert it to PDF; the item itself is
            // also passed to the helper.
            Telemetry.Ralberen.Control.Helpers.Attach12Lead(await _templateControl.RalberenService.Download12LeadAndConvertToPdf(item.ID), item, this, _attachmentManager);
        }

        /// <summary>
        /// Clears the binding and removes the list box handlers before the base cleanup runs;
        /// nothing is done if CreateView never ran.
        /// </summary>
        public override void Uninitialize()
        {
            if (_attachmentListBox != null)
            {
                BindingOperations.ClearBinding(_attachmentListBox, ItemsControl.ItemsSourceProperty);
                _attachmentListBox.RemoveHandler(UIElement.MouseDownEvent, _attachmentMouseDownHandler);
                _attachmentListBox.MouseEnter -= _attachmentListBox_MouseEnter;
                _attachmentListBox.GotFocus -= _attachmentListBox_GotFocus;
            }

            base.Uninitialize();
        }
    }
}
