/*
 * Declares a message list that invokes Action callbacks when a message is opened or deleted, plus
 * a service that sends a quick message asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace Telranor.eNet.Messenger
{
    public interface IMessageListControl
    {
        Action<Message> OpenedMessage { get; set; }
        Action<Message> DeletedMessage { get; set; }
        void ShowReadMessageWindow(Message message);
        Device GetDeviceById(int deviceId);
    }

    public interface IMessageService
    {
        Task SendQuickMessage(VelnoTor.Config.QuickMessage quickMessage);
    }
}
