using System;
using System.Threading.Tasks;
using System.Windows;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Messenger.Forwarding
{
    /// <summary>
    /// Shows the routing dialog for a captured PDF and hands the file to <see cref="AttachmentManager"/>
    /// for the chosen case, reporting whether the attach succeeded.
    /// </summary>
    public class PdfRoutingPrompt : IPdfRoutingPrompt
    {
        private readonly CaseListControl _caseListControl;
        private readonly AttachmentManager _attachmentManager;

        public PdfRoutingPrompt(CaseListControl caseListControl, AttachmentManager attachmentManager)
        {
            _caseListControl = caseListControl;
            _attachmentManager = attachmentManager;
        }

        public async Task<PdfRoutingOutcome> PromptAsync(PdfRoutingRequest request)
        {
            // Bring the main window forward first, then use it as the dialog's owner.
            var mainWindow = Application.Current?.MainWindow as MainWindow;
            mainWindow?.BringToFront();

            // Open cases and templates are read when the dialog opens, not when the file was
            // captured.
            var dialog = new RoutingDialog(
                request.FileName,
                _caseListControl.GetOpenCaseWindows(),
                _caseListControl.MenuTemplates)
            { Owner = mainWindow };

            // A dialog closed without a button and an explicit Cancel both count as Cancelled.
            if (dialog.ShowDialog() != true || dialog.Action == RoutingDialog.RoutingAction.Cancel)
                return PdfRoutingOutcome.Cancelled;

            // For CreateNew this opens the new case window before anything is attached. A later
            // Failed does not close it.
            var target = ResolveTargetCase(dialog);
            if (target == null)
                return PdfRoutingOutcome.Failed;

            var control = await GetAttachmentControlAsync(target);
            if (control == null)
                return PdfRoutingOutcome.Failed;

            // Wait for the control's own completion signal rather than a guessed delay.
            var callback = new CapturingAttachmentCallback(control);
            try
            {
                // Only exceptions thrown here become Failed. Completion reports failures that are
                // signalled later.
                _attachmentManager.ProcessAttachment(callback, new Attachment(request.FilePath, true), false);
            }
            catch
            {
                return PdfRoutingOutcome.Failed;
            }

            // Resolves when the control reports all attachments processed. The result is true only
            // if the last attachment it reported succeeded.
            return await callback.Completion ? PdfRoutingOutcome.Attached : PdfRoutingOutcome.Failed;
        }

        private CaseWindow ResolveTargetCase(RoutingDialog dialog)
        {
            if (dialog.Action == RoutingDialog.RoutingAction.AttachExisting)
                return dialog.SelectedCase;

            if (dialog.Action == RoutingDialog.RoutingAction.CreateNew && dialog.SelectedTemplate?.TemplateEntity != null)
            {
                var template = dialog.SelectedTemplate.TemplateEntity;
                return _caseListControl.ShowCaseWindow(template.Guid, template.Revision, dialog.SelectedTemplate.StartArguments);
            }

            return null;
        }

        private static async Task<IAttachmentCallback> GetAttachmentControlAsync(CaseWindow caseWindow)
        {
            // A freshly opened case may not have its TemplateControl ready yet: let the dispatcher
            // reach Loaded priority and try once more.
            var control = caseWindow.TemplateControl?.GetAttachmentControl();
            // Retried once only. If the control is still missing after the dispatcher reaches
            // Loaded priority, the attach is Failed.
            if (control == null && Application.Current != null)
            {
                await Application.Current.Dispatcher.InvokeAsync(
                    () => { }, System.Windows.Threading.DispatcherPriority.Loaded);
                control = caseWindow.TemplateControl?.GetAttachmentControl();
            }
            return control;
        }
    }
}
