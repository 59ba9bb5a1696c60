/*
 * Hosts the view a TemplateControl builds for one case and manages the window's lifetime around
 * it. On load, the window fits itself to the screen, applies the case, evaluates the case's name
 * pattern and then applies start arguments. Closing a case whose status is Started is held back
 * behind a modeless Yes/No prompt unless a skip flag is set. An optional one-shot timer from
 * server settings closes the window on its own. OnClosed tears down the timer, the prompt and the
 * template view.
 */
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.Utilities;
using NLog;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Application = System.Windows.Application;
using Size = System.Windows.Size;
using Telranor.eNet.Workflow.CaseNaming;
using SystemSize = System.Drawing.Size;

namespace Telranor.eNet.Workflow;

/// <summary>
/// Interaction logic for CaseWindow.xaml
/// </summary>
public partial class CaseWindow : Window
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly ServerSettingsService _serverSettingsService;
    private readonly Timer _closeWindowTimer;

    public TemplateControl TemplateControl { get; private set; }

    public Size ChatWindowSize;
    public bool IsChatWindowMaximized { get; set; }
    /// <summary>
    /// Starts true, turns false in OnLoaded and true again in OnClosed, so it reads true both
    /// before the window loads and after it closes.
    /// </summary>
    public bool IsClosed { get; private set; } = true;
    /// <summary>
    /// Set just before a close that must not ask for confirmation: by the prompt's Yes button and
    /// by the auto-close timer.
    /// </summary>
    private bool _skipCloseConfirmation;

    private PromptWindow _confirmationPrompt;

    /// <summary>
    /// TemplateControl is assigned first because GenerateTitle and CreateView read it. The
    /// auto-close timer starts only when settings exist and give a positive number of seconds; for
    /// example, 300 becomes 300000 ms. A period of 0 makes the timer fire only once.
    /// </summary>
    public CaseWindow(TemplateControl templateControl, ServerSettingsService serverSettingsService)
    {
        TemplateControl = templateControl;

        InitializeComponent();

        Loaded += OnLoaded;
        Closing += OnClosing;
        Closed += OnClosed;

        Title = GenerateTitle();

        Content = templateControl.CreateView(this);

        _serverSettingsService = serverSettingsService;

        if (_serverSettingsService?.CloseCaseWindowAfterTimeInSeconds > 0)
        {
            _closeWindowTimer = new Timer(CloseWindowTimer);
            _closeWindowTimer.Change(Convert.ToInt32(TimeSpan.FromSeconds(_serverSettingsService.CloseCaseWindowAfterTimeInSeconds).TotalMilliseconds), 0);
        }
    }

    /// <summary>
    /// Cancelling here keeps the window open while the prompt waits for an answer. Yes sets the
    /// skip flag and calls Close again, and that second close goes through.
    /// </summary>
    private void OnClosing(object sender, CancelEventArgs e)
    {
        if (!_skipCloseConfirmation && TemplateControl.Case?.StatusId == CaseStatusId.Started)
        {
            ShowCloseConfirmationPrompt();

            e.Cancel = true;
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Database.Entities.Case caseEntity = TemplateControl.Case;

        _logger.Info($"Case window for case (server id: #{caseEntity?.ServerId}; client id: {caseEntity?.ClientId}; seq #: {caseEntity?.SequenceNumber} loaded");

        SystemSize currentScreenWorkingAreaSize = this.GetCurrentScreenWorkingAreaSize();

        // A window taller than its screen's working area has its Top set to 0 and is shrunk to
        // that height.
        if (Height > currentScreenWorkingAreaSize.Height)
        {
            Top = 0;
            Height = currentScreenWorkingAreaSize.Height;
        }

        IsClosed = false;

        _logger.Debug($"Applying case #{TemplateControl.Case?.SequenceNumber} to template control");
        TemplateControl.ApplyCase();
        _logger.Debug($"Updating view statuses to template control for case #{TemplateControl.Case?.SequenceNumber}");
        TemplateControl.UpdateViewStatuses();
        _logger.Debug($"Finished case #{TemplateControl.Case?.SequenceNumber} window load operations");

        // Errors while evaluating the name, including a null case, are logged here, and
        // ApplyStartArguments still runs afterwards.
        try
        {
            if (!string.IsNullOrEmpty(caseEntity.NamePattern))
            {
                // The evaluated pattern becomes the case name and is pushed to the info banner and
                // to the case's view model.
                var eval = new ExpressionParser(caseEntity.NamePattern, TemplateControl.CaseType, TemplateControl);
                string str = eval.GetValue();
                caseEntity.Name = str;
                TemplateControl.InfoBanner.UpdateCaseName(caseEntity.Name);
                TemplateControl?.CaseService?.UpdateCaseViewModel(caseEntity);
            }
        }
        catch (Exception exception)
        {
            _logger.Error(exception, "Error updating case name header on CaseWindow loaded.");
        }

        TemplateControl.ApplyStartArguments();
    }

    /// <summary>
    /// Runs once the close is final. The prompt's handlers are detached before the prompt is
    /// closed, so the prompt no longer calls back into this window. TemplateControl is null after
    /// this method.
    /// </summary>
    private void OnClosed(object sender, EventArgs eventArgs)
    {
        IsClosed = true;

        if (_closeWindowTimer != null)
        {
            _closeWindowTimer.Dispose();
        }

        if (_confirmationPrompt != null)
        {
            _confirmationPrompt.YesButtonClicked -= ConfirmationPromptYesButtonClicked;
            _confirmationPrompt.NoButtonClicked -= ConfirmationPromptNoButtonClicked;

            if (!_confirmationPrompt.IsClosed)
            {
                _confirmationPrompt.Close();
            }

            _confirmationPrompt = null;
        }

        TemplateControl.UninitializeView();
        TemplateControl = null;
    }

    public Point GetClickPosition(MouseButtonEventArgs e)
    {
        return Dpi.Scale(PointToScreen(e.GetPosition(this)));
    }

    public void UpdateTitle()
    {
        Title = GenerateTitle();
    }

    private string GenerateTitle()
    {
        string title = TemplateControl.Name ?? "";

        if (Globals.Settings.Workflow.DisplayDebugInfoInWindowTitleBar)
        {
            title += $" - (Rev.{TemplateControl.Revision})" + ((TemplateControl.Case == null) ? "" : $" - (Server Id: {TemplateControl.Case.ServerId}) - (Local Id: {TemplateControl.Case.Id})");
        }

        return title;
    }

    public void ScrollIntoView(string controlName)
    {
        TemplateControl.ScrollIntoView(controlName);
    }

    /// <summary>
    /// At most one prompt exists at a time. A new prompt is built only if none exists or the last
    /// one was closed; otherwise the open prompt is brought to the front. Show opens it modelessly,
    /// so OnClosing has already returned with the close cancelled by the time the user answers.
    /// </summary>
    private void ShowCloseConfirmationPrompt()
    {
        if (_confirmationPrompt == null || _confirmationPrompt.IsClosed)
        {
            _confirmationPrompt = new PromptWindow
            {
                Owner = this,
                Title = "Confirm",
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png",
                Text = "Are you sure you want to discard this case?",
                ShowYesButton = true,
                ShowNoButton = true
            };

            _confirmationPrompt.YesButtonClicked += ConfirmationPromptYesButtonClicked;
            _confirmationPrompt.NoButtonClicked += ConfirmationPromptNoButtonClicked;

            _confirmationPrompt.Show();
        }
        else
        {
            _confirmationPrompt.Activate();
        }
    }

    private void ConfirmationPromptYesButtonClicked(object sender, EventArgs args)
    {
        _skipCloseConfirmation = true;
        Close();
    }

    /// <summary>
    /// Only the prompt closes; the case window stays open because its close was already cancelled.
    /// </summary>
    private void ConfirmationPromptNoButtonClicked(object sender, EventArgs args)
    {
        _confirmationPrompt.Close();
    }

    /// <summary>
    /// Runs on a thread-pool thread, so the close is marshalled through the dispatcher. The skip
    /// flag is set first so a Started case closes without the prompt.
    /// </summary>
    private void CloseWindowTimer(object state)
    {
        _logger.Info($"Closing case window #{TemplateControl.Case?.ServerId} due to opened time {_serverSettingsService.CloseCaseWindowAfterTimeInSeconds} seconds");
        _skipCloseConfirmation = true;
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            Close();
        }));
    }

    /// <summary>
    /// The working area of the screen that the window's top-left corner is on.
    /// </summary>
    private SystemSize GetCurrentScreenWorkingAreaSize()
    {
        return Dpi.GetWorkingAreaRectangle(new System.Drawing.Point((int)Left, (int)Top)).Size;
    }
}
