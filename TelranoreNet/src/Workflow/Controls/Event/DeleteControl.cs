/*
 * Builds the delete button for an event and asks for confirmation before raising DeleteConfirmed.
 * Clicking the button opens a Yes/No PromptWindow owned by the case window, and only a Yes answer
 * reaches the subscribers. CreateView must run before Disable, because Disable uses the button
 * that CreateView creates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranor.eNet.Windows;

namespace Telranor.eNet.Workflow.Controls.Event
{
	public class DeleteControl
	{
		/// <summary>
		/// Public delegate field. It is invoked only from the Yes handler, and a null value means
		/// Yes just closes the prompt.
		/// </summary>
		public Action DeleteConfirmed;

		private readonly TemplateControl _templateControl;
		private readonly string _eventText;
		private Button _button;
		private PromptWindow _confirmationPrompt;

		public DeleteControl(TemplateControl templateControl, string eventText)
		{
			_templateControl = templateControl;
			_eventText = eventText;
		}

		public FrameworkElement CreateView(int creatorDeviceId)
		{
			_button = new Button
			{
				Content = new Image
				{
					Source = new BitmapImage(new Uri("/Resources/Buttons/HighResImages/delete_gray_64x64.png", UriKind.Relative)),
					Height = 32, Width = 32, Margin = new Thickness (5, 0, 5, 0)
				},
				Style = Helper.Get<Style>("CaseContentButtonStyle"),
				FontSize = 14,
				Margin = new Thickness(25, 0, 0, 0)
			};

			// Hidden rather than Collapsed, so the button still takes its place in the dock and
			// the row looks the same for every user.
			if (!_templateControl.IsCreatorOrAdmin(creatorDeviceId))
				_button.Visibility = Visibility.Hidden;

			DockPanel.SetDock(_button, System.Windows.Controls.Dock.Right);
			_button.Click += (sender, args) => {
				ShowConfirmationPrompt(_eventText);
			};

			return _button;
		}

		public void ShowConfirmationPrompt(string eventMenuText)
		{
			// Keeps one prompt at a time: a prompt that is still open is activated again rather
			// than stacked with a second one.
			if (_confirmationPrompt == null || _confirmationPrompt.IsClosed)
			{
				_confirmationPrompt = new PromptWindow
				{
					Owner = _templateControl.CaseWindow,
					Title = "Delete Event",
					MinWidth = 400,
					Image = "/Resources/Buttons/HighResImages/delete_gray_64x64.png",
					Text = "Delete '" + eventMenuText + "' event?",
					ShowYesButton = true,
					ShowNoButton = true
				};
				// The prompt is closed before DeleteConfirmed runs, so the deletion handlers run
				// with no dialog still open.
				_confirmationPrompt.YesButtonClicked += (sender, args) => {
					_confirmationPrompt.Close();
					DeleteConfirmed?.Invoke();
				};

				_confirmationPrompt.NoButtonClicked += (sender, args) => {
					_confirmationPrompt.Close();
				};
				_confirmationPrompt.Show();
			}
			else
				_confirmationPrompt.Activate();
		}

		public void Disable()
		{
			_button.IsEnabled = false;
		}
	}
}
