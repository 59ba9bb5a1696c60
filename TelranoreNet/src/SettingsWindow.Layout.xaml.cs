/*
 * Builds the settings window's whole visual tree in code. InitializeComponent creates each named
 * control and attaches its event handlers. It then places the controls into pages of six sub-tab
 * controls, which become the contents of six top-level tabs, and docks a version label with Save
 * and Cancel buttons beneath them. Every page has the same shape: a TabItem holding a
 * ScrollViewer, which holds a StackPanel of controls in the order they were passed. The fields
 * keep a reference to each control so that code running after layout can reach it. The small
 * static helpers build the pages and the right-click menus of the four editable lists.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet {
    public partial class SettingsWindow: Window, INotifyPropertyChanged {
        #region Named Elements
        /// <summary>
        /// These fields are assigned only in InitializeComponent and are null until it runs. Each
        /// control is placed in exactly one panel, because a WPF element can have only one logical
        /// parent.
        /// </summary>
        internal TabControl _mainSettingsTabControl;
        /// <summary>
        /// Holds the General, Features, AI, Server and Proxy pages in that order, and is itself the
        /// content of the top-level General tab.
        /// </summary>
        internal TabControl _generalSettingsTabControl;
        internal CheckBox _enableTrackingCheckBox;
        internal CheckBox _enableWorkflowCheckbox;
        internal CheckBox _launchOnStartupCheckBox;
        internal CheckBox _enableSettingsPassword;
        internal CheckBox _logOutWhenSwitchingWindowsUsersCheckBox;
        internal CheckBox _uploadZippedLogFilesAsTxtCheckBox;
        internal CheckBox _remoteAlarmSpeakerCheckBox;
        internal CheckBox _remoteAlarmRelayCheckBox;
        internal CheckBox _enableAlertAudioBatchingCheckBox;
        internal TextBox _pubNubPresenceTimeoutTextBox;
        internal ComboBox _startupTabComboBox;
        internal ComboBox _startupPositionComboBox;
        internal CheckBox _enableCloseButtonCheckBox;
        internal CheckBox _enableNewMessageButtonCheckBox;
        internal CheckBox _enableReplyToMessageButtonCheckBox;
        internal CheckBox _enableForwardMessageButtonCheckBox;
        internal CheckBox _enableDeleteMessageButtonCheckBox;
        internal CheckBox _enableQuickMessageButtonCheckBox;
        internal CheckBox _enableWinClassicCompatibilityCheckBox;
        internal TextBox _scrollBarWidthTextBox;
        /// <summary>
        /// The ValueChanged handlers on these spinners run whenever the value changes, including
        /// when a value is assigned from code. An IntegerUpDown value can also be null when the box
        /// is cleared.
        /// </summary>
        internal Xceed.Wpf.Toolkit.IntegerUpDown _homeScreenButtonHeightSpinner;
        /// <summary>
        /// Like the other four General-page spinners, this one is wired to a ValueChanged handler
        /// of its own.
        /// </summary>
        internal Xceed.Wpf.Toolkit.IntegerUpDown _homeScreenFontSizeSpinner;
        internal Xceed.Wpf.Toolkit.IntegerUpDown _tabButtonSizeSpinner;
        internal Xceed.Wpf.Toolkit.IntegerUpDown _tabButtonFontSizeSpinner;
        internal Xceed.Wpf.Toolkit.IntegerUpDown _tabButtonImageSizeSpinner;
        /// <summary>
        /// First control on the Features page, which holds eight controls in all.
        /// </summary>
        internal CheckBox _downloadSettingsFromServerCheckBox;
        internal CheckBox _enableMessengerCheckBox;
        internal CheckBox _enableVideoCallsCheckBox;
        internal CheckBox _enableCallHistoryCheckBox;
        /// <summary>
        /// Like every combo box in this layout, it is created with no items, so nothing can be
        /// selected until its list is filled.
        /// </summary>
        internal ComboBox _monitorTypeComboBox;
        internal CheckBox _enableMrxDemoModeCheckBox;
        internal CheckBox _downloadHomeScreenConfigOnStartupCheckBox;
        internal CheckBox _enableAiDemoModeCheckBox;
        /// <summary>
        /// First control on the AI page, followed by the two key boxes, the three numeric boxes and
        /// the two prompt boxes.
        /// </summary>
        internal ComboBox _aiModelComboBox;
        /// <summary>
        /// Typed as PasswordBox despite the TextBox suffix, so its content is read and written
        /// through Password rather than Text. The same holds for the secret key box.
        /// </summary>
        internal PasswordBox _awsAccessKeyTextBox;
        internal PasswordBox _awsSecretKeyTextBox;
        /// <summary>
        /// The AI numeric values are plain text boxes with no input restriction set here, so any
        /// string can be typed into them.
        /// </summary>
        internal TextBox _aiMaxResponseTokenCountTextBox;
        internal TextBox _aiTemperatureTextBox;
        internal TextBox _aiToppTextBox;
        /// <summary>
        /// With default settings a TextBox keeps to a single line, so Enter adds no line break to
        /// either prompt.
        /// </summary>
        internal TextBox _aiFieldMappingPromptTextBox;
        internal TextBox _aiNarrativePromptTextBox;
        /// <summary>
        /// SelectionChanged also fires when the selection is set from code, not only when the user
        /// picks a preset.
        /// </summary>
        internal ComboBox _messengerServerAddressPresetComboBox;
        /// <summary>
        /// The Server page holds only this box and the preset combo above it.
        /// </summary>
        internal TextBox _messengerServerAddressTextBox;
        /// <summary>
        /// First of the eighteen controls on the Proxy page.
        /// </summary>
        internal CheckBox _enableProxyCheckBox;
        internal TextBox _proxyAddressTextBox;
        internal TextBox _proxyPortTextBox;
        internal CheckBox _enableProxyAuthenticationCheckBox;
        internal TextBox _proxyUserNameTextBox;
        /// <summary>
        /// Placed on the Proxy page directly after the user name box.
        /// </summary>
        internal Telranor.Wpf.PasswordControl _proxyPasswordControl;
        /// <summary>
        /// The ten proxy radio buttons form five pairs by GroupName: MessengerProxy, PubNubProxy,
        /// TrackingProxy, WorkflowProxy and ZoomProxy. Checking one clears only its partner, so
        /// each service keeps its own choice although all ten share one panel. None is checked at
        /// creation.
        /// </summary>
        internal RadioButton _messengerMidatraProxyRadioButton;
        internal RadioButton _messengerSystemProxyRadioButton;
        internal RadioButton _pubNubMidatraProxyRadioButton;
        internal RadioButton _pubNubSystemProxyRadioButton;
        internal RadioButton _trackingMidatraProxyRadioButton;
        internal RadioButton _trackingSystemProxyRadioButton;
        internal RadioButton _workflowMidatraProxyRadioButton;
        internal RadioButton _workflowSystemProxyRadioButton;
        internal RadioButton _zoomMidatraProxyRadioButton;
        internal RadioButton _zoomSystemProxyRadioButton;
        internal CheckBox _logMidatraServiceRequestsCheckBox;
        internal CheckBox _enableTls1_0CheckBox;
        /// <summary>
        /// Its pages, in order, are Users, Alarms, Video, Folder Monitors, Devices, Groups,
        /// Messages, Quick Messages and Quick Texts, and it is the content of the top-level
        /// Messenger tab.
        /// </summary>
        internal TabControl _messengerSettingsTabControl;
        /// <summary>
        /// Column header clicks are caught on the list itself through the routed
        /// GridViewColumnHeader.ClickEvent, so one handler serves every header.
        /// </summary>
        internal ListView _userListView;
        /// <summary>
        /// This is the only column the layout gives the user grid. It is kept as a field so it can
        /// still be reached once the layout is built.
        /// </summary>
        internal GridViewColumn _userPasswordColumn;
        /// <summary>
        /// The Users buttons run the _...Button_Click handlers, while the list's context menu runs
        /// the separate _...MenuItem_Click handlers, for example _moveUserDownMenuItem_Click
        /// against _moveDownUserButton_Click.
        /// </summary>
        internal Button _addUserButton;
        internal Button _editUserButton;
        internal Button _deleteUserButton;
        /// <summary>
        /// Passed before the move-up button, so the page shows Move Down above Move Up, while the
        /// context menu lists Move Up first.
        /// </summary>
        internal Button _moveDownUserButton;
        internal Button _moveUpUserButton;
        /// <summary>
        /// The hide and show buttons each have their own Click handler, and both are stacked below
        /// the move buttons.
        /// </summary>
        internal Button _hidePasswordsButton;
        internal Button _showPasswordsButton;
        internal CheckBox _autoLogInLastUserCheckBox;
        internal CheckBox _enableLoginUsernameFilterCheckBox;
        /// <summary>
        /// Followed in the stack by _idelTimeoutLabel, a Label created with no content, so the
        /// label sits below the box.
        /// </summary>
        internal TextBox _idleTimeoutTextBox;
        internal Label _idelTimeoutLabel;
        /// <summary>
        /// First control on the Alarms page, which holds the general timings, the three priority
        /// types, four audio rows and the linked device ids.
        /// </summary>
        internal TextBox _initialAlarmDurationTextBox;
        internal TextBox _repeatAlarmDurationTextBox;
        internal TextBox _repeatAlarmIntervalTextBox;
        internal TextBox _snoozeDurationTextBox;
        /// <summary>
        /// The low, medium and high type combos are stacked together, ahead of the audio path rows.
        /// </summary>
        internal ComboBox _lowPriorityAlarmTypeComboBox;
        internal ComboBox _mediumPriorityAlarmTypeComboBox;
        internal ComboBox _highPriorityAlarmTypeComboBox;
        /// <summary>
        /// Each alarm audio row is a path box followed by Browse, Play and Stop buttons, and every
        /// button has its own Click handler.
        /// </summary>
        internal TextBox _lowPriorityAlarmAudioPathTextBox;
        internal Button _lowPriorityAlarmBrowseButton;
        internal Button _lowPriorityAlarmPlayButton;
        internal Button _lowPriorityAlarmStopButton;
        internal TextBox _mediumPriorityAlarmAudioPathTextBox;
        internal Button _mediumPriorityAlarmBrowseButton;
        internal Button _mediumPriorityAlarmPlayButton;
        internal Button _mediumPriorityAlarmStopButton;
        internal TextBox _highPriorityAlarmAudioPathTextBox;
        internal Button _highPriorityAlarmBrowseButton;
        internal Button _highPriorityAlarmPlayButton;
        internal Button _highPriorityAlarmStopButton;
        internal TextBox _unacknowledgedAlarmDurationTextBox;
        internal TextBox _unacknowledgedAlarmIntervalTextBox;
        internal TextBox _unacknowlegedAlarmDelayTextBox;
        internal TextBox _unacknowledgedAlarmAudioPathTextBox;
        internal Button _unacknowledgedAlarmAudioBrowseButton;
        internal Button _unacknowledgedAlarmAudioPlayButton;
        internal Button _unacknowledgedAlarmAudioStopButton;
        /// <summary>
        /// Last control on the Alarms page.
        /// </summary>
        internal TextBox _linkedAlarmDeviceIdsTextBox;
        /// <summary>
        /// On the Video page only this combo and the resolution combo have SelectionChanged
        /// handlers, and the audio device combo has none here.
        /// </summary>
        internal ComboBox _messengerVideoDeviceComboBox;
        internal ComboBox _messengerAudioDeviceComboBox;
        internal TextBox _messengerMaxVideoDurationTextBox;
        internal ComboBox _messengerVideoResolutionCombobox;
        internal TextBox _messengerVideoFramerateTextBox;
        internal TextBox _messengerVideoBitrateTextBox;
        internal TextBox _messengerVideoWidthTextBox;
        internal TextBox _messengerVideoHeightTextBox;
        internal TextBox _messengerVideoBitCountTextBox;
        /// <summary>
        /// The GridView here starts with no columns. The same goes for the quick message and quick
        /// text lists.
        /// </summary>
        internal ListView _folderMonitorListView;
        /// <summary>
        /// The Folder Monitors menu offers Add, Edit and Delete, and the export button has no
        /// matching menu item.
        /// </summary>
        internal Button _addFolderMonitorButton;
        internal Button _editFolderMonitorButton;
        internal Button _deleteFolderMonitorButton;
        internal Button _exportFolderMonitorsButton;
        /// <summary>
        /// Double-clicking this grid runs _availableDestinationsDataGrid_MouseDoubleClick. That
        /// handler's name does not match this field's name.
        /// </summary>
        internal DataGrid _availableDevicesDataGrid;
        /// <summary>
        /// Placed on the Devices page between the device grid and the Add and Remove buttons.
        /// </summary>
        internal Telranor.Wpf.Spinner _spinner;
        internal Button _addDeviceButton;
        internal Button _removeDeviceButton;
        /// <summary>
        /// Double-clicking runs _groupsDataGrid_MouseDoubleClick. Unlike the list views, it gets no
        /// context menu and no header-click handler.
        /// </summary>
        internal DataGrid _groupsDataGrid;
        internal Button _newGroupButton;
        internal Button _editGroupButton;
        internal Button _deleteGroupButton;
        internal TextBox _checkForNewMessagesIntervalTextBox;
        internal TextBox _getMessageStatusIntervalTextBox;
        internal TextBox _deleteIncomingMessagesDelayTextBox;
        /// <summary>
        /// Each of the four delay boxes on the Messages page is followed by its own time-unit
        /// combo, so a delay is a number plus a separately chosen unit.
        /// </summary>
        internal ComboBox _deleteIncomingMessagesTimeUnitComboBox;
        internal TextBox _deleteOutgoingMessagesDelayTextBox;
        internal ComboBox _deleteOutgoingMessagesTimeUnitComboBox;
        internal TextBox _deleteUnsentMessagesDelayTextBox;
        internal ComboBox _deleteUnsentMessagesTimeUnitComboBox;
        internal TextBox _retrySendUnsentMessagesDelayTextBox;
        internal ComboBox _retrySendUnsentMessagesTimeUnitComboBox;
        internal CheckBox _maximizeWhenAutoSendingCheckBox;
        /// <summary>
        /// The six attachment-type check boxes close the Messages page.
        /// </summary>
        internal CheckBox _enableDeviceStorageFileAttachments;
        internal CheckBox _enableVideoAttachments;
        internal CheckBox _enablePhotoAttachments;
        internal CheckBox _enableAudioAttachments;
        internal CheckBox _enableFormAttachments;
        internal CheckBox _enableMonitorDataAttachments;
        /// <summary>
        /// Its menu lists Add, Edit, Delete, Move Up and Move Down. Header clicks go to
        /// OnQuickMessageColumnHeaderClick, and double clicks go to
        /// _quickMessageListView_MouseDoubleClick.
        /// </summary>
        internal ListView _quickMessageListView;
        internal Button _addQuickMessageButton;
        internal Button _editQuickMessageButton;
        internal Button _deleteQuickMessageButton;
        internal Button _moveDownQuickMessageButton;
        internal Button _moveUpQuickMessageButton;
        /// <summary>
        /// Wired like the quick message list, but with the QuickText handlers for the menu, the
        /// header clicks and the double click.
        /// </summary>
        internal ListView _quickTextListView;
        internal Button _addQuickTextButton;
        internal Button _editQuickTextButton;
        internal Button _deleteQuickTextButton;
        internal Button _moveDownQuickTextButton;
        internal Button _moveUpQuickTextButton;
        /// <summary>
        /// Content of the top-level VoIP tab, with the pages Audio, Destinations, PTZ, Recording,
        /// Cameras and Video in that order.
        /// </summary>
        internal TabControl _videoSettingsTabControl;
        /// <summary>
        /// Followed by Browse, Play and Stop buttons, each with its own Click handler.
        /// </summary>
        internal TextBox _ringTonePathTextBox;
        internal Button _ringTonePathBrowseButton;
        internal Button _ringTonePlayButton;
        internal Button _ringToneStopButton;
        internal CheckBox _enableXpCompatibilityAudioModeCheckBox;
        /// <summary>
        /// The speakerphone and headset buttons share the AudioDeviceMode group, and each mode has
        /// its own mic and speaker combos below.
        /// </summary>
        internal RadioButton _speakerphoneRadioButton;
        internal RadioButton _headsetRadioButton;
        internal ComboBox _speakerphoneMicComboBox;
        internal ComboBox _speakerphoneSpeakerComboBox;
        internal ComboBox _headsetMicComboBox;
        internal ComboBox _headsetSpeakerComboBox;
        /// <summary>
        /// Stacked directly above _micLevelTextBox, but no binding or handler in this layout links
        /// their values.
        /// </summary>
        internal Slider _micLevelSlider;
        internal TextBox _micLevelTextBox;
        internal CheckBox _zoomAlwaysMuteMicWhenJoinVoipCheckBox;
        internal CheckBox _zoomAutoAdjustMicCheckBox;
        internal CheckBox _zoomAutoJoinAudioCheckBox;
        internal CheckBox _zoomHoldSpaceKeyToSpeakCheckBox;
        internal CheckBox _zoomMicOrginalInputCheckBox;
        internal CheckBox _zoomStereoAudioCheckBox;
        /// <summary>
        /// The legacy and customized buttons share the ZoomProtocol group, so only one can be
        /// checked.
        /// </summary>
        internal RadioButton _useLegacyZoomProtocolRadioButton;
        internal RadioButton _useZoomCustomizedRadioButton;
        internal CheckBox _enableAutoAnswerCheckBox;
        /// <summary>
        /// The Destinations page holds these three check boxes and the SMS call timeout box.
        /// </summary>
        internal CheckBox _enableSmsDestinationsCheckBox;
        internal CheckBox _enableEmailDestinationsCheckBox;
        internal CheckBox _enableSipDestinationsCheckBox;
        internal TextBox _smsCallTimeoutTextBox;
        /// <summary>
        /// First of the twenty controls on the PTZ page.
        /// </summary>
        internal CheckBox _enablePtzCheckBox;
        internal ComboBox _commPortComboBox;
        internal ComboBox _cameraModelComboBox;
        internal TextBox _cameraIdTextBox;
        internal TextBox _cameraIpTextBox;
        internal TextBox _cameraUsernameTextBox;
        /// <summary>
        /// Typed as PasswordBox despite the TextBox suffix, so its content is read and written
        /// through Password.
        /// </summary>
        internal PasswordBox _cameraPasswordTextBox;
        /// <summary>
        /// The pan, tilt and zoom speed limits are min and max pairs entered as free text.
        /// </summary>
        internal TextBox _minPanSpeedTextBox;
        internal TextBox _maxPanSpeedTextBox;
        internal TextBox _minTiltSpeedTextBox;
        internal TextBox _maxTiltSpeedTextBox;
        internal TextBox _minZoomSpeedTextBox;
        internal TextBox _maxZoomSpeedTextBox;
        internal CheckBox _flipLocalPtzXaxisCheckBox;
        /// <summary>
        /// The preset names alternate local then remote for presets 1, 2 and 3.
        /// </summary>
        internal TextBox _localPreset1NameTextBox;
        internal TextBox _remotePreset1NameTextBox;
        internal TextBox _localPreset2NameTextBox;
        internal TextBox _remotePreset2NameTextBox;
        internal TextBox _localPreset3NameTextBox;
        internal TextBox _remotePreset3NameTextBox;
        /// <summary>
        /// These four radio buttons have no GroupName and share one parent panel in the Recording
        /// tab, so checking one unchecks the other three.
        /// </summary>
        internal RadioButton _noVideoRecordingRadioButton;
        internal RadioButton _recordLocalVideoRadioButton;
        internal RadioButton _recordRemoteVideoRadioButton;
        internal RadioButton _recordCombinedVideoRadioButton;
        internal TextBox _recordVideoFolderTextBox;
        internal Button _videoDirectoryBrowseButton;
        /// <summary>
        /// This is the grid's second column. The camera list is placed in it at index 1, and the
        /// first column is left without a child.
        /// </summary>
        internal ColumnDefinition column_2;
        /// <summary>
        /// On the Cameras page it is reached only through cameraGrid, which is that page's single
        /// element.
        /// </summary>
        internal ListView _cameraListView;
        /// <summary>
        /// First control on the Video page of the VoIP tab.
        /// </summary>
        internal TextBox _maxVideoGridRowCountTextBox;
        internal TextBox _maxVideoGridColumnCountTextBox;
        internal CheckBox _zoomAlwaysShowNameOnVideoCheckBox;
        internal CheckBox _zoomFaceBeautyEffectCheckBox;
        internal CheckBox _zoomVideoMirrorEffectCheckBox;
        internal CheckBox _zoomHardwareEncodeCheckBox;
        internal CheckBox _zoomHdVideoCheckBox;
        /// <summary>
        /// Its pages, in order, are General, RALBEREN, LIFENET, Zentevik and Corsium, and it is the
        /// content of the top-level Telemetry tab.
        /// </summary>
        internal TabControl _telemetrySettingsTabControl;
        internal TextBox _tlmDestinationDirectoryTextBox;
        internal Button _tlmDestinationDirectoryBrowseButton;
        internal TextBox _monitorDiscoveryDurationTextBox;
        /// <summary>
        /// The four RALBEREN values make up that page, in the order they are declared here.
        /// </summary>
        internal TextBox _maxRalberenMonitorDataAgeInSecondsTextBox;
        internal TextBox _maxRalberenMonitorDataCountTextBox;
        internal TextBox _ralberenMonitorDataPollingIntervalTextBox;
        internal TextBox _maxRalberenMonitorDataPollingDurationTextBox;
        /// <summary>
        /// This tab item is created as an object and held in a field before it gets content, so
        /// FillTabItem is used here instead of CreateTabItem. _zentevikTabItem is held the same way
        /// but is given no content in this layout.
        /// </summary>
        internal TabItem _lifenetTabItem;
        /// <summary>
        /// The five LIFENET controls are given to FillTabItem together with _lifenetTabItem, so
        /// that page gets the same ScrollViewer and StackPanel shape as the others.
        /// </summary>
        internal TextBox _maxLifenetRecordAgeTextBox;
        internal ComboBox _maxLifenetRecordAgeUnitsComboBox;
        internal TextBox _maxLifenetRecordCountTextBox;
        internal TextBox _lifenetRecordPollingIntervalTextBox;
        internal TextBox _maxLifenetRecordPollingDurationTextBox;
        internal TabItem _zentevikTabItem;
        /// <summary>
        /// First of the nine controls on the Corsium page.
        /// </summary>
        internal TextBox _corsiumBaseUrlTextBox;
        internal TextBox _corsiumUsernameTextBox;
        /// <summary>
        /// Typed as PasswordBox, so its content is read and written through Password.
        /// </summary>
        internal PasswordBox _corsiumPasswordPasswordBox;
        internal TextBox _corsiumOrganizationNameTextBox;
        internal TextBox _corsiumMonitorSerialNumberTextBox;
        internal TextBox _maxCorsiumMonitorDataAgeInSecondsTextBox;
        internal TextBox _maxCorsiumMonitorDataCountTextBox;
        internal TextBox _corsiumMonitorDataPollingIntervalTextBox;
        internal TextBox _maxCorsiumMonitorDataPollingDurationTextBox;
        /// <summary>
        /// Content of the top-level tab headed MPGS, with the pages General and Alarms.
        /// </summary>
        internal TabControl _trackingSettingsTabControl;
        internal CheckBox _enableDemoModeCheckBox;
        internal CheckBox _displayTrackingInSeparateWindowCheckBox;
        internal CheckBox _showMessageSubjectCheckBox;
        internal CheckBox _showArrivedDistanceThresholdOnMapCheckBox;
        internal TextBox _timeToRemoveArrivedAmbulanceInSecondsTextBox;
        internal ComboBox _mapProviderComboBox;
        internal CheckBox _showTrackingAfterReceivingTrackingMessageCheckBox;
        internal CheckBox _showTrackingScreenAfterAmbulanceArrivesCheckBox;
        internal CheckBox _alwaysShowLocalDevicePositionOnMapCheckBox;
        internal CheckBox _takeTrafficIntoAccountForEtaCheckBox;
        internal CheckBox _useSnappedGpsCoordinatesForEtaCheckBox;
        internal TextBox _gpsSnapBufferSizeTextBox;
        internal TextBox _snapRadiusSizeTextBox;
        internal CheckBox _tidySnapGpsClustersCheckBox;
        internal TextBox _etaAverageWindowSizeTextBox;
        internal TextBox _tripPositionUpdateIntervalInSecondsTextBox;
        internal TextBox _tripEtaUpdateIntervalInTripPositionUpdates;
        internal TextBox _outboundTrackingResumeTimeoutInMinutesTextBox;
        internal TextBox _initialAmbulanceAlarmDurationTextBox;
        internal TextBox _autoDismissAmbulanceAlarmDelayTextBox;
        /// <summary>
        /// Heads the arrival audio row on the tracking Alarms page, followed by its path box and
        /// its Browse, Play and Stop buttons.
        /// </summary>
        internal ComboBox _ambulanceArrivedAlarmTypeComboBox;
        internal TextBox _ambulanceArrivedAlarmAudioPathTextBox;
        internal Button _ambulanceArrivedAlarmBrowseButton;
        internal Button _ambulanceArrivedAlarmPlayButton;
        internal Button _ambulanceArrivedAlarmStopButton;
        /// <summary>
        /// Content of the top-level Workflow tab, with the pages Cases, Alarms and Dashboard.
        /// </summary>
        internal TabControl _workflowSettingsTabControl;
        /// <summary>
        /// The four case thresholds on the Cases page are each a text box followed by its units
        /// combo.
        /// </summary>
        internal TextBox _maxCaseToDownloadAgeTextBox;
        internal ComboBox _maxCaseToDownloadAgeUnitsComboBox;
        internal TextBox _caseDeleteThresholdTextBox;
        internal ComboBox _caseDeleteThresholdUnitsComboBox;
        internal TextBox _caseRetryThresholdTextBox;
        internal ComboBox _caseRetryThresholdUnitsComboBox;
        internal TextBox _caseDeleteUnsentThresholdTextBox;
        internal ComboBox _caseDeleteUnsentThresholdUnitsComboBox;
        internal CheckBox _displayDebugInfoInTitleBarCheckBox;
        internal CheckBox _makeAllCaseControlsVisibleCheckBox;
        internal CheckBox _enablePreviewTemplateCheckBox;
        internal TextBox _previewTemplateRolesTextBox;
        internal CheckBox _suppressNotificationsToLinkedAlarmDevicesCheckBox;
        internal CheckBox _switchScreenOnNewCaseCheckBox;
        internal CheckBox _enableSettingTemplatesCheckBox;
        internal TextBox _templateGuidsTextBox;
        internal TextBox _initialIncomingCaseAlarmDurationTextBox;
        internal TextBox _repeatIncomingCaseAlarmDurationTextBox;
        internal TextBox _repeatIncomingCaseAlarmIntervalTextBox;
        internal TextBox _initialCaseNotificationAlarmDurationTextBox;
        internal TextBox _repeatCaseNotificationAlarmDurationTextBox;
        internal TextBox _repeatCaseNotificationAlarmIntervalTextBox;
        /// <summary>
        /// The incoming-case and case-notification alarms each have a type combo, a path box, and
        /// Browse, Play and Stop buttons with their own handlers.
        /// </summary>
        internal ComboBox _incomingCaseAlarmTypeComboBox;
        internal TextBox _incomingCaseAlarmAudioPathTextBox;
        internal Button _incomingCaseAlarmBrowseButton;
        internal Button _incomingCaseAlarmPlayButton;
        internal Button _incomingCaseAlarmStopButton;
        internal ComboBox _caseNotificationAlarmTypeComboBox;
        internal TextBox _caseNotificationAlarmAudioPathTextBox;
        internal Button _caseNotificationAlarmBrowseButton;
        internal Button _caseNotificationAlarmPlayButton;
        internal Button _caseNotificationAlarmStopButton;
        /// <summary>
        /// First of the twenty-nine controls on the Dashboard page.
        /// </summary>
        internal CheckBox _enableDashboardCheckBox;
        internal CheckBox _runInDashboardModeCheckBox;
        internal CheckBox _makeDashboardWindowTopmostCheckBox;
        internal CheckBox _showDashboardInSeparateWindowCheckBox;
        internal CheckBox _enableDashboardExportCheckBox;
        internal TextBox _dashboardExportPathTextBox;
        /// <summary>
        /// Wired to _dashboardExportPathBrowseButton_OnClick, and the import button below uses
        /// _dashboardImportPathBrowseButton_OnClick.
        /// </summary>
        internal Button _dashboardExportPathBrowseButton;
        internal CheckBox _enableDashboardImportCheckBox;
        internal TextBox _dashboardImportPathTextBox;
        internal Button _dashboardImportPathBrowseButton;
        internal CheckBox _useLocalDashboardSortOrderCheckBox;
        /// <summary>
        /// SelectionChanged runs _dashboardHeaderFontComboBox_SelectionChanged, including when the
        /// selection is set from code.
        /// </summary>
        internal ComboBox _dashboardHeaderFontComboBox;
        internal Xceed.Wpf.Toolkit.IntegerUpDown _dashboardHeaderFontSizeSpinner;
        /// <summary>
        /// The bold check boxes listen to Click, which fires only on user interaction. Setting
        /// IsChecked from code does not raise it.
        /// </summary>
        internal CheckBox _dashboardHeaderBoldCheckBox;
        /// <summary>
        /// TextChanged fires on every keystroke and on any Text assignment. The handler therefore
        /// sees partial colour strings while the user is typing.
        /// </summary>
        internal TextBox _dashboardHeaderFontColorTextBox;
        /// <summary>
        /// Wired to _dashboardFontComboBox_SelectionChanged, a handler separate from the one used
        /// by the header font combo.
        /// </summary>
        internal ComboBox _dashboardContentFontComboBox;
        /// <summary>
        /// Wired to _dashboardFontSizeSpinner_ValueChanged.
        /// </summary>
        internal Xceed.Wpf.Toolkit.IntegerUpDown _dashboardContentFontSizeSpinner;
        /// <summary>
        /// Wired through Click to _dashboardBoldCheckBox_OnClick.
        /// </summary>
        internal CheckBox _dashboardContentBoldCheckBox;
        /// <summary>
        /// Unlike the bold boxes, this one listens to Checked and Unchecked. Those also fire when
        /// IsChecked is set from code, so loading a saved value runs the handlers too.
        /// </summary>
        internal CheckBox _priorityDeterminesContentFontColorCheckBox;
        /// <summary>
        /// Wired to _dashboardFontColorTextBox_OnTextChanged, so that handler sees every
        /// intermediate string while the user types.
        /// </summary>
        internal TextBox _dashboardContentFontColorTextBox;
        /// <summary>
        /// The background and highlight colour boxes each have their own TextChanged handler, which
        /// runs on every edit.
        /// </summary>
        internal TextBox _dashboardContentBackgroundColorTextBox;
        internal TextBox _dashboardHighlightColorTextBox;
        /// <summary>
        /// Wired to _dashboardHighlightOpacityPercentageSizeSpinner_ValueChanged.
        /// </summary>
        internal Xceed.Wpf.Toolkit.IntegerUpDown _dashboardHighlightOpacityPercentageSpinner;
        internal TextBox _addCaseCardAgeThresholdInMinutesTextBox;
        internal CheckBox _useCaseEtaValuesCheckBox;
        internal CheckBox _showLocalCasesOnlyCheckBox;
        internal CheckBox _appendSubjectToAmbulance;
        internal TextBox _dashboardLocalDeviceIdTextBox;
        internal TextBox _dashboardRemoteDeviceIdsTextBox;
        /// <summary>
        /// First child of the right-aligned footer, so it sits to the left of Save and Cancel. It
        /// is created with no content.
        /// </summary>
        internal Label _versionLabel;
        /// <summary>
        /// Click runs _saveButton_Click, and Cancel beside it runs _cancelButton_Click.
        /// </summary>
        internal Button _saveButton;
        internal Button _cancelButton;
        #endregion

        #region Layout
        /// <summary>
        /// Builds the whole window in code, with no XAML behind it. Every control must be created
        /// before the CreateTabItem call that lists it, because the params array takes the field's
        /// value at the moment of the call. A field still null at that point is passed as null,
        /// which the panel's Children.Add rejects. Tabs appear in the order they are added. The
        /// footer is docked to the bottom and added to the DockPanel before the tab control, so the
        /// tab control, as the last child, fills the remaining space. Adding the footer after the
        /// tab control would let the footer take the fill instead.
        /// </summary>
        private void InitializeComponent() {
            Loaded += Window_Loaded;
            Closing += Window_Closing;
            Closed += Window_Closed;

            _mainSettingsTabControl = new TabControl();

            // General settings.
            _generalSettingsTabControl = new TabControl();
            _enableTrackingCheckBox = new CheckBox();
            _enableWorkflowCheckbox = new CheckBox();
            _launchOnStartupCheckBox = new CheckBox();
            _enableSettingsPassword = new CheckBox();
            _logOutWhenSwitchingWindowsUsersCheckBox = new CheckBox();
            _uploadZippedLogFilesAsTxtCheckBox = new CheckBox();
            _remoteAlarmSpeakerCheckBox = new CheckBox();
            _remoteAlarmRelayCheckBox = new CheckBox();
            _enableAlertAudioBatchingCheckBox = new CheckBox();
            _pubNubPresenceTimeoutTextBox = new TextBox();
            _startupTabComboBox = new ComboBox();
            _startupPositionComboBox = new ComboBox();
            _enableCloseButtonCheckBox = new CheckBox();
            _enableNewMessageButtonCheckBox = new CheckBox();
            _enableReplyToMessageButtonCheckBox = new CheckBox();
            _enableForwardMessageButtonCheckBox = new CheckBox();
            _enableDeleteMessageButtonCheckBox = new CheckBox();
            _enableQuickMessageButtonCheckBox = new CheckBox();
            _enableWinClassicCompatibilityCheckBox = new CheckBox();
            _scrollBarWidthTextBox = new TextBox();
            _homeScreenButtonHeightSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _homeScreenButtonHeightSpinner.ValueChanged += _homeScreenButtonHeightSpinner_ValueChanged;
            _homeScreenFontSizeSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _homeScreenFontSizeSpinner.ValueChanged += _homeScreenFontSizeSpinner_ValueChanged;
            _tabButtonSizeSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _tabButtonSizeSpinner.ValueChanged += _tabButtonSizeSpinner_ValueChanged;
            _tabButtonFontSizeSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _tabButtonFontSizeSpinner.ValueChanged += _tabButtonFontSizeSpinner_ValueChanged;
            _tabButtonImageSizeSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _tabButtonImageSizeSpinner.ValueChanged += _tabButtonImageSizeSpinner_ValueChanged;
            _downloadSettingsFromServerCheckBox = new CheckBox();
            _enableMessengerCheckBox = new CheckBox();
            _enableVideoCallsCheckBox = new CheckBox();
            _enableCallHistoryCheckBox = new CheckBox();
            _monitorTypeComboBox = new ComboBox();
            _enableMrxDemoModeCheckBox = new CheckBox();
            _downloadHomeScreenConfigOnStartupCheckBox = new CheckBox();
            _enableAiDemoModeCheckBox = new CheckBox();
            _aiModelComboBox = new ComboBox();
            _awsAccessKeyTextBox = new PasswordBox();
            _awsSecretKeyTextBox = new PasswordBox();
            _aiMaxResponseTokenCountTextBox = new TextBox();
            _aiTemperatureTextBox = new TextBox();
            _aiToppTextBox = new TextBox();
            _aiFieldMappingPromptTextBox = new TextBox();
            _aiNarrativePromptTextBox = new TextBox();
            _messengerServerAddressPresetComboBox = new ComboBox();
            _messengerServerAddressPresetComboBox.SelectionChanged += _messengerServerAddressPresetComboBox_SelectionChanged;
            _messengerServerAddressTextBox = new TextBox();
            _enableProxyCheckBox = new CheckBox();
            _proxyAddressTextBox = new TextBox();
            _proxyPortTextBox = new TextBox();
            _enableProxyAuthenticationCheckBox = new CheckBox();
            _proxyUserNameTextBox = new TextBox();
            _proxyPasswordControl = new Telranor.Wpf.PasswordControl();
            _messengerMidatraProxyRadioButton = new RadioButton { GroupName = "MessengerProxy" };
            _messengerSystemProxyRadioButton = new RadioButton { GroupName = "MessengerProxy" };
            _pubNubMidatraProxyRadioButton = new RadioButton { GroupName = "PubNubProxy" };
            _pubNubSystemProxyRadioButton = new RadioButton { GroupName = "PubNubProxy" };
            _trackingMidatraProxyRadioButton = new RadioButton { GroupName = "TrackingProxy" };
            _trackingSystemProxyRadioButton = new RadioButton { GroupName = "TrackingProxy" };
            _workflowMidatraProxyRadioButton = new RadioButton { GroupName = "WorkflowProxy" };
            _workflowSystemProxyRadioButton = new RadioButton { GroupName = "WorkflowProxy" };
            _zoomMidatraProxyRadioButton = new RadioButton { GroupName = "ZoomProxy" };
            _zoomSystemProxyRadioButton = new RadioButton { GroupName = "ZoomProxy" };
            _logMidatraServiceRequestsCheckBox = new CheckBox();
            _enableTls1_0CheckBox = new CheckBox();

            _generalSettingsTabControl.Items.Add(CreateTabItem("General",
                _enableTrackingCheckBox, _enableWorkflowCheckbox, _launchOnStartupCheckBox, _enableSettingsPassword,
                _logOutWhenSwitchingWindowsUsersCheckBox, _uploadZippedLogFilesAsTxtCheckBox, _remoteAlarmSpeakerCheckBox,
                _remoteAlarmRelayCheckBox, _enableAlertAudioBatchingCheckBox, _pubNubPresenceTimeoutTextBox,
                _startupTabComboBox, _startupPositionComboBox, _enableCloseButtonCheckBox, _enableNewMessageButtonCheckBox,
                _enableReplyToMessageButtonCheckBox, _enableForwardMessageButtonCheckBox, _enableDeleteMessageButtonCheckBox,
                _enableQuickMessageButtonCheckBox, _enableWinClassicCompatibilityCheckBox, _scrollBarWidthTextBox,
                _homeScreenButtonHeightSpinner, _homeScreenFontSizeSpinner, _tabButtonSizeSpinner,
                _tabButtonFontSizeSpinner, _tabButtonImageSizeSpinner));
            _generalSettingsTabControl.Items.Add(CreateTabItem("Features",
                _downloadSettingsFromServerCheckBox, _enableMessengerCheckBox, _enableVideoCallsCheckBox,
                _enableCallHistoryCheckBox, _monitorTypeComboBox, _enableMrxDemoModeCheckBox,
                _downloadHomeScreenConfigOnStartupCheckBox, _enableAiDemoModeCheckBox));
            _generalSettingsTabControl.Items.Add(CreateTabItem("AI",
                _aiModelComboBox, _awsAccessKeyTextBox, _awsSecretKeyTextBox, _aiMaxResponseTokenCountTextBox,
                _aiTemperatureTextBox, _aiToppTextBox, _aiFieldMappingPromptTextBox, _aiNarrativePromptTextBox));
            _generalSettingsTabControl.Items.Add(CreateTabItem("Server",
                _messengerServerAddressPresetComboBox, _messengerServerAddressTextBox));
            _generalSettingsTabControl.Items.Add(CreateTabItem("Proxy",
                _enableProxyCheckBox, _proxyAddressTextBox, _proxyPortTextBox, _enableProxyAuthenticationCheckBox,
                _proxyUserNameTextBox, _proxyPasswordControl, _messengerMidatraProxyRadioButton,
                _messengerSystemProxyRadioButton, _pubNubMidatraProxyRadioButton, _pubNubSystemProxyRadioButton,
                _trackingMidatraProxyRadioButton, _trackingSystemProxyRadioButton, _workflowMidatraProxyRadioButton,
                _workflowSystemProxyRadioButton, _zoomMidatraProxyRadioButton, _zoomSystemProxyRadioButton,
                _logMidatraServiceRequestsCheckBox, _enableTls1_0CheckBox));

            // Messenger settings.
            _messengerSettingsTabControl = new TabControl();
            _userPasswordColumn = new GridViewColumn();
            var userGridView = new GridView();
            userGridView.Columns.Add(_userPasswordColumn);
            _userListView = new ListView {
                View = userGridView,
                ContextMenu = CreateContextMenu(
                    CreateMenuItem("Add", _addUserMenuItem_Click),
                    CreateMenuItem("Edit", _editUserMenuItem_Click),
                    CreateMenuItem("Delete", _deleteUserMenuItem_Click),
                    CreateMenuItem("Move Up", _moveUserUpMenuItem_Click),
                    CreateMenuItem("Move Down", _moveUserDownMenuItem_Click))
            };
            _userListView.MouseDoubleClick += _userListView_MouseDoubleClick;
            _userListView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnUserColumnHeaderClick));
            _addUserButton = new Button();
            _addUserButton.Click += _addUserButton_Click;
            _editUserButton = new Button();
            _editUserButton.Click += _editUserButton_Click;
            _deleteUserButton = new Button();
            _deleteUserButton.Click += _deleteUserButton_Click;
            _moveDownUserButton = new Button();
            _moveDownUserButton.Click += _moveDownUserButton_Click;
            _moveUpUserButton = new Button();
            _moveUpUserButton.Click += _moveUpUserButton_Click;
            _hidePasswordsButton = new Button();
            _hidePasswordsButton.Click += _hidePasswordsButton_Click;
            _showPasswordsButton = new Button();
            _showPasswordsButton.Click += _showPasswordsButton_Click;
            _autoLogInLastUserCheckBox = new CheckBox();
            _enableLoginUsernameFilterCheckBox = new CheckBox();
            _idleTimeoutTextBox = new TextBox();
            _idelTimeoutLabel = new Label();

            _initialAlarmDurationTextBox = new TextBox();
            _repeatAlarmDurationTextBox = new TextBox();
            _repeatAlarmIntervalTextBox = new TextBox();
            _snoozeDurationTextBox = new TextBox();
            _lowPriorityAlarmTypeComboBox = new ComboBox();
            _mediumPriorityAlarmTypeComboBox = new ComboBox();
            _highPriorityAlarmTypeComboBox = new ComboBox();
            _lowPriorityAlarmAudioPathTextBox = new TextBox();
            _lowPriorityAlarmBrowseButton = new Button();
            _lowPriorityAlarmBrowseButton.Click += _lowPriorityAlarmBrowseButton_Click;
            _lowPriorityAlarmPlayButton = new Button();
            _lowPriorityAlarmPlayButton.Click += _lowPriorityAlarmPlayButton_Click;
            _lowPriorityAlarmStopButton = new Button();
            _lowPriorityAlarmStopButton.Click += _lowPriorityAlarmStopButton_Click;
            _mediumPriorityAlarmAudioPathTextBox = new TextBox();
            _mediumPriorityAlarmBrowseButton = new Button();
            _mediumPriorityAlarmBrowseButton.Click += _mediumPriorityAlarmBrowseButton_Click;
            _mediumPriorityAlarmPlayButton = new Button();
            _mediumPriorityAlarmPlayButton.Click += _mediumPriorityAlarmPlayButton_Click;
            _mediumPriorityAlarmStopButton = new Button();
            _mediumPriorityAlarmStopButton.Click += _mediumPriorityAlarmStopButton_Click;
            _highPriorityAlarmAudioPathTextBox = new TextBox();
            _highPriorityAlarmBrowseButton = new Button();
            _highPriorityAlarmBrowseButton.Click += _highPriorityAlarmBrowseButton_Click;
            _highPriorityAlarmPlayButton = new Button();
            _highPriorityAlarmPlayButton.Click += _highPriorityAlarmPlayButton_Click;
            _highPriorityAlarmStopButton = new Button();
            _highPriorityAlarmStopButton.Click += _highPriorityAlarmStopButton_Click;
            _unacknowledgedAlarmDurationTextBox = new TextBox();
            _unacknowledgedAlarmIntervalTextBox = new TextBox();
            _unacknowlegedAlarmDelayTextBox = new TextBox();
            _unacknowledgedAlarmAudioPathTextBox = new TextBox();
            _unacknowledgedAlarmAudioBrowseButton = new Button();
            _unacknowledgedAlarmAudioBrowseButton.Click += _unacknowledgedAlarmAudioBrowseButton_Click;
            _unacknowledgedAlarmAudioPlayButton = new Button();
            _unacknowledgedAlarmAudioPlayButton.Click += _unacknowledgedAlarmAudioPlayButton_Click;
            _unacknowledgedAlarmAudioStopButton = new Button();
            _unacknowledgedAlarmAudioStopButton.Click += _unacknowledgedAlarmAudioStopButton_Click;
            _linkedAlarmDeviceIdsTextBox = new TextBox();

            _messengerVideoDeviceComboBox = new ComboBox();
            _messengerVideoDeviceComboBox.SelectionChanged += _messengerVideoDeviceComboBox_SelectionChanged;
            _messengerAudioDeviceComboBox = new ComboBox();
            _messengerMaxVideoDurationTextBox = new TextBox();
            _messengerVideoResolutionCombobox = new ComboBox();
            _messengerVideoResolutionCombobox.SelectionChanged += _messengerVideoResolutionCombobox_SelectionChanged;
            _messengerVideoFramerateTextBox = new TextBox();
            _messengerVideoBitrateTextBox = new TextBox();
            _messengerVideoWidthTextBox = new TextBox();
            _messengerVideoHeightTextBox = new TextBox();
            _messengerVideoBitCountTextBox = new TextBox();

            _folderMonitorListView = new ListView {
                View = new GridView(),
                ContextMenu = CreateContextMenu(
                    CreateMenuItem("Add", _addFolderMonitorMenuItem_Click),
                    CreateMenuItem("Edit", _editFolderMonitorMenuItem_Click),
                    CreateMenuItem("Delete", _deleteFolderMonitorMenuItem_Click))
            };
            _folderMonitorListView.MouseDoubleClick += _folderMonitorListView_MouseDoubleClick;
            _folderMonitorListView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnFolderMonitorColumnHeaderClick));
            _addFolderMonitorButton = new Button();
            _addFolderMonitorButton.Click += _addFolderMonitorButton_Click;
            _editFolderMonitorButton = new Button();
            _editFolderMonitorButton.Click += _editFolderMonitorButton_Click;
            _deleteFolderMonitorButton = new Button();
            _deleteFolderMonitorButton.Click += _deleteFolderMonitorButton_Click;
            _exportFolderMonitorsButton = new Button();
            _exportFolderMonitorsButton.Click += _exportFolderMonitorsButton_Click;

            _availableDevicesDataGrid = new DataGrid();
            _availableDevicesDataGrid.MouseDoubleClick += _availableDestinationsDataGrid_MouseDoubleClick;
            _spinner = new Telranor.Wpf.Spinner();
            _addDeviceButton = new Button();
            _addDeviceButton.Click += _addDeviceButton_Click;
            _removeDeviceButton = new Button();
            _removeDeviceButton.Click += _removeDeviceButton_Click;
            _groupsDataGrid = new DataGrid();
            _groupsDataGrid.MouseDoubleClick += _groupsDataGrid_MouseDoubleClick;
            _newGroupButton = new Button();
            _newGroupButton.Click += _newGroupButton_Click;
            _editGroupButton = new Button();
            _editGroupButton.Click += _editGroupButton_Click;
            _deleteGroupButton = new Button();
            _deleteGroupButton.Click += _deleteGroupButton_Click;

            _checkForNewMessagesIntervalTextBox = new TextBox();
            _getMessageStatusIntervalTextBox = new TextBox();
            _deleteIncomingMessagesDelayTextBox = new TextBox();
            _deleteIncomingMessagesTimeUnitComboBox = new ComboBox();
            _deleteOutgoingMessagesDelayTextBox = new TextBox();
            _deleteOutgoingMessagesTimeUnitComboBox = new ComboBox();
            _deleteUnsentMessagesDelayTextBox = new TextBox();
            _deleteUnsentMessagesTimeUnitComboBox = new ComboBox();
            _retrySendUnsentMessagesDelayTextBox = new TextBox();
            _retrySendUnsentMessagesTimeUnitComboBox = new ComboBox();
            _maximizeWhenAutoSendingCheckBox = new CheckBox();
            _enableDeviceStorageFileAttachments = new CheckBox();
            _enableVideoAttachments = new CheckBox();
            _enablePhotoAttachments = new CheckBox();
            _enableAudioAttachments = new CheckBox();
            _enableFormAttachments = new CheckBox();
            _enableMonitorDataAttachments = new CheckBox();

            _quickMessageListView = new ListView {
                View = new GridView(),
                ContextMenu = CreateContextMenu(
                    CreateMenuItem("Add", _addQuickMessageMenuItem_Click),
                    CreateMenuItem("Edit", _editQuickMessageMenuItem_Click),
                    CreateMenuItem("Delete", _deleteQuickMessageMenuItem_Click),
                    CreateMenuItem("Move Up", _moveQuickMessageUpMenuItem_Click),
                    CreateMenuItem("Move Down", _moveQuickMessageDownMenuItem_Click))
            };
            _quickMessageListView.MouseDoubleClick += _quickMessageListView_MouseDoubleClick;
            _quickMessageListView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnQuickMessageColumnHeaderClick));
            _addQuickMessageButton = new Button();
            _addQuickMessageButton.Click += _addQuickMessageButton_Click;
            _editQuickMessageButton = new Button();
            _editQuickMessageButton.Click += _editQuickMessageButton_Click;
            _deleteQuickMessageButton = new Button();
            _deleteQuickMessageButton.Click += _deleteQuickMessageButton_Click;
            _moveDownQuickMessageButton = new Button();
            _moveDownQuickMessageButton.Click += _moveDownQuickMessageButton_Click;
            _moveUpQuickMessageButton = new Button();
            _moveUpQuickMessageButton.Click += _moveUpQuickMessageButton_Click;

            _quickTextListView = new ListView {
                View = new GridView(),
                ContextMenu = CreateContextMenu(
                    CreateMenuItem("Add", _addQuickTextMenuItem_Click),
                    CreateMenuItem("Edit", _editQuickTextMenuItem_Click),
                    CreateMenuItem("Delete", _deleteQuickTextMenuItem_Click),
                    CreateMenuItem("Move Up", _moveQuickTextUpMenuItem_Click),
                    CreateMenuItem("Move Down", _moveQuickTextDownMenuItem_Click))
            };
            _quickTextListView.MouseDoubleClick += _quickTextListView_MouseDoubleClick;
            _quickTextListView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnQuickTextColumnHeaderClick));
            _addQuickTextButton = new Button();
            _addQuickTextButton.Click += _addQuickTextButton_Click;
            _editQuickTextButton = new Button();
            _editQuickTextButton.Click += _editQuickTextButton_Click;
            _deleteQuickTextButton = new Button();
            _deleteQuickTextButton.Click += _deleteQuickTextButton_Click;
            _moveDownQuickTextButton = new Button();
            _moveDownQuickTextButton.Click += _moveDownQuickTextButton_Click;
            _moveUpQuickTextButton = new Button();
            _moveUpQuickTextButton.Click += _moveUpQuickTextButton_Click;

            _messengerSettingsTabControl.Items.Add(CreateTabItem("Users",
                _userListView, _addUserButton, _editUserButton, _deleteUserButton, _moveDownUserButton,
                _moveUpUserButton, _hidePasswordsButton, _showPasswordsButton, _autoLogInLastUserCheckBox,
                _enableLoginUsernameFilterCheckBox, _idleTimeoutTextBox, _idelTimeoutLabel));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Alarms",
                _initialAlarmDurationTextBox, _repeatAlarmDurationTextBox, _repeatAlarmIntervalTextBox,
                _snoozeDurationTextBox, _lowPriorityAlarmTypeComboBox, _mediumPriorityAlarmTypeComboBox,
                _highPriorityAlarmTypeComboBox, _lowPriorityAlarmAudioPathTextBox, _lowPriorityAlarmBrowseButton,
                _lowPriorityAlarmPlayButton, _lowPriorityAlarmStopButton, _mediumPriorityAlarmAudioPathTextBox,
                _mediumPriorityAlarmBrowseButton, _mediumPriorityAlarmPlayButton, _mediumPriorityAlarmStopButton,
                _highPriorityAlarmAudioPathTextBox, _highPriorityAlarmBrowseButton, _highPriorityAlarmPlayButton,
                _highPriorityAlarmStopButton, _unacknowledgedAlarmDurationTextBox, _unacknowledgedAlarmIntervalTextBox,
                _unacknowlegedAlarmDelayTextBox, _unacknowledgedAlarmAudioPathTextBox, _unacknowledgedAlarmAudioBrowseButton,
                _unacknowledgedAlarmAudioPlayButton, _unacknowledgedAlarmAudioStopButton, _linkedAlarmDeviceIdsTextBox));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Video",
                _messengerVideoDeviceComboBox, _messengerAudioDeviceComboBox, _messengerMaxVideoDurationTextBox,
                _messengerVideoResolutionCombobox, _messengerVideoFramerateTextBox, _messengerVideoBitrateTextBox,
                _messengerVideoWidthTextBox, _messengerVideoHeightTextBox, _messengerVideoBitCountTextBox));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Folder Monitors",
                _folderMonitorListView, _addFolderMonitorButton, _editFolderMonitorButton,
                _deleteFolderMonitorButton, _exportFolderMonitorsButton));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Devices",
                _availableDevicesDataGrid, _spinner, _addDeviceButton, _removeDeviceButton));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Groups",
                _groupsDataGrid, _newGroupButton, _editGroupButton, _deleteGroupButton));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Messages",
                _checkForNewMessagesIntervalTextBox, _getMessageStatusIntervalTextBox, _deleteIncomingMessagesDelayTextBox,
                _deleteIncomingMessagesTimeUnitComboBox, _deleteOutgoingMessagesDelayTextBox,
                _deleteOutgoingMessagesTimeUnitComboBox, _deleteUnsentMessagesDelayTextBox,
                _deleteUnsentMessagesTimeUnitComboBox, _retrySendUnsentMessagesDelayTextBox,
                _retrySendUnsentMessagesTimeUnitComboBox, _maximizeWhenAutoSendingCheckBox,
                _enableDeviceStorageFileAttachments, _enableVideoAttachments, _enablePhotoAttachments,
                _enableAudioAttachments, _enableFormAttachments, _enableMonitorDataAttachments));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Quick Messages",
                _quickMessageListView, _addQuickMessageButton, _editQuickMessageButton, _deleteQuickMessageButton,
                _moveDownQuickMessageButton, _moveUpQuickMessageButton));
            _messengerSettingsTabControl.Items.Add(CreateTabItem("Quick Texts",
                _quickTextListView, _addQuickTextButton, _editQuickTextButton, _deleteQuickTextButton,
                _moveDownQuickTextButton, _moveUpQuickTextButton));

            // VoIP settings.
            _videoSettingsTabControl = new TabControl();
            _ringTonePathTextBox = new TextBox();
            _ringTonePathBrowseButton = new Button();
            _ringTonePathBrowseButton.Click += _ringTonePathBrowseButton_Click;
            _ringTonePlayButton = new Button();
            _ringTonePlayButton.Click += _ringTonePlayButton_Click;
            _ringToneStopButton = new Button();
            _ringToneStopButton.Click += _ringToneStopButton_Click;
            _enableXpCompatibilityAudioModeCheckBox = new CheckBox();
            _speakerphoneRadioButton = new RadioButton { GroupName = "AudioDeviceMode" };
            _headsetRadioButton = new RadioButton { GroupName = "AudioDeviceMode" };
            _speakerphoneMicComboBox = new ComboBox();
            _speakerphoneSpeakerComboBox = new ComboBox();
            _headsetMicComboBox = new ComboBox();
            _headsetSpeakerComboBox = new ComboBox();
            _micLevelSlider = new Slider();
            _micLevelTextBox = new TextBox();
            _zoomAlwaysMuteMicWhenJoinVoipCheckBox = new CheckBox();
            _zoomAutoAdjustMicCheckBox = new CheckBox();
            _zoomAutoJoinAudioCheckBox = new CheckBox();
            _zoomHoldSpaceKeyToSpeakCheckBox = new CheckBox();
            _zoomMicOrginalInputCheckBox = new CheckBox();
            _zoomStereoAudioCheckBox = new CheckBox();
            _useLegacyZoomProtocolRadioButton = new RadioButton { GroupName = "ZoomProtocol" };
            _useZoomCustomizedRadioButton = new RadioButton { GroupName = "ZoomProtocol" };
            _enableAutoAnswerCheckBox = new CheckBox();
            _enableSmsDestinationsCheckBox = new CheckBox();
            _enableEmailDestinationsCheckBox = new CheckBox();
            _enableSipDestinationsCheckBox = new CheckBox();
            _smsCallTimeoutTextBox = new TextBox();
            _enablePtzCheckBox = new CheckBox();
            _commPortComboBox = new ComboBox();
            _cameraModelComboBox = new ComboBox();
            _cameraIdTextBox = new TextBox();
            _cameraIpTextBox = new TextBox();
            _cameraUsernameTextBox = new TextBox();
            _cameraPasswordTextBox = new PasswordBox();
            _minPanSpeedTextBox = new TextBox();
            _maxPanSpeedTextBox = new TextBox();
            _minTiltSpeedTextBox = new TextBox();
            _maxTiltSpeedTextBox = new TextBox();
            _minZoomSpeedTextBox = new TextBox();
            _maxZoomSpeedTextBox = new TextBox();
            _flipLocalPtzXaxisCheckBox = new CheckBox();
            _localPreset1NameTextBox = new TextBox();
            _remotePreset1NameTextBox = new TextBox();
            _localPreset2NameTextBox = new TextBox();
            _remotePreset2NameTextBox = new TextBox();
            _localPreset3NameTextBox = new TextBox();
            _remotePreset3NameTextBox = new TextBox();
            _noVideoRecordingRadioButton = new RadioButton();
            _recordLocalVideoRadioButton = new RadioButton();
            _recordRemoteVideoRadioButton = new RadioButton();
            _recordCombinedVideoRadioButton = new RadioButton();
            _recordVideoFolderTextBox = new TextBox();
            _videoDirectoryBrowseButton = new Button();
            _videoDirectoryBrowseButton.Click += _videoDirectoryBrowseButton_Click;
            column_2 = new ColumnDefinition();
            _cameraListView = new ListView();
            var cameraGrid = new Grid();
            cameraGrid.ColumnDefinitions.Add(new ColumnDefinition());
            cameraGrid.ColumnDefinitions.Add(column_2);
            Grid.SetColumn(_cameraListView, 1);
            cameraGrid.Children.Add(_cameraListView);
            _maxVideoGridRowCountTextBox = new TextBox();
            _maxVideoGridColumnCountTextBox = new TextBox();
            _zoomAlwaysShowNameOnVideoCheckBox = new CheckBox();
            _zoomFaceBeautyEffectCheckBox = new CheckBox();
            _zoomVideoMirrorEffectCheckBox = new CheckBox();
            _zoomHardwareEncodeCheckBox = new CheckBox();
            _zoomHdVideoCheckBox = new CheckBox();

            _videoSettingsTabControl.Items.Add(CreateTabItem("Audio",
                _ringTonePathTextBox, _ringTonePathBrowseButton, _ringTonePlayButton, _ringToneStopButton,
                _enableXpCompatibilityAudioModeCheckBox, _speakerphoneRadioButton, _headsetRadioButton,
                _speakerphoneMicComboBox, _speakerphoneSpeakerComboBox, _headsetMicComboBox, _headsetSpeakerComboBox,
                _micLevelSlider, _micLevelTextBox, _zoomAlwaysMuteMicWhenJoinVoipCheckBox, _zoomAutoAdjustMicCheckBox,
                _zoomAutoJoinAudioCheckBox, _zoomHoldSpaceKeyToSpeakCheckBox, _zoomMicOrginalInputCheckBox,
                _zoomStereoAudioCheckBox, _useLegacyZoomProtocolRadioButton, _useZoomCustomizedRadioButton,
                _enableAutoAnswerCheckBox));
            _videoSettingsTabControl.Items.Add(CreateTabItem("Destinations",
                _enableSmsDestinationsCheckBox, _enableEmailDestinationsCheckBox, _enableSipDestinationsCheckBox,
                _smsCallTimeoutTextBox));
            _videoSettingsTabControl.Items.Add(CreateTabItem("PTZ",
                _enablePtzCheckBox, _commPortComboBox, _cameraModelComboBox, _cameraIdTextBox, _cameraIpTextBox,
                _cameraUsernameTextBox, _cameraPasswordTextBox, _minPanSpeedTextBox, _maxPanSpeedTextBox,
                _minTiltSpeedTextBox, _maxTiltSpeedTextBox, _minZoomSpeedTextBox, _maxZoomSpeedTextBox,
                _flipLocalPtzXaxisCheckBox, _localPreset1NameTextBox, _remotePreset1NameTextBox,
                _localPreset2NameTextBox, _remotePreset2NameTextBox, _localPreset3NameTextBox, _remotePreset3NameTextBox));
            _videoSettingsTabControl.Items.Add(CreateTabItem("Recording",
                _noVideoRecordingRadioButton, _recordLocalVideoRadioButton, _recordRemoteVideoRadioButton,
                _recordCombinedVideoRadioButton, _recordVideoFolderTextBox, _videoDirectoryBrowseButton));
            _videoSettingsTabControl.Items.Add(CreateTabItem("Cameras", cameraGrid));
            _videoSettingsTabControl.Items.Add(CreateTabItem("Video",
                _maxVideoGridRowCountTextBox, _maxVideoGridColumnCountTextBox, _zoomAlwaysShowNameOnVideoCheckBox,
                _zoomFaceBeautyEffectCheckBox, _zoomVideoMirrorEffectCheckBox, _zoomHardwareEncodeCheckBox,
                _zoomHdVideoCheckBox));

            // Telemetry settings.
            _telemetrySettingsTabControl = new TabControl();
            _tlmDestinationDirectoryTextBox = new TextBox();
            _tlmDestinationDirectoryBrowseButton = new Button();
            _tlmDestinationDirectoryBrowseButton.Click += _tlmDestinationDirectoryBrowseButton_Click;
            _monitorDiscoveryDurationTextBox = new TextBox();
            _maxRalberenMonitorDataAgeInSecondsTextBox = new TextBox();
            _maxRalberenMonitorDataCountTextBox = new TextBox();
            _ralberenMonitorDataPollingIntervalTextBox = new TextBox();
            _maxRalberenMonitorDataPollingDurationTextBox = new TextBox();
            _lifenetTabItem = new TabItem { Header = "LIFENET" };
            _maxLifenetRecordAgeTextBox = new TextBox();
            _maxLifenetRecordAgeUnitsComboBox = new ComboBox();
            _maxLifenetRecordCountTextBox = new TextBox();
            _lifenetRecordPollingIntervalTextBox = new TextBox();
            _maxLifenetRecordPollingDurationTextBox = new TextBox();
            _zentevikTabItem = new TabItem { Header = "Zentevik" };
            _corsiumBaseUrlTextBox = new TextBox();
            _corsiumUsernameTextBox = new TextBox();
            _corsiumPasswordPasswordBox = new PasswordBox();
            _corsiumOrganizationNameTextBox = new TextBox();
            _corsiumMonitorSerialNumberTextBox = new TextBox();
            _maxCorsiumMonitorDataAgeInSecondsTextBox = new TextBox();
            _maxCorsiumMonitorDataCountTextBox = new TextBox();
            _corsiumMonitorDataPollingIntervalTextBox = new TextBox();
            _maxCorsiumMonitorDataPollingDurationTextBox = new TextBox();

            _telemetrySettingsTabControl.Items.Add(CreateTabItem("General",
                _tlmDestinationDirectoryTextBox, _tlmDestinationDirectoryBrowseButton, _monitorDiscoveryDurationTextBox));
            _telemetrySettingsTabControl.Items.Add(CreateTabItem("RALBEREN",
                _maxRalberenMonitorDataAgeInSecondsTextBox, _maxRalberenMonitorDataCountTextBox,
                _ralberenMonitorDataPollingIntervalTextBox, _maxRalberenMonitorDataPollingDurationTextBox));
            FillTabItem(_lifenetTabItem,
                _maxLifenetRecordAgeTextBox, _maxLifenetRecordAgeUnitsComboBox, _maxLifenetRecordCountTextBox,
                _lifenetRecordPollingIntervalTextBox, _maxLifenetRecordPollingDurationTextBox);
            _telemetrySettingsTabControl.Items.Add(_lifenetTabItem);
            _telemetrySettingsTabControl.Items.Add(_zentevikTabItem);
            _telemetrySettingsTabControl.Items.Add(CreateTabItem("Corsium",
                _corsiumBaseUrlTextBox, _corsiumUsernameTextBox, _corsiumPasswordPasswordBox,
                _corsiumOrganizationNameTextBox, _corsiumMonitorSerialNumberTextBox,
                _maxCorsiumMonitorDataAgeInSecondsTextBox, _maxCorsiumMonitorDataCountTextBox,
                _corsiumMonitorDataPollingIntervalTextBox, _maxCorsiumMonitorDataPollingDurationTextBox));

            // Tracking settings.
            _trackingSettingsTabControl = new TabControl();
            _enableDemoModeCheckBox = new CheckBox();
            _displayTrackingInSeparateWindowCheckBox = new CheckBox();
            _showMessageSubjectCheckBox = new CheckBox();
            _showArrivedDistanceThresholdOnMapCheckBox = new CheckBox();
            _timeToRemoveArrivedAmbulanceInSecondsTextBox = new TextBox();
            _mapProviderComboBox = new ComboBox();
            _showTrackingAfterReceivingTrackingMessageCheckBox = new CheckBox();
            _showTrackingScreenAfterAmbulanceArrivesCheckBox = new CheckBox();
            _alwaysShowLocalDevicePositionOnMapCheckBox = new CheckBox();
            _takeTrafficIntoAccountForEtaCheckBox = new CheckBox();
            _useSnappedGpsCoordinatesForEtaCheckBox = new CheckBox();
            _gpsSnapBufferSizeTextBox = new TextBox();
            _snapRadiusSizeTextBox = new TextBox();
            _tidySnapGpsClustersCheckBox = new CheckBox();
            _etaAverageWindowSizeTextBox = new TextBox();
            _tripPositionUpdateIntervalInSecondsTextBox = new TextBox();
            _tripEtaUpdateIntervalInTripPositionUpdates = new TextBox();
            _outboundTrackingResumeTimeoutInMinutesTextBox = new TextBox();
            _initialAmbulanceAlarmDurationTextBox = new TextBox();
            _autoDismissAmbulanceAlarmDelayTextBox = new TextBox();
            _ambulanceArrivedAlarmTypeComboBox = new ComboBox();
            _ambulanceArrivedAlarmAudioPathTextBox = new TextBox();
            _ambulanceArrivedAlarmBrowseButton = new Button();
            _ambulanceArrivedAlarmBrowseButton.Click += _ambulanceArrivedAlarmBrowseButton_Click;
            _ambulanceArrivedAlarmPlayButton = new Button();
            _ambulanceArrivedAlarmPlayButton.Click += _ambulanceArrivedAlarmPlayButton_Click;
            _ambulanceArrivedAlarmStopButton = new Button();
            _ambulanceArrivedAlarmStopButton.Click += _ambulanceArrivedAlarmStopButton_Click;

            _trackingSettingsTabControl.Items.Add(CreateTabItem("General",
                _enableDemoModeCheckBox, _displayTrackingInSeparateWindowCheckBox, _showMessageSubjectCheckBox,
                _showArrivedDistanceThresholdOnMapCheckBox, _timeToRemoveArrivedAmbulanceInSecondsTextBox,
                _mapProviderComboBox, _showTrackingAfterReceivingTrackingMessageCheckBox,
                _showTrackingScreenAfterAmbulanceArrivesCheckBox, _alwaysShowLocalDevicePositionOnMapCheckBox,
                _takeTrafficIntoAccountForEtaCheckBox, _useSnappedGpsCoordinatesForEtaCheckBox,
                _gpsSnapBufferSizeTextBox, _snapRadiusSizeTextBox, _tidySnapGpsClustersCheckBox,
                _etaAverageWindowSizeTextBox, _tripPositionUpdateIntervalInSecondsTextBox,
                _tripEtaUpdateIntervalInTripPositionUpdates, _outboundTrackingResumeTimeoutInMinutesTextBox));
            _trackingSettingsTabControl.Items.Add(CreateTabItem("Alarms",
                _initialAmbulanceAlarmDurationTextBox, _autoDismissAmbulanceAlarmDelayTextBox,
                _ambulanceArrivedAlarmTypeComboBox, _ambulanceArrivedAlarmAudioPathTextBox,
                _ambulanceArrivedAlarmBrowseButton, _ambulanceArrivedAlarmPlayButton, _ambulanceArrivedAlarmStopButton));

            // Workflow settings.
            _workflowSettingsTabControl = new TabControl();
            _maxCaseToDownloadAgeTextBox = new TextBox();
            _maxCaseToDownloadAgeUnitsComboBox = new ComboBox();
            _caseDeleteThresholdTextBox = new TextBox();
            _caseDeleteThresholdUnitsComboBox = new ComboBox();
            _caseRetryThresholdTextBox = new TextBox();
            _caseRetryThresholdUnitsComboBox = new ComboBox();
            _caseDeleteUnsentThresholdTextBox = new TextBox();
            _caseDeleteUnsentThresholdUnitsComboBox = new ComboBox();
            _displayDebugInfoInTitleBarCheckBox = new CheckBox();
            _makeAllCaseControlsVisibleCheckBox = new CheckBox();
            _enablePreviewTemplateCheckBox = new CheckBox();
            _previewTemplateRolesTextBox = new TextBox();
            _suppressNotificationsToLinkedAlarmDevicesCheckBox = new CheckBox();
            _switchScreenOnNewCaseCheckBox = new CheckBox();
            _enableSettingTemplatesCheckBox = new CheckBox();
            _templateGuidsTextBox = new TextBox();
            _initialIncomingCaseAlarmDurationTextBox = new TextBox();
            _repeatIncomingCaseAlarmDurationTextBox = new TextBox();
            _repeatIncomingCaseAlarmIntervalTextBox = new TextBox();
            _initialCaseNotificationAlarmDurationTextBox = new TextBox();
            _repeatCaseNotificationAlarmDurationTextBox = new TextBox();
            _repeatCaseNotificationAlarmIntervalTextBox = new TextBox();
            _incomingCaseAlarmTypeComboBox = new ComboBox();
            _incomingCaseAlarmAudioPathTextBox = new TextBox();
            _incomingCaseAlarmBrowseButton = new Button();
            _incomingCaseAlarmBrowseButton.Click += _incomingCaseAlarmBrowseButton_Click;
            _incomingCaseAlarmPlayButton = new Button();
            _incomingCaseAlarmPlayButton.Click += _incomingCaseAlarmPlayButton_Click;
            _incomingCaseAlarmStopButton = new Button();
            _incomingCaseAlarmStopButton.Click += _incomingCaseAlarmStopButton_Click;
            _caseNotificationAlarmTypeComboBox = new ComboBox();
            _caseNotificationAlarmAudioPathTextBox = new TextBox();
            _caseNotificationAlarmBrowseButton = new Button();
            _caseNotificationAlarmBrowseButton.Click += _caseNotificationAlarmBrowseButton_Click;
            _caseNotificationAlarmPlayButton = new Button();
            _caseNotificationAlarmPlayButton.Click += _caseNotificationAlarmPlayButton_Click;
            _caseNotificationAlarmStopButton = new Button();
            _caseNotificationAlarmStopButton.Click += _caseNotificationAlarmStopButton_Click;
            _enableDashboardCheckBox = new CheckBox();
            _runInDashboardModeCheckBox = new CheckBox();
            _makeDashboardWindowTopmostCheckBox = new CheckBox();
            _showDashboardInSeparateWindowCheckBox = new CheckBox();
            _enableDashboardExportCheckBox = new CheckBox();
            _dashboardExportPathTextBox = new TextBox();
            _dashboardExportPathBrowseButton = new Button();
            _dashboardExportPathBrowseButton.Click += _dashboardExportPathBrowseButton_OnClick;
            _enableDashboardImportCheckBox = new CheckBox();
            _dashboardImportPathTextBox = new TextBox();
            _dashboardImportPathBrowseButton = new Button();
            _dashboardImportPathBrowseButton.Click += _dashboardImportPathBrowseButton_OnClick;
            _useLocalDashboardSortOrderCheckBox = new CheckBox();
            _dashboardHeaderFontComboBox = new ComboBox();
            _dashboardHeaderFontComboBox.SelectionChanged += _dashboardHeaderFontComboBox_SelectionChanged;
            _dashboardHeaderFontSizeSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _dashboardHeaderFontSizeSpinner.ValueChanged += _dashboardHeaderFontSizeSpinner_ValueChanged;
            _dashboardHeaderBoldCheckBox = new CheckBox();
            _dashboardHeaderBoldCheckBox.Click += _dashboardHeaderBoldCheckBox_OnClick;
            _dashboardHeaderFontColorTextBox = new TextBox();
            _dashboardHeaderFontColorTextBox.TextChanged += _dashboardHeaderFontColorTextBox_OnTextChanged;
            _dashboardContentFontComboBox = new ComboBox();
            _dashboardContentFontComboBox.SelectionChanged += _dashboardFontComboBox_SelectionChanged;
            _dashboardContentFontSizeSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _dashboardContentFontSizeSpinner.ValueChanged += _dashboardFontSizeSpinner_ValueChanged;
            _dashboardContentBoldCheckBox = new CheckBox();
            _dashboardContentBoldCheckBox.Click += _dashboardBoldCheckBox_OnClick;
            _priorityDeterminesContentFontColorCheckBox = new CheckBox();
            _priorityDeterminesContentFontColorCheckBox.Checked += _priorityDeterminesContentFontColorCheckBox_OnChecked;
            _priorityDeterminesContentFontColorCheckBox.Unchecked += _priorityDeterminesContentFontColorCheckBox_OnUnchecked;
            _dashboardContentFontColorTextBox = new TextBox();
            _dashboardContentFontColorTextBox.TextChanged += _dashboardFontColorTextBox_OnTextChanged;
            _dashboardContentBackgroundColorTextBox = new TextBox();
            _dashboardContentBackgroundColorTextBox.TextChanged += _dashboardContentBackgroundColorTextBox_OnTextChanged;
            _dashboardHighlightColorTextBox = new TextBox();
            _dashboardHighlightColorTextBox.TextChanged += _dashboardHighlightColorTextBox_OnTextChanged;
            _dashboardHighlightOpacityPercentageSpinner = new Xceed.Wpf.Toolkit.IntegerUpDown();
            _dashboardHighlightOpacityPercentageSpinner.ValueChanged += _dashboardHighlightOpacityPercentageSizeSpinner_ValueChanged;
            _addCaseCardAgeThresholdInMinutesTextBox = new TextBox();
            _useCaseEtaValuesCheckBox = new CheckBox();
            _showLocalCasesOnlyCheckBox = new CheckBox();
            _appendSubjectToAmbulance = new CheckBox();
            _dashboardLocalDeviceIdTextBox = new TextBox();
            _dashboardRemoteDeviceIdsTextBox = new TextBox();

            _workflowSettingsTabControl.Items.Add(CreateTabItem("Cases",
                _maxCaseToDownloadAgeTextBox, _maxCaseToDownloadAgeUnitsComboBox, _caseDeleteThresholdTextBox,
                _caseDeleteThresholdUnitsComboBox, _caseRetryThresholdTextBox, _caseRetryThresholdUnitsComboBox,
                _caseDeleteUnsentThresholdTextBox, _caseDeleteUnsentThresholdUnitsComboBox,
                _displayDebugInfoInTitleBarCheckBox, _makeAllCaseControlsVisibleCheckBox, _enablePreviewTemplateCheckBox,
                _previewTemplateRolesTextBox, _suppressNotificationsToLinkedAlarmDevicesCheckBox,
                _switchScreenOnNewCaseCheckBox, _enableSettingTemplatesCheckBox, _templateGuidsTextBox));
            _workflowSettingsTabControl.Items.Add(CreateTabItem("Alarms",
                _initialIncomingCaseAlarmDurationTextBox, _repeatIncomingCaseAlarmDurationTextBox,
                _repeatIncomingCaseAlarmIntervalTextBox, _initialCaseNotificationAlarmDurationTextBox,
                _repeatCaseNotificationAlarmDurationTextBox, _repeatCaseNotificationAlarmIntervalTextBox,
                _incomingCaseAlarmTypeComboBox, _incomingCaseAlarmAudioPathTextBox, _incomingCaseAlarmBrowseButton,
                _incomingCaseAlarmPlayButton, _incomingCaseAlarmStopButton, _caseNotificationAlarmTypeComboBox,
                _caseNotificationAlarmAudioPathTextBox, _caseNotificationAlarmBrowseButton,
                _caseNotificationAlarmPlayButton, _caseNotificationAlarmStopButton));
            _workflowSettingsTabControl.Items.Add(CreateTabItem("Dashboard",
                _enableDashboardCheckBox, _runInDashboardModeCheckBox, _makeDashboardWindowTopmostCheckBox,
                _showDashboardInSeparateWindowCheckBox, _enableDashboardExportCheckBox, _dashboardExportPathTextBox,
                _dashboardExportPathBrowseButton, _enableDashboardImportCheckBox, _dashboardImportPathTextBox,
                _dashboardImportPathBrowseButton, _useLocalDashboardSortOrderCheckBox, _dashboardHeaderFontComboBox,
                _dashboardHeaderFontSizeSpinner, _dashboardHeaderBoldCheckBox, _dashboardHeaderFontColorTextBox,
                _dashboardContentFontComboBox, _dashboardContentFontSizeSpinner, _dashboardContentBoldCheckBox,
                _priorityDeterminesContentFontColorCheckBox, _dashboardContentFontColorTextBox,
                _dashboardContentBackgroundColorTextBox, _dashboardHighlightColorTextBox,
                _dashboardHighlightOpacityPercentageSpinner, _addCaseCardAgeThresholdInMinutesTextBox,
                _useCaseEtaValuesCheckBox, _showLocalCasesOnlyCheckBox, _appendSubjectToAmbulance,
                _dashboardLocalDeviceIdTextBox, _dashboardRemoteDeviceIdsTextBox));

            _mainSettingsTabControl.Items.Add(new TabItem { Header = "General", Content = _generalSettingsTabControl });
            _mainSettingsTabControl.Items.Add(new TabItem { Header = "Messenger", Content = _messengerSettingsTabControl });
            _mainSettingsTabControl.Items.Add(new TabItem { Header = "VoIP", Content = _videoSettingsTabControl });
            _mainSettingsTabControl.Items.Add(new TabItem { Header = "Telemetry", Content = _telemetrySettingsTabControl });
            _mainSettingsTabControl.Items.Add(new TabItem { Header = "MPGS", Content = _trackingSettingsTabControl });
            _mainSettingsTabControl.Items.Add(new TabItem { Header = "Workflow", Content = _workflowSettingsTabControl });

            // Footer.
            _versionLabel = new Label();
            _saveButton = new Button { Content = "Save" };
            _saveButton.Click += _saveButton_Click;
            _cancelButton = new Button { Content = "Cancel" };
            _cancelButton.Click += _cancelButton_Click;

            var footer = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            footer.Children.Add(_versionLabel);
            footer.Children.Add(_saveButton);
            footer.Children.Add(_cancelButton);

            var root = new DockPanel();
            DockPanel.SetDock(footer, Dock.Bottom);
            root.Children.Add(footer);
            root.Children.Add(_mainSettingsTabControl);
            Content = root;
        }

        /// <summary>
        /// Wraps the given elements in a new tab item and uses the header as is. Passing an element
        /// that already sits in another panel throws, because an element can have only one parent.
        /// </summary>
        private static TabItem CreateTabItem(object header, params UIElement[] elements) {
            // The header is typed as object, so a string or any other content can be used.
            var tabItem = new TabItem { Header = header };
            // Shares the page-building step with FillTabItem, so tabs created here and tab items
            // filled directly end up with the same structure.
            FillTabItem(tabItem, elements);
            return tabItem;
        }

        /// <summary>
        /// Stacks the elements vertically in the order given, and adds a vertical scroll bar only
        /// when the content is taller than the tab. Any content the tab item already had is
        /// replaced. An empty list gives an empty, scrollable panel.
        /// </summary>
        private static void FillTabItem(TabItem tabItem, params UIElement[] elements) {
            // A fresh panel on each call means no two tabs ever share a panel.
            var panel = new StackPanel();
            foreach(UIElement element in elements) {
                // Keeps the given order, so CreateTabItem("Server", combo, box) puts the combo
                // above the box.
                panel.Children.Add(element);
            }
            // Without the ScrollViewer, a StackPanel taller than the window would be clipped
            // rather than scrolled.
            tabItem.Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Menu items appear in the order passed. Each MenuItem can belong to only one menu, so
        /// each list builds its own items.
        /// </summary>
        private static ContextMenu CreateContextMenu(params MenuItem[] menuItems) {
            // A new menu for every call, so each list owns its own menu.
            var contextMenu = new ContextMenu();
            foreach(MenuItem menuItem in menuItems) {
                // The menu order follows the arguments. For the user list it is Add, Edit, Delete,
                // Move Up and Move Down.
                contextMenu.Items.Add(menuItem);
            }
            return contextMenu;
        }

        /// <summary>
        /// The handler is attached exactly once here. The same handler method may also be wired to
        /// a button elsewhere, so the menu item and the button run the same code.
        /// </summary>
        private static MenuItem CreateMenuItem(string header, RoutedEventHandler click) {
            // The header string becomes the text shown for the item.
            var menuItem = new MenuItem { Header = header };
            // Adds the handler rather than replacing one, and it runs whenever the item is chosen.
            menuItem.Click += click;
            return menuItem;
        }
        #endregion
    }
}
