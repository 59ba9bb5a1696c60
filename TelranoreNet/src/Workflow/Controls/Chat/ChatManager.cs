using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// The chats of a team control: the team's group chat and a private chat with each member.
    /// Keeps the messages, the unread counts on the badges, and one window per open chat; a sent
    /// message becomes a Send chat event of the team control.
    /// </summary>
    public class ChatManager
    {
        private readonly TeamControl _teamControl;
        private readonly TemplateControl _templateControl;
        private readonly List<ChatMessage> _messages = new List<ChatMessage>();
        private readonly Dictionary<string, ChatWindow> _chatWindows = new Dictionary<string, ChatWindow>();

        public ChatBadge GroupChatBadge { get; set; }

        public ChatManager(TeamControl teamControl, TemplateControl templateControl)
        {
            _teamControl = teamControl;
            _templateControl = templateControl;
        }

        private int LocalDeviceId => _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id;

        /// <summary>
        /// The chat a message belongs to: a private message to the chat of its two devices.
        /// </summary>
        private string GetChatControlName(ChatMessage message)
        {
            if (!message.IsPrivate)
            {
                return ChatUtils.GROUP_CHAT_CONTROL_NAME;
            }
            var partner = message.IsIncoming ? message.Sender : message.Recipient;
            return ChatUtils.GetPrivateChatControlName(LocalDeviceId, partner?.Id ?? 0);
        }

        /// <summary>
        /// A message of an event that was added before (same ClientId) is not added again.
        /// </summary>
        public void AddChatMessage(ChatMessage message)
        {
            var clientId = message.ChatEvent?.ClientId;
            if (clientId != null && _messages.Any(m => m.ChatEvent?.ClientId == clientId))
            {
                return;
            }
            _messages.Add(message);

            if (_chatWindows.TryGetValue(GetChatControlName(message), out var chatWindow))
            {
                chatWindow.AddMessage(message);
                MarkAsRead(new[] { message });
            }

            UpdateBadges(message);
        }

        private void UpdateBadges(ChatMessage message)
        {
            if (!message.IsIncoming)
            {
                return;
            }

            if (message.IsPrivate)
            {
                var teamDevice = _teamControl.TeamMembers.FirstOrDefault(d => d.Id == message.Sender?.Id);
                if (teamDevice != null)
                {
                    UpdateUnreadMessageCount(true, teamDevice);
                    _teamControl.UpdateUnreadMessageCount(teamDevice);
                }
            }
            else
            {
                UpdateUnreadMessageCount(false, null);
            }
        }

        /// <summary>
        /// isPrivate: the count of the member's unread private messages goes to the member; else
        /// the count of unread group messages goes to the group chat badge.
        /// </summary>
        public void UpdateUnreadMessageCount(bool isPrivate, TeamDevice teamDevice)
        {
            if (isPrivate)
            {
                if (teamDevice != null)
                {
                    teamDevice.UnreadMessageCount = _messages.Count(m => m.IsPrivate && m.IsIncoming && !m.IsRead && m.Sender?.Id == teamDevice.Id);
                }
            }
            else if (GroupChatBadge != null)
            {
                GroupChatBadge.UnreadMessageCount = _messages.Count(m => !m.IsPrivate && m.IsIncoming && !m.IsRead);
            }
        }

        public bool IsChatWindowOpen(string chatControlName)
        {
            return chatControlName != null && _chatWindows.ContainsKey(chatControlName);
        }

        /// <summary>
        /// isPrivate: the private chat with the member; else the group chat.
        /// </summary>
        public void ShowChatWindow(bool isPrivate, Device member)
        {
            if (isPrivate)
            {
                if (member == null)
                {
                    return;
                }
                ShowChatWindow(ChatUtils.GetPrivateChatControlName(LocalDeviceId, member.Id), member);
            }
            else
            {
                ShowChatWindow(ChatUtils.GROUP_CHAT_CONTROL_NAME, null);
            }
        }

        public void ShowChatWindow(string chatControlName)
        {
            if (ChatUtils.IsPrivateChatControl(chatControlName))
            {
                var member = _templateControl.GetDeviceById(ChatUtils.GetPrivateChatPartnerId(chatControlName, LocalDeviceId));
                if (member != null)
                {
                    ShowChatWindow(chatControlName, member);
                }
            }
            else if (chatControlName == ChatUtils.GROUP_CHAT_CONTROL_NAME)
            {
                ShowChatWindow(chatControlName, null);
            }
        }

        private void ShowChatWindow(string chatControlName, Device member)
        {
            if (_chatWindows.TryGetValue(chatControlName, out var openWindow))
            {
                openWindow.Activate();
                return;
            }

            var messages = _messages.Where(m => GetChatControlName(m) == chatControlName).ToList();
            var caseWindow = _templateControl.CaseWindow;
            var chatWindow = new ChatWindow(member == null ? "Group Chat" : "Chat with " + member.Alias, messages)
            {
                Owner = caseWindow
            };
            if (caseWindow != null)
            {
                if (caseWindow.ChatWindowSize.Width > 0 && caseWindow.ChatWindowSize.Height > 0)
                {
                    chatWindow.Width = caseWindow.ChatWindowSize.Width;
                    chatWindow.Height = caseWindow.ChatWindowSize.Height;
                }
                chatWindow.WindowState = caseWindow.IsChatWindowMaximized ? WindowState.Maximized : WindowState.Normal;
            }

            chatWindow.MessageSent += async text => await SendChatMessageAsync(text, member);
            chatWindow.Closed += (sender, args) =>
            {
                _chatWindows.Remove(chatControlName);
                if (caseWindow != null)
                {
                    caseWindow.IsChatWindowMaximized = chatWindow.WindowState == WindowState.Maximized;
                    if (chatWindow.WindowState == WindowState.Normal)
                    {
                        caseWindow.ChatWindowSize = new Size(chatWindow.Width, chatWindow.Height);
                    }
                }
            };

            _chatWindows.Add(chatControlName, chatWindow);
            chatWindow.Show();
            MarkAsRead(messages);
        }

        private void MarkAsRead(IEnumerable<ChatMessage> messages)
        {
            foreach (var message in messages.Where(m => m.IsIncoming && !m.IsRead).ToList())
            {
                message.IsRead = true;
                if (message.ChatEvent != null)
                {
                    message.ChatEvent.IsRead = true;
                }
                if (message.ChatEventId > 0)
                {
                    _templateControl.CaseService.SetChatEventIsRead(message.ChatEventId, true);
                }
                UpdateBadges(message);
            }
        }

        /// <summary>
        /// The Send event names the team control; applying it adds the message to the chat. Then
        /// the template's onSentChatMessage or onSentPrivateChatMessage events are added.
        /// </summary>
        private async Task SendChatMessageAsync(string text, Device recipient)
        {
            var chatEvent = new ChatEvent
            {
                SubTypeId = EventSubTypeId.Send,
                ControlName = _teamControl.Name,
                DecryptedText = text,
                IsPrivate = recipient != null,
                IsRead = true,
                CaseId = _templateControl.Case.Id
            };
            if (recipient != null)
            {
                chatEvent.Destinations.Add(new ChatEventDestination { DeviceId = recipient.Id });
            }

            await _templateControl.AddEventAsync(chatEvent);
            await _templateControl.AddEventsAsync(recipient != null
                ? _teamControl.OnSentPrivateChatMessage?.ToCaseEvents(_teamControl.Name)
                : _teamControl.OnSentChatMessage?.ToCaseEvents(_teamControl.Name));
        }

        /// <summary>
        /// After an upload the stored event replaces the one the message was made from.
        /// </summary>
        public void UpdateChatMessageEvent(CaseEvent caseEvent)
        {
            if (!(caseEvent is ChatEvent chatEvent))
            {
                return;
            }

            var message = _messages.FirstOrDefault(m => m.ChatEvent?.ClientId == chatEvent.ClientId);
            if (message != null)
            {
                message.ChatEvent = chatEvent;
                message.ChatEventId = chatEvent.Id;
            }
        }

        public void CloseChatWindows()
        {
            foreach (var chatWindow in _chatWindows.Values.ToList())
            {
                chatWindow.Close();
            }
            _chatWindows.Clear();
        }
    }
}
