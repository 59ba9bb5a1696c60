using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// One chat of a case: its messages, and a box to write a new one. Enter or the send button
    /// raise MessageSent with the text.
    /// </summary>
    public class ChatWindow : Window
    {
        private readonly ListBox _messageListBox;
        private readonly TextBox _messageTextBox;

        public ObservableCollection<ChatMessage> Messages { get; }
        public Action<string> MessageSent;

        public ChatWindow(string title, IEnumerable<ChatMessage> messages)
        {
            Title = title;
            Style = Helper.Get<Style>("DefaultWindowStyle");
            Messages = new ObservableCollection<ChatMessage>(messages);

            _messageListBox = new ListBox { ItemsSource = Messages, Margin = new Thickness(5) };
            _messageTextBox = new TextBox { Style = Helper.Get<Style>("DefaultTextBoxStyle"), Margin = new Thickness(5), AcceptsReturn = false };
            _messageTextBox.KeyDown += MessageTextBoxOnKeyDown;
            var sendButton = Helper.CreateButton("Send", "check_gray_64x64.png", "CaseButtonStyle");
            sendButton.Click += (sender, args) => Send();

            var inputPanel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(sendButton, System.Windows.Controls.Dock.Right);
            inputPanel.Children.Add(sendButton);
            inputPanel.Children.Add(_messageTextBox);

            var root = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(inputPanel, System.Windows.Controls.Dock.Bottom);
            root.Children.Add(inputPanel);
            root.Children.Add(_messageListBox);
            Content = root;

            Loaded += (sender, args) => ScrollToLastMessage();
        }

        public void AddMessage(ChatMessage message)
        {
            Messages.Add(message);
            ScrollToLastMessage();
        }

        private void ScrollToLastMessage()
        {
            if (Messages.Count > 0)
            {
                _messageListBox.ScrollIntoView(Messages[Messages.Count - 1]);
            }
        }

        private void MessageTextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Send();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Blank text is not sent.
        /// </summary>
        private void Send()
        {
            var text = _messageTextBox.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            _messageTextBox.Clear();
            MessageSent?.Invoke(text);
        }
    }
}
