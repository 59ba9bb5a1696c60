/*
 * Records which item and alert type a HandleAlertMessage referred to, stamped with the UTC time
 * the record was made.
 */
using Telranor.eNet.Messenger;
using PubNubSdk.Messages;
using System;

namespace Telranor.eNet.Alert
{
    public class CachedHandleAlertMessage
    {
        public DateTime CachedTime { get; set; }
        public AlertType AlertType { get; set; }
        public string ItemId { get; set; }

        public CachedHandleAlertMessage(HandleAlertMessage message, AlertType alertType)
        {
            CachedTime = DateTime.UtcNow;
            AlertType = alertType;
            ItemId = message.ItemId;
        }
    }
}
