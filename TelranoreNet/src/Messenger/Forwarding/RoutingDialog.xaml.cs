using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranor.eNet.Properties;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// Asks where a PDF dropped into a watched folder should go: onto a case that is already open,
    /// onto a brand new case, or nowhere.
    ///
    /// It offers a button for every open case and a button for every template.
    /// </summary>
    public partial class RoutingDialog : Window
    {
        /// <summary>
        /// What the operator chose.
        /// </summary>
        public enum RoutingAction
        {
            /// <summary>Nothing was chosen, or the dialog was closed without a choice.</summary>
            Cancel,
            /// <summary>
            /// SelectedCase is set.
            /// </summary>
            AttachExisting,
            /// <summary>
            /// SelectedTemplate is set.
            /// </summary>
            CreateNew
        }

        /// <summary>A way to refer to an already-open case without convincing WPF a CaseWindow is a button.</summary>
        public class CaseItem
        {
            /// <summary>
            /// Null for preview items.
            /// </summary>
            public CaseWindow CaseWindow { get; }

            public string DisplayName { get; }

            public CaseItem(CaseWindow caseWindow)
            {
                CaseWindow = caseWindow;

                // Case could be null; defensive, but prevents false NullReferenceWarning on TemplateControl
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                var caseName = caseWindow?.TemplateControl?.Case?.Name;
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                // Falls back to the case type, then to "Case", when the name is null or blank. A
                // null caseWindow gives "Case".
                DisplayName = string.IsNullOrWhiteSpace(caseName)
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                    ? caseWindow?.TemplateControl?.CaseType ?? "Case"
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                    : caseName;
            }

            /// <summary>Preview only.</summary>
            internal CaseItem(string displayName)
            {
                DisplayName = displayName;
            }
        }

        public class TemplateItem
        {
            public TemplateViewModel Template { get; }

            public string DisplayName { get; }

            public TemplateItem(TemplateViewModel template)
            {
                Template = template;
                // Falls back to the template entity name, then to "New Case". A null template
                // gives "New Case".
                DisplayName = string.IsNullOrWhiteSpace(template?.DisplayName)
                    ? template?.TemplateEntity?.Name ?? "New Case"
                    : template.DisplayName;
            }

            /// <summary>Preview only.</summary>
            internal TemplateItem(string displayName)
            {
                DisplayName = displayName;
            }
        }

        /// <summary>The operator's choice, as everything the caller needs to act on it.</summary>
        public RoutingAction Action { get; private set; }

        /// <summary>The open case to attach to; only meaningful for <see cref="RoutingAction.AttachExisting"/>.</summary>
        public CaseWindow SelectedCase { get; private set; }

        /// <summary>The template the new case comes from; only meaningful for <see cref="RoutingAction.CreateNew"/>.</summary>
        public TemplateViewModel SelectedTemplate { get; private set; }

        public string HeaderText { get; }

        /// <summary>Bound so an empty column is hidden rather than rendered as a blank gap.</summary>
        public bool HasExistingCases => ExistingCases.Count > 0;

        public bool HasNewCaseTemplates => NewCaseTemplates.Count > 0;

        public ObservableCollection<CaseItem> ExistingCases { get; } = new ObservableCollection<CaseItem>();

        public ObservableCollection<TemplateItem> NewCaseTemplates { get; } = new ObservableCollection<TemplateItem>();

        public RoutingDialog(string fileName,
            IEnumerable<CaseWindow> openCases,
            IEnumerable<TemplateViewModel> templates)
        {
            // The file name is shown in quotes as given, with no escaping or trimming.
            HeaderText = "Attach \"" + fileName + "\" to...";

            // A null list leaves its column empty, and the column is then hidden.
            if (openCases != null)
                foreach (var caseWindow in openCases)
                    ExistingCases.Add(new CaseItem(caseWindow));

            if (templates != null)
                foreach (var template in templates)
                    NewCaseTemplates.Add(new TemplateItem(template));

            // Both collections are filled before DataContext is set, so the first binding pass
            // sees them. HasExistingCases and HasNewCaseTemplates raise no change notification.
            InitializeComponent();
            DataContext = this;
            RestoreWindowSizeAndHookSave();
        }

        // Dialog without cases or templates, used by the preview only.
        internal RoutingDialog(string fileName)
        {
            HeaderText = "Attach \"" + fileName + "\" to...";

            InitializeComponent();
            DataContext = this;
            RestoreWindowSizeAndHookSave();
        }

        // Sample data for preview only.
        internal static RoutingDialog CreatePreview()
        {
            return new RoutingDialog("Pulsara Summary Report.pdf")
            {
                ExistingCases =
                {
                    new CaseItem("STEMI Alert - John Doe"),
                    new CaseItem("Stroke Activation - Jane Smith")
                },
                NewCaseTemplates =
                {
                    new TemplateItem("Smart Template - STEMI"),
                    new TemplateItem("Smart Template - Stroke"),
                    new TemplateItem("Smart Template - Trauma"),
                    new TemplateItem("General Intake")
                }
            };
        }

        // Restores the saved window size and saves it again when the dialog closes.
        private void RestoreWindowSizeAndHookSave()
        {
            var width = Properties.Settings.Default.AttachDialogWindowWidth;
            var height = Properties.Settings.Default.AttachDialogWindowHeight;
            // A saved size below 100, including an unset 0, is ignored and the XAML default of
            // 520×420 kept. A width of 80 keeps 520; a width of 600 is applied. MinWidth and
            // MinHeight still apply.
            if (width >= 100) Width = width;
            if (height >= 100) Height = height;

            Closed += (sender, e) =>
            {
                // Saved on every close, Cancel included.
                Properties.Settings.Default.AttachDialogWindowWidth = Width;
                Properties.Settings.Default.AttachDialogWindowHeight = Height;
                Properties.Settings.Default.Save();
            };
        }

        // The window has no chrome, so the title bar has to make it movable.
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is only called while it is
            // pressed.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void ExistingCase_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the item the template button was bound to.
            SelectedCase = ((CaseItem)((Button)sender).Tag).CaseWindow;
            Action = RoutingAction.AttachExisting;
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        private void NewCase_Click(object sender, RoutedEventArgs e)
        {
            SelectedTemplate = ((TemplateItem)((Button)sender).Tag).Template;
            Action = RoutingAction.CreateNew;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Action = RoutingAction.Cancel;
            // DialogResult is true for Cancel too, so callers must check Action. Escape reaches
            // here through IsCancel on the button. A close without any button leaves Action at its
            // default, Cancel, and ShowDialog returns false.
            DialogResult = true;
        }
    }
}
