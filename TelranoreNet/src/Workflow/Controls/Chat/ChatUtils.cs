namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// Names of the chats of a case: the team's group chat is "Chat"; a private chat between two
    /// devices is "PrivateChat_{lower id}_{higher id}", the same name on both devices.
    /// </summary>
    public static class ChatUtils
    {
        public const string GROUP_CHAT_CONTROL_NAME = "Chat";
        private const string PRIVATE_CHAT_PREFIX = "PrivateChat_";

        public static bool IsChatControl(string controlName)
        {
            return controlName == GROUP_CHAT_CONTROL_NAME || IsPrivateChatControl(controlName);
        }

        public static bool IsPrivateChatControl(string controlName)
        {
            return controlName != null && controlName.StartsWith(PRIVATE_CHAT_PREFIX);
        }

        public static string GetPrivateChatControlName(int deviceId1, int deviceId2)
        {
            return deviceId1 < deviceId2
                ? $"{PRIVATE_CHAT_PREFIX}{deviceId1}_{deviceId2}"
                : $"{PRIVATE_CHAT_PREFIX}{deviceId2}_{deviceId1}";
        }

        /// <summary>
        /// The other device of a private chat, seen from localDeviceId; 0 for any other name.
        /// </summary>
        public static int GetPrivateChatPartnerId(string controlName, int localDeviceId)
        {
            if (!IsPrivateChatControl(controlName))
            {
                return 0;
            }

            var ids = controlName.Substring(PRIVATE_CHAT_PREFIX.Length).Split('_');
            if (ids.Length != 2 || !int.TryParse(ids[0], out var id1) || !int.TryParse(ids[1], out var id2))
            {
                return 0;
            }
            return id1 == localDeviceId ? id2 : id1;
        }
    }
}
