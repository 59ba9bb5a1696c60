/*
 * Wraps one message or a batch of messages for sending, together with a state from States, and
 * gives each instance a numeric id for ToString output.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Messenger
{
	public class SendItem
	{
		private static int _nextId = 0;

		public enum States
		{
			Created,
			PopulateSenderDevice,
			PopulateFacilities,
			AddToDatabase,
			AddingToDatabase,
			AddedToDatabase,
			Send,
			Sending,
			ErrorSending,
			Sent,
			RemoveFromQue
		}

		private readonly int _id;
		public List<Message> Messages { get; }
		public States State { get; set; }

		public SendItem(Message message)
		{
			// Ids come from a static counter that starts at 0 and rises by one with each
			// construction, across both constructors.
			_id = _nextId++;

			Messages = new List<Message>();
			Messages.Add(message);
		}

		public SendItem(List<Message> batchMessages)
		{
			_id = _nextId++;

			// The caller's list is stored as is, so later changes to it show up in Messages.
			Messages = batchMessages;
		}

		public override string ToString()
		{
			var idString = "";
			foreach (var message in Messages)
			{
				idString += message.Id;
				idString += ", ";
			}
			// For example, ids 5 and 7 give "5, 7" once the trailing separator is trimmed.
			idString = idString.TrimEnd(',', ' ');

            if (Messages.Count == 0)
                idString = "none";

            return $"[id: {_id}; state: {State}; msg_ids: {idString}]";
		}
	}
}
