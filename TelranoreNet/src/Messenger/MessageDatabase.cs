/*
 * Keeps messenger messages in a local SQLite file, split into a header table and a part table, and
 * runs most of its work on one background thread. Each public ...Async method wraps a private
 * worker in a lambda and queues it. TaskPump runs the queued work one item at a time in the order
 * it was added. Each worker reports its outcome by posting an event to the WPF dispatcher captured
 * at construction, so handlers run on the UI thread after the database work is done.
 * InitializeAsync has to be queued before anything else, because it opens the file, creates the
 * tables and runs the schema upgrades that later queries rely on. Reads rebuild Message objects
 * from a header plus its parts, decrypting subject and text when a row's encrypted column is set.
 */
using Telranor.Utilities;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Telranor.eNet.Messenger
{
	/// <summary>
	/// Each instance owns one database wrapper and one worker thread. Every queued task and event
	/// goes through these two and the UI dispatcher.
	/// </summary>
	public class MessageDatabase
	{
		private static Logger _logger = LogManager.GetCurrentClassLogger();

		public delegate void OnLoadedMessagesHandler(List<Message> messages);
		/// <summary>
		/// Raised on the UI thread once LoadMessages has read every header for the user, together
		/// with its parts.
		/// </summary>
		public event OnLoadedMessagesHandler OnLoadedMessages;

		public delegate void OnAddedMessageHandler(Message message, AddMessageReasons reason);
		/// <summary>
		/// Raised once for each message whose header or at least one part was newly stored. A
		/// message that was already fully stored does not raise it.
		/// </summary>
		public event OnAddedMessageHandler OnAddedMessage;

		public delegate void OnFinishedAddingMessagesHandler(List<Message> messages, AddMessageReasons reason);
		/// <summary>
		/// For a batch, this carries the whole list as it was passed in, including messages that
		/// were already stored. For AddMessageAsync it carries a one-item list and fires only if
		/// something new was stored.
		/// </summary>
		public event OnFinishedAddingMessagesHandler OnFinishedAddingMessages;

		public delegate void OnDeletedMessageHandler(Message message);
		/// <summary>
		/// Raised after both deletes have been attempted, even when either of them failed.
		/// </summary>
		public event OnDeletedMessageHandler OnDeletedMessage;

        public delegate Task OnUpdatedMessageTransactionIdHandler(int messageId, int transactionId);
		/// <summary>
		/// Raised after the header and part updates, whether or not they succeeded. The Task a
		/// handler returns is not awaited by this class.
		/// </summary>
		public event OnUpdatedMessageTransactionIdHandler OnUpdatedMessageTransactionId;

		public delegate void OnUpdatedMessagePartFlagsHandler(int transactionId, int partNumber, List<Flag> flags, FlagUpdateReasons flagUpdateReason);
		/// <summary>
		/// Carries only the flags that changed at least one row, not every flag that was requested.
		/// </summary>
		public event OnUpdatedMessagePartFlagsHandler OnUpdatedMessagePartFlags;

		public delegate void OnUpdatedMessageArrivedTimeHandler(int transactionId, DateTime arrivedTime);
		/// <summary>
		/// Raised only when at least one header row matched the transaction id.
		/// </summary>
		public event OnUpdatedMessageArrivedTimeHandler OnUpdatedMessageArrivedTime;


		/// <summary>
		/// Every statement goes through this wrapper. It is opened in Initialize with the file
		/// path, so no query can rely on it before the Initialize task has run.
		/// </summary>
		private SqliteDatabase _sqliteDatabase = new SqliteDatabase();
		private int _userVersion = -1;
		/// <summary>
		/// Neither flag is changed in this class, so every new subject and text part is encrypted
		/// and stored with encrypted set to 1. Reading goes by each row's own encrypted column
		/// instead of these flags.
		/// </summary>
		private bool _encryptSubject = true;
		private bool _encryptBody = true;

		private Thread _thread;
		/// <summary>
		/// First-in, first-out queue of pending work. TaskPump is its only consumer, so tasks never
		/// overlap and run in the order they were added.
		/// </summary>
		private BlockingCollection<System.Action> _taskQue;
		/// <summary>
		/// Captured at construction. Every event is posted through it, so handlers run on the UI
		/// thread and not on the database thread.
		/// </summary>
		private Dispatcher _uiDispatcher;


		public MessageDatabase()
		{
			InitializeThreading();
		}

		private void InitializeThreading()
		{
			// Application.Current must exist when the object is built, because its dispatcher is
			// read here. Outside a running WPF application this line throws.
			_uiDispatcher = Application.Current.Dispatcher;
			_taskQue = new BlockingCollection<System.Action>();
			_thread = new Thread(TaskPump);
			// A background thread does not keep the process alive. Tasks still queued when the
			// application exits are not run.
			_thread.IsBackground = true;
			_thread.Name = "DatabaseThread";
			_thread.Start();
		}

		private void AddAsyncTask(System.Action task)
		{
			_logger.Log(LogLevel.Trace, $"Adding database task: {task.Method.Name}; {_taskQue.Count} in que");
			_taskQue.Add(task);
		}

		private void TaskPump()
		{
			// GetConsumingEnumerable blocks while the queue is empty. It ends only after
			// CompleteAdding has been called and the queue has drained, so this loop is the whole
			// life of the thread.
			foreach (Action task in _taskQue.GetConsumingEnumerable())
			{
				_logger.Log(LogLevel.Trace, $"Executing database task: {task.Method.Name}; {_taskQue.Count} tasks remaining");
				// A task that throws is logged and the pump goes on, so later tasks still run.
				try
				{
					task();
				}
				catch (Exception ex)
				{
					_logger.Error(ex, $"Database task failed: {task.Method.Name}");
				}
			}
		}

		~MessageDatabase()
		{
			// Marks the queue complete, so TaskPump finishes the tasks still queued and then lets
			// the thread exit.
			_taskQue.CompleteAdding();
		}


		//-----------------------------------------------------
		// +++++++++++++++++++ Public Methods +++++++++++++++++
		//-----------------------------------------------------

		public void InitializeAsync()
		{
			// Queue this first. The pump is first-in, first-out, so every task queued after it
			// sees an opened database with an upgraded schema.
			AddAsyncTask(() => { Initialize(); });
		}

		private void Initialize()
		{
			_logger.Log(LogLevel.Info, "");
			_logger.Log(LogLevel.Info, "");
			_logger.Log(LogLevel.Info, "");
			_logger.Log(LogLevel.Info, "Initializing messages database...");
			string databaseFilePath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "MessageDatabase.sqlite");
			_sqliteDatabase.Initialize(databaseFilePath);
			// The SQLite version is only written to the log. The return value is not used.
			GetSqliteVersion();
			// This is read before CreateTables. A brand-new file reports 0, so UpdateDatabase then
			// runs every upgrade step on the tables that were just created.
			_userVersion = GetUserVersion();
			// IF NOT EXISTS makes this do nothing on a file that already has both tables.
			CreateTables();
			UpdateDatabase();
		}

		/// <summary>
		/// The device id is captured by the lambda, and only the headers matching it are loaded
		/// when the task runs.
		/// </summary>
		public void LoadMessagesAsync(int loggedInUserDeviceId)
		{
			AddAsyncTask(() => { LoadMessages(loggedInUserDeviceId); });
		}

		private void LoadMessages(int loggedInUserDeviceId)
		{
			_logger.Log(LogLevel.Info, "Loading messages...");
			List<Message> messages = GetAllMessages(loggedInUserDeviceId);
			if (OnLoadedMessages != null)
				_uiDispatcher.BeginInvoke(OnLoadedMessages, messages);
		}

		/// <summary>
		/// Issues one part query per header, so loading N messages runs N+1 queries.
		/// </summary>
		private List<Message> GetAllMessages(int loggedInUserDeviceId)
		{
			List<Message> messages = new List<Message>();
			List<MessageHeader> headers = GetMessageHeaders(loggedInUserDeviceId);
			foreach (MessageHeader header in headers)
			{
				Message message = new Message(header);
				List<MessagePart> parts = GetMessageParts(header.Id);
				foreach (MessagePart part in parts)
					message.AddPart(part);
				messages.Add(message);
			}
			return messages;
		}

		/// <summary>
		/// Looks a message up by the pair of transaction id and direction. Returns null when no
		/// header matches, without querying parts.
		/// </summary>
		private Message GetMessage(int transactionId, Directions direction)
		{
			MessageHeader header = GetMessageHeaderByTransactionId(transactionId, direction);
			if (header == null)
				return null;
			Message message = new Message(header);
			List<MessagePart> parts = GetMessageParts(header.Id);
			foreach (MessagePart part in parts)
				message.AddPart(part);
			return message;
		}

		/// <summary>
		/// The lambda captures the list object, so the stored contents are whatever the list holds
		/// when the task runs, not when it was queued.
		/// </summary>
		public void AddMessagesAsync(List<Message> messages, AddMessageReasons reason)
		{
			_logger.Log(LogLevel.Trace, $"Enqueing {messages.Count} messages to be added to database (db_que_count: {_taskQue.Count})");
			AddAsyncTask(() => { AddMessages(messages, reason); });
		}

		public void AddMessageAsync(Message message, AddMessageReasons reason)
		{
			_logger.Log(LogLevel.Trace, $"Enqueing message to be added to database (async).");
			AddAsyncTask(() => { AddMessage(message, reason); });
		}

		/// <summary>
		/// When a message's header insert fails, this returns false right away and raises no
		/// finished event. Messages after it in the list are not attempted, while earlier ones stay
		/// stored.
		/// </summary>
		private bool AddMessages(List<Message> messages, AddMessageReasons reason)
		{
			_logger.Log(LogLevel.Trace, $"Adding {messages.Count} messages to database (reason: {reason}).");
			foreach (Message message in messages)
			{
				bool added = AddASingleMessage(message, reason);
				// A message already stored has its id set and is passed over; only a failed insert stops the batch.
				if (!added && message.Id < 0)
					return false;
			}

			// Notify the dispatcher, if the call is from the DB thread.
			_logger.Log(LogLevel.Trace, $"Notifying dispatcher that finished adding messages.");
			if (OnFinishedAddingMessages != null)
				_uiDispatcher.BeginInvoke(OnFinishedAddingMessages, messages, reason);

			return true;
		}

		/// <summary>
		/// Unlike the batch path, the finished event fires only if something new was stored, and
		/// the returned bool tells the same thing.
		/// </summary>
		private bool AddMessage(Message message, AddMessageReasons reason)
		{
			_logger.Log(LogLevel.Trace, $"Adding message to database (reason: {reason}).");
			if (AddASingleMessage(message, reason))
			{
				List<Message> messagesList = new List<Message>();
				messagesList.Add(message);

				// Notify the dispatcher, if the call is from the DB thread.
				_logger.Log(LogLevel.Trace, $"Notifying dispatcher that finished adding message.");
				if (OnFinishedAddingMessages != null)
					_uiDispatcher.BeginInvoke(OnFinishedAddingMessages, messagesList, reason);

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reuses an existing header found by transaction id and direction, or otherwise inserts a
		/// new one. It then inserts only the parts whose number is not yet stored under that
		/// header, and returns true when the header or any part was new. Example: a stored message
		/// with parts 1 and 2 arrives again with parts 1, 2 and 3; only part 3 is inserted and the
		/// call returns true. Sent again with parts 1, 2 and 3, nothing is inserted and the call
		/// returns false.
		/// </summary>
		private bool AddASingleMessage(Message message, AddMessageReasons reason)
		{
			_logger.Log(LogLevel.Trace, $"Adding a single message to database.");

			bool somethingAdded = false;

			// A negative transaction id never matches, so such a message always gets a new header.
			int messageId = GetMessageIdByTransactionId(message.TransactionId, message.Direction);
			if (messageId < 0)
			{
				// The created time is stamped only for a new header. It is set on the message
				// before the header is written, so the stored row includes it.
				message.CreatedTime = DateTime.Now;
				bool added = AddMessageHeader(message.Header, out messageId);
				if (!added)
				{
					return false;
				}
				else
				{
					somethingAdded = true;
				}
			}

			// Assigned before the part loop, because the duplicate check looks parts up by this
			// message id.
			message.Id = messageId;
			foreach (MessagePart part in message.Parts)
			{
				part.MessageId = messageId;

				//Check to see if this part was already added (important to avoid duplicates).
				bool alreadyAdded = IsMessagePartAlreadyAdded(part);

				if (!alreadyAdded)
				{
					AddMessagePart(part);
					somethingAdded = true;
				}
			}

			if (somethingAdded)
			{
				// Notify the dispatcher, if the call is from the DB thread.
				_logger.Log(LogLevel.Trace, $"Notifying dispatcher that a single message was added (msg_id:  {message.Id}).");
				if (OnAddedMessage != null)
					_uiDispatcher.BeginInvoke(OnAddedMessage, message, reason);
				return true;
			}
			else
			{
				_logger.Log(LogLevel.Trace, $"Single message was already added (msg_id:  {message.Id}).");
				return false;
			}
		}

		/// <summary>
		/// Returns -1 when the transaction id is negative or no header matches. Otherwise it
		/// returns the stored header's row id.
		/// </summary>
		private int GetMessageIdByTransactionId(int transactionId, Directions direction)
		{
			int messageId = -1;

			if (transactionId >= 0)
			{
				MessageHeader mh = GetMessageHeaderByTransactionId(transactionId, direction);
				if (mh != null)
				{
					messageId = mh.Id;
				}
			}

			return messageId;
		}

		/// <summary>
		/// A part counts as stored when any row has the same message id and part number. Its
		/// content is not compared.
		/// </summary>
		private bool IsMessagePartAlreadyAdded(MessagePart messagePart)
		{
			MessagePart dbPart = GetMessagePart(messagePart.MessageId, messagePart.Number);
			if (dbPart == null)
				return false;
			else
				return true;
		}

		private string GetSqliteVersion()
		{
			string statement = $"SELECT SQLITE_VERSION()";

			string result = "";
			try
			{
				object resultObject;
				bool isSuccessful = _sqliteDatabase.ExecuteScalar(statement, null, out resultObject);
				if (isSuccessful)
				{
					result = Convert.ToString(resultObject);
				}
			}
			catch (Exception exc)
			{
				_logger.Log(LogLevel.Error, exc, "Error getting sqlite version!");
				// Rethrown, so a failure here ends Initialize before the tables are created.
				// TaskPump logs the failure and carries on with later tasks.
				throw;
			}

			_logger.Log(LogLevel.Info, "SQLite version : " + result);
			return result;
		}

		private int GetUserVersion()
		{
			int result = -1;

			string statement = $"PRAGMA user_version";

			object resultObject;
			bool isSuccessful = _sqliteDatabase.ExecuteScalar(statement, null, out resultObject);
			if (isSuccessful)
			{
				// 0 is passed as the fallback value for the conversion.
				result = Conversion.StringToInt(Convert.ToString(resultObject), 0);
			}

			_logger.Log(LogLevel.Info, $"Database user_version: {result}");

			return result;
		}

		private void SetUserVersion(int userVersion)
		{
			string statement = "PRAGMA user_version = " + userVersion;

			bool isSuccessful = _sqliteDatabase.ExecuteNonQuery(statement, null);
			if (isSuccessful)
			{
				_userVersion = userVersion;
				_logger.Log(LogLevel.Info, $"Database user_version set to: {userVersion}");
			}
			else
			{
				_logger.Log(LogLevel.Error, $"Error setting database user_version set to: {userVersion}");
			}
		}

		private void CreateTables()
		{
			// These are the version-0 columns. Later columns are added by the steps in
			// UpdateDatabase, so a new column belongs there as a new step and not here; otherwise,
			// on a new file, the step that adds it would meet a column that already exists.
			string statement = $@"CREATE TABLE IF NOT EXISTS [message_headers] (
                [id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,

                [transaction_id] INTEGER NOT NULL,
                [expected_part_count] INTEGER NOT NULL,

                [direction] INTEGER NOT NULL,
                [priority] INTEGER,
                [requesting_acknowledge] BOOL DEFAULT 0,

                [sender_id] TEXT,                
                [sender_name] TEXT,
                [recipient_id] TEXT,
                [recipient_name] TEXT,                

                [subject] TEXT                
                )";

			_sqliteDatabase.ExecuteNonQuery(statement, null);

			// message_id refers to message_headers.id by value only. No foreign key is declared,
			// so DeleteMessage removes the parts itself.
			statement = $@"CREATE TABLE IF NOT EXISTS [message_parts] (
                [id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,              
                [message_id] INTEGER NOT NULL,  

                [transaction_id] INTEGER NOT NULL,
                [part_number] INTEGER NOT NULL,                

                [type] INTEGER NOT NULL,
                [text] TEXT,
                [attachment_path] TEXT,

                [sent] INTEGER NOT NULL,
                [sent_time] TEXT,
                [received] INTEGER NOT NULL,
                [received_time] TEXT,
                [opened] INTEGER NOT NULL,
                [opened_time] TEXT,
                [acknowledged] INTEGER NOT NULL,
                [acknowledged_time] TEXT
                )";

			_sqliteDatabase.ExecuteNonQuery(statement, null);
		}

		private void UpdateDatabase()
		{
			if (_userVersion == 0)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN sender_facility_id TEXT;", null);
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN sender_facility_name TEXT;", null);
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN recipient_facility_id TEXT;", null);
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN recipient_facility_name TEXT;", null);

				SetUserVersion(1);
			}

			if (_userVersion == 1)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN encrypted INTEGER DEFAULT 0;", null);
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_parts ADD COLUMN encrypted INTEGER DEFAULT 0;", null);

				SetUserVersion(2);
			}

			// The step from 2 to 3 changes no schema, only the version number.
			if (_userVersion == 2)
			{
				SetUserVersion(3);
			}

			if (_userVersion == 3)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN created_time TEXT;", null);

				SetUserVersion(4);
			}

			if (_userVersion == 4)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN failed_send_count INTEGER DEFAULT 0;", null);

				SetUserVersion(5);
			}

			if (_userVersion == 5)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN error_type INTEGER DEFAULT 0;", null);

				SetUserVersion(6);
			}

			if (_userVersion == 6)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN sender_alias TEXT;", null);
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN recipient_alias TEXT;", null);
				SetUserVersion(7);
			}

			if (_userVersion == 7)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN is_tracking INTEGER DEFAULT 0;", null);

				SetUserVersion(8);
			}

			if (_userVersion == 8)
			{
				// Supports the lookups by transaction id that adding and updating messages
				// perform.
				_sqliteDatabase.ExecuteNonQuery("CREATE INDEX IX_message_headers_transaction_id ON message_headers(transaction_id);", null);

				SetUserVersion(9);
			}

			if (_userVersion == 9)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN group_id TEXT DEFAULT NULL;", null);

				SetUserVersion(10);
			}

			if (_userVersion == 10)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN suppress_alert BOOLEAN NOT NULL DEFAULT 0;", null);

				SetUserVersion(11);
			}

			if (_userVersion == 11)
			{
				_sqliteDatabase.ExecuteNonQuery("ALTER TABLE message_headers ADD COLUMN arrived_time TEXT DEFAULT NULL;", null);

				SetUserVersion(12);
			}
		}

		/// <summary>
		/// On success, writes the new row id to header.Id as well as to the out value. On failure,
		/// the out value stays -1.
		/// </summary>
		private bool AddMessageHeader(MessageHeader header, out int addedMessageId)
		{
			addedMessageId = -1;

			string statement = $@"INSERT INTO [message_headers] (
                    [transaction_id],
                    [expected_part_count],
                    [direction],
                    [priority],
                    [requesting_acknowledge],
                    [sender_id],
                    [sender_name],
                    [sender_alias],
                    [recipient_id],
                    [recipient_name],
                    [recipient_alias],
                    [sender_facility_id],
                    [sender_facility_name],
                    [recipient_facility_id],
                    [recipient_facility_name],
                    [subject],
                    [encrypted],
                    [created_time],
                    [failed_send_count],
                    [error_type],
                    [is_tracking],
                    [group_id],
                    [suppress_alert]) 
                VALUES (
                    @transaction_id, 
                    @expected_part_count,
                    @direction,
                    @priority,
                    @requesting_acknowledge,
                    @sender_id,
                    @sender_name,
                    @sender_alias,
                    @recipient_id,
                    @recipient_name,
                    @recipient_alias,
                    @sender_facility_id,
                    @sender_facility_name,
                    @recipient_facility_id,
                    @recipient_facility_name,
                    @subject,
                    @encrypted,
                    @created_time,
                    @failed_send_count,
                    @error_type,
                    @is_tracking,
                    @group_id,
                    @suppress_alert);
                SELECT last_insert_rowid()";

			Dictionary<string, object> keyValues = new Dictionary<string, object>();
			keyValues.Add("transaction_id", header.TransactionId);
			keyValues.Add("expected_part_count", header.ExpectedPartCount);
			keyValues.Add("direction", header.Direction);
			keyValues.Add("priority", header.Priority);
			keyValues.Add("requesting_acknowledge", header.IsRequestingAcknowledge);
			keyValues.Add("sender_id", header.Sender.Id);
			keyValues.Add("sender_name", header.Sender.Name);
			keyValues.Add("sender_alias", header.Sender.Alias);
			keyValues.Add("recipient_id", header.Recipient.Id);
			keyValues.Add("recipient_name", header.Recipient.Name);
			keyValues.Add("recipient_alias", header.Recipient.Alias);
			// A missing facility is stored as an empty string. RowToMessageHeader reads these id
			// columns back through CellToInteger with -1 as the default.
			keyValues.Add("sender_facility_id", header.Sender.Facility == null ? "" : header.Sender.Facility.Id.ToString());
			keyValues.Add("sender_facility_name", header.Sender.Facility == null ? "" : header.Sender.Facility.Name);
			keyValues.Add("recipient_facility_id", header.Recipient.Facility == null ? "" : header.Recipient.Facility.Id.ToString());
			keyValues.Add("recipient_facility_name", header.Recipient.Facility == null ? "" : header.Recipient.Facility.Name);
			// The encrypted column records how the subject was written, so each row is read
			// correctly whatever _encryptSubject was at the time.
			keyValues.Add("subject", _encryptSubject ? Encryption.EncryptString(header.Subject, Encryption.GdKey) : header.Subject);
			keyValues.Add("encrypted", _encryptSubject ? 1 : 0);
			keyValues.Add("created_time", header.CreatedTime);
			keyValues.Add("failed_send_count", header.FailedSendCount);
			keyValues.Add("error_type", header.Error.Type);
			keyValues.Add("is_tracking", header.IsTracking);
			keyValues.Add("group_id", header.GroupId);
			keyValues.Add("suppress_alert", header.SuppressAlert);

			object resultObject;
			bool isSuccessful = _sqliteDatabase.ExecuteScalar(statement, keyValues, out resultObject);
			if (isSuccessful)
			{
				// The statement ends with SELECT last_insert_rowid(), so the scalar is the id of
				// the row just inserted.
				header.Id = Convert.ToInt32(resultObject);
				addedMessageId = header.Id;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Called by AddASingleMessage on the database thread. Because it is public, a direct
		/// caller runs it on its own thread instead of through the queue.
		/// </summary>
		public bool AddMessagePart(MessagePart messagePart)
		{
			string statement = $@"INSERT INTO [message_parts] (
                [message_id],
                [transaction_id],
                [part_number],
                [type],
                [text],
                [attachment_path],
                [sent],
                [sent_time],
                [received],
                [received_time],
                [opened],
                [opened_time],
                [acknowledged],
                [acknowledged_time],
                [encrypted]) 
            VALUES (
                @message_id,
                @transaction_id, 
                @part_number,
                @type,
                @text,
                @attachment_path,
                @sent,
                @sent_time,
                @received,
                @received_time,
                @opened,
                @opened_time,
                @acknowledged,
                @acknowledged_time,
                @encrypted);
            SELECT last_insert_rowid()";

			Dictionary<string, object> keyValues = new Dictionary<string, object>();
			keyValues.Add("message_id", messagePart.MessageId);
			keyValues.Add("transaction_id", messagePart.TransactionId);
			keyValues.Add("part_number", messagePart.Number);
			keyValues.Add("type", messagePart.Type);
			// text and attachment_path start out empty, and only the one matching the part type is
			// filled below. Any other type keeps both empty.
			keyValues.Add("text", "");
			keyValues.Add("attachment_path", "");
			keyValues.Add("sent", messagePart.Sent.State);
			keyValues.Add("sent_time", messagePart.Sent.Time);
			keyValues.Add("received", messagePart.Received.State);
			keyValues.Add("received_time", messagePart.Received.Time);
			keyValues.Add("opened", messagePart.Opened.State);
			keyValues.Add("opened_time", messagePart.Opened.Time);
			keyValues.Add("acknowledged", messagePart.Acknowledged.State);
			keyValues.Add("acknowledged_time", messagePart.Acknowledged.Time);
			// Set from _encryptBody for every part type, but only text is encrypted.
			// RowToMessagePart checks this column only for text parts, so file rows are read as
			// stored.
			keyValues.Add("encrypted", _encryptBody ? 1 : 0);

			switch (messagePart.Type)
			{
				case MessagePart.Types.Text:
					// The Type value must match the runtime class of the part, because otherwise
					// this cast throws.
					string text = ((TextMessagePart)messagePart).Text;
					keyValues["text"] = _encryptBody ? Encryption.EncryptString(text, Encryption.GdKey) : text;
					break;
				case MessagePart.Types.File:
					keyValues["attachment_path"] = ((FileMessagePart)messagePart).Attachment.GetPath();
					break;
			}

			object resultObject;
			bool isSuccessful = _sqliteDatabase.ExecuteScalar(statement, keyValues, out resultObject);
			if (isSuccessful)
			{
				messagePart.Id = Convert.ToInt32(resultObject);
				return true;
			}
			else
			{
				return false;
			}
		}

		public void DeleteMessageAsync(Message message)
		{
			AddAsyncTask(() => { DeleteMessage(message); });
		}

		/// <summary>
		/// Both deletes run even when the first one fails, because &amp;= does not short-circuit.
		/// The deleted event is posted whatever the combined result is.
		/// </summary>
		private bool DeleteMessage(Message message)
		{
			bool deleted = true;

			deleted &= DeleteMessageHeader(message.Id);
			deleted &= DeleteMessageParts(message.Id);

			if (OnDeletedMessage != null)
				_uiDispatcher.BeginInvoke(OnDeletedMessage, message);

			return deleted;
		}

		private bool DeleteMessageHeader(int messageId)
		{
			string statement = $@"DELETE FROM [message_headers] 
                WHERE [id] = @id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("id", messageId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		private bool DeleteMessageParts(int messageId)
		{
			string statement = $@"DELETE FROM [message_parts] 
                WHERE [message_id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("message_id", messageId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		/// <summary>
		/// Public and runs on the calling thread, and the queued tasks use it too. If several rows
		/// share the transaction id and direction, only the first returned row is used.
		/// </summary>
		public MessageHeader GetMessageHeaderByTransactionId(int transactionId, Directions direction)
		{
			MessageHeader messageHeader = null;

			string statement = $@"SELECT * FROM [message_headers] 
                WHERE [transaction_id] = @transaction_id AND
                      [direction] = @direction";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("transaction_id", transactionId);
			values.Add("direction", direction);

			List<Dictionary<string, object>> rows;
			bool isSuccessful = _sqliteDatabase.ExecuteReader(statement, values, out rows);
			if (isSuccessful && rows.Count > 0)
			{
				messageHeader = RowToMessageHeader(rows[0]);
			}

			return messageHeader;
		}

		/// <summary>
		/// Returns null when no row matches, or when the row's type is neither Text nor File.
		/// </summary>
		public MessagePart GetMessagePart(int messageId, int partNumber)
		{
			MessagePart messagePart = null;

			string statement = $@"SELECT * FROM [message_parts] WHERE                             
                [message_id] = @message_id AND
                [part_number] = @part_number";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("message_id", messageId);
			values.Add("part_number", partNumber);

			List<Dictionary<string, object>> rows;
			bool isSuccessful = _sqliteDatabase.ExecuteReader(statement, values, out rows);
			if (isSuccessful && rows.Count > 0)
			{
				messagePart = RowToMessagePart(rows[0]);
			}

			return messagePart;
		}

		public void UpdateMessageTransactionIdAsync(int messageId, int transactionId, string messageGroupId)
		{
			AddAsyncTask(() => { UpdateMessageTransactionId(messageId, transactionId, messageGroupId); });
		}

		/// <summary>
		/// Writes the same transaction id to the header and all its parts, and the group id to the
		/// header only. The event fires whatever the results of the two updates.
		/// </summary>
		private bool UpdateMessageTransactionId(int messageId, int transactionId, string messageGroupId)
		{
			bool updated = true;

			updated &= UpdateMessageHeaderTransactionId(messageId, transactionId, messageGroupId);
			updated &= UpdateMessagePartsTransactionId(messageId, transactionId);

			if (OnUpdatedMessageTransactionId != null)
				_uiDispatcher.BeginInvoke(OnUpdatedMessageTransactionId, messageId, transactionId);

			return updated;
		}

		private bool UpdateMessageHeaderTransactionId(int messageId, int transactionId, string messageGroupId)
		{
			string statement = $@"UPDATE [message_headers]
                SET                
                    [transaction_id] = @transaction_id,              
                    [group_id] = @group_id          
                WHERE
                    [id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("transaction_id", transactionId);
			values.Add("message_id", messageId);
			values.Add("group_id", messageGroupId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		private bool UpdateMessagePartsTransactionId(int messageId, int transactionId)
		{
			string statement = $@"UPDATE [message_parts]
                SET                
                    [transaction_id] = @transaction_id                 
                WHERE
                    [message_id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("transaction_id", transactionId);
			values.Add("message_id", messageId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		public void UpdateMessagePartFlagsAsync(int transactionId, int partNumber, List<Flag> flags, FlagUpdateReasons flagUpdateReason)
		{
			AddAsyncTask(() => { UpdateMessagePartFlags(transactionId, partNumber, flags, flagUpdateReason); });
		}

		/// <summary>
		/// Applies each flag as its own UPDATE on the parts matching the transaction id and part
		/// number. A part whose flag column holds NotApplicable is left alone, and a flag is
		/// reported only if it changed at least one row. Example: Sent and Opened arrive for part
		/// 2, where opened is NotApplicable; only sent is updated, and the event carries a one-item
		/// list.
		/// </summary>
		private void UpdateMessagePartFlags(int transactionId, int partNumber, List<Flag> flags, FlagUpdateReasons flagUpdateReason)
		{
			_logger.Log(LogLevel.Trace, $"Updating message part flags (tx_id: {transactionId}; msg_part: {partNumber})");
			List<Flag> updatedFlags = new List<Flag>();

			foreach (Flag flag in flags)
			{
				// Flag types without a column give null and are skipped.
				string column = GetFlagColumnName(flag.Type);
				if (!String.IsNullOrEmpty(column))
				{
					// The column name is put into the statement text and can only be one of the
					// four names GetFlagColumnName returns. The values are bound as parameters
					// named after it, such as @sent and @sent_time.
					string statement = $@"UPDATE [message_parts] SET
                    [{column}] = @{column},
                    [{column}_time] = @{column}_time
                WHERE                    
                    [transaction_id] = @transaction_id AND
                    [part_number] = @part_number AND
                    [{column}] != @not_applicable";

					Dictionary<string, object> values = new Dictionary<string, object>();
					values.Add(column, flag.State);
					values.Add(column + "_time", flag.Time);

					values.Add("transaction_id", transactionId);
					values.Add("part_number", partNumber);
					values.Add("not_applicable", (int)Flag.States.NotApplicable);

					int rowsAffected = 0;

					// Parts are matched by transaction id and part number across all messages,
					// whatever their direction.
					bool isSuccessful = _sqliteDatabase.ExecuteNonQuery(statement, values, out rowsAffected);
					if (isSuccessful)
					{
						//Some rows were updated, and also include this flag type into the list for the event.
						if (rowsAffected > 0)
							updatedFlags.Add(flag);
					}
				}
			}

			if (updatedFlags.Count > 0)
			{
				_logger.Log(LogLevel.Trace, $"Updated message part flags.");
				if (OnUpdatedMessagePartFlags != null)
					_uiDispatcher.BeginInvoke(OnUpdatedMessagePartFlags, transactionId, partNumber, updatedFlags, flagUpdateReason);
			}
			else
			{
				_logger.Log(LogLevel.Trace, $"No flags were updated.");
			}
		}

		public void UpdateMessageSenderAsync(int messageId, Device sender)
		{
			AddAsyncTask(() => { UpdateMessageSender(messageId, sender); });
		}

		/// <summary>
		/// Raises no event, and the returned bool is dropped when this runs from the queue.
		/// </summary>
		private bool UpdateMessageSender(int messageId, Device sender)
		{
			string statement = $@"UPDATE [message_headers]
                SET                
                    [sender_id] = @sender_id,
                    [sender_name] = @sender_name,
                    [sender_alias] = @sender_alias
                WHERE
                    [id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("sender_id", sender.Id);
			values.Add("sender_name", sender.Name);
			values.Add("sender_alias", sender.Alias);

			values.Add("message_id", messageId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		public void UpdateFailedSendCountAsync(int messageId, int failedSendCount)
		{
			AddAsyncTask(() => { UpdateFailedSendCount(messageId, failedSendCount); });
		}

		private bool UpdateFailedSendCount(int messageId, int failedSendCount)
		{
			string statement = $@"UPDATE [message_headers]
                SET                
                    [failed_send_count] = @failed_send_count
                WHERE
                    [id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("failed_send_count", failedSendCount);

			values.Add("message_id", messageId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		public void UpdateMessageErrorAsync(int messageId, MessageError error)
		{
			AddAsyncTask(() => { UpdateMessageError(messageId, error); });
		}

		private bool UpdateMessageError(int messageId, MessageError error)
		{
			string statement = $@"UPDATE [message_headers]
                SET                
                    [error_type] = @error_type
                WHERE
                    [id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("error_type", error.Type);

			values.Add("message_id", messageId);

			return _sqliteDatabase.ExecuteNonQuery(statement, values);
		}

		public void UpdateTrackingMessageArrivedTimeAsync(int transactionId, DateTime? arrivedTime)
		{
			AddAsyncTask(() => { UpdateTrackingMessageArrivedTime(transactionId, arrivedTime); });
		}

		/// <summary>
		/// A null arrived time is replaced by the current local time, and that same value is passed
		/// to the event. The update matches every header with this transaction id, of either
		/// direction, and the event fires only when at least one row changed.
		/// </summary>
		private void UpdateTrackingMessageArrivedTime(int transactionId, DateTime? arrivedTime)
		{
			DateTime time = arrivedTime ?? DateTime.Now;
			string statement = $@"UPDATE [message_headers]
                SET                
                    [arrived_time] = @arrived_time
                WHERE
                    [transaction_id] = @transaction_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("transaction_id", transactionId);
			values.Add("arrived_time", time);

			int result = 0;

			_sqliteDatabase.ExecuteNonQuery(statement, values, out result);
			if (result > 0)
			{
				_logger.Log(LogLevel.Trace, $"Updated message arrived time.");
				if (OnUpdatedMessageArrivedTime != null)
					_uiDispatcher.BeginInvoke(OnUpdatedMessageArrivedTime, transactionId, time);
			}
			else
			{
				_logger.Log(LogLevel.Trace, $"Message arrived time was not updated.");
			}
		}

		/// <summary>
		/// AND binds tighter than OR, so this selects outgoing headers the user sent plus incoming
		/// headers addressed to the user. Example: for device 7, an outgoing row with sender_id 7
		/// and an incoming row with recipient_id 7 both load, while an incoming row sent by 7 does
		/// not.
		/// </summary>
		private List<MessageHeader> GetMessageHeaders(int loggedInUserDeviceId)
		{
			List<MessageHeader> headers = new List<MessageHeader>();

			string statement = $@"SELECT * FROM [message_headers]
                WHERE
                    [sender_id] = @loggedInUserDeviceId AND [direction] = {(int)Directions.Outgoing}
                OR
                    [recipient_id] = @loggedInUserDeviceId AND [direction] = {(int)Directions.Incoming}";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("loggedInUserDeviceId", loggedInUserDeviceId);

			List<Dictionary<string, object>> rows;
			bool isSuccessful = _sqliteDatabase.ExecuteReader(statement, values, out rows);
			if (isSuccessful)
			{
				foreach (Dictionary<string, object> row in rows)
				{
					MessageHeader mh = RowToMessageHeader(row);
					headers.Add(mh);
				}
			}

			return headers;
		}

		private List<MessagePart> GetMessageParts(int messageId)
		{
			List<MessagePart> parts = new List<MessagePart>();

			string statement = $@"SELECT * FROM [message_parts]
                WHERE [message_id] = @message_id";

			Dictionary<string, object> values = new Dictionary<string, object>();
			values.Add("message_id", messageId);

			List<Dictionary<string, object>> rows;
			bool isSuccessful = _sqliteDatabase.ExecuteReader(statement, values, out rows);
			if (isSuccessful)
			{
				foreach (Dictionary<string, object> row in rows)
				{
					MessagePart part = RowToMessagePart(row);
					parts.Add(part);
				}
			}

			return parts;
		}

		/// <summary>
		/// Reads columns that exist only once UpdateDatabase has reached version 12, so it needs a
		/// fully upgraded file. A null created_time or arrived_time leaves the header's default
		/// value in place.
		/// </summary>
		private MessageHeader RowToMessageHeader(Dictionary<string, object> row)
		{
			MessageHeader messageHeader = new MessageHeader();
			messageHeader.Id = Convert.ToInt32(row["id"]);

			messageHeader.TransactionId = Convert.ToInt32(row["transaction_id"]);
			messageHeader.ExpectedPartCount = Convert.ToInt32(row["expected_part_count"]);

			messageHeader.Direction = (Directions)Convert.ToInt32(row["direction"]);
			messageHeader.Priority = (Priorities)Convert.ToInt32(row["priority"]);
			messageHeader.IsRequestingAcknowledge = Convert.ToInt32(row["requesting_acknowledge"]) != 0;

			// sender_id and recipient_id are TEXT columns, but they are converted to int here.
			messageHeader.Sender.Id = Convert.ToInt32(row["sender_id"]);
			messageHeader.Sender.Name = row["sender_name"] as string;
			messageHeader.Sender.Alias = row["sender_alias"] as string;

			messageHeader.Recipient.Id = Convert.ToInt32(row["recipient_id"]);
			messageHeader.Recipient.Name = row["recipient_name"] as string;
            messageHeader.Recipient.Alias = row["recipient_alias"] as string;

            messageHeader.Sender.Facility.Id = CellToInteger(row["sender_facility_id"], -1);
			messageHeader.Sender.Facility.Name = row["sender_facility_name"] as string;
			messageHeader.Recipient.Facility.Id = CellToInteger(row["recipient_facility_id"], -1);
			messageHeader.Recipient.Facility.Name = row["recipient_facility_name"] as string;


			// Decryption follows the row's own flag. Subjects in rows that were upgraded with the
			// column's default of 0 are returned as stored.
			bool encrypted = Convert.ToBoolean(Convert.ToInt32(row["encrypted"]));
			string subjectEncrypted = row["subject"] as string;
			messageHeader.Subject = encrypted ? Encryption.DecryptString(subjectEncrypted, Encryption.GdKey) : subjectEncrypted;

			string createdTime = row["created_time"] as string;

			if (createdTime != null)
				messageHeader.CreatedTime = DateTime.Parse(createdTime);

			messageHeader.FailedSendCount = Convert.ToInt32(row["failed_send_count"]);

			messageHeader.Error.Type = (MessageError.Types)Convert.ToInt32(row["error_type"]);

			messageHeader.IsTracking = Convert.ToBoolean(Convert.ToInt32(row["is_tracking"]));

			messageHeader.GroupId = row["group_id"] as string;

			messageHeader.SuppressAlert = Convert.ToBoolean(Convert.ToInt32(row["suppress_alert"]));

			string arrivedTime = row["arrived_time"] as string;

			if (arrivedTime != null)
				messageHeader.ArrivedTime = DateTime.Parse(arrivedTime);

			return messageHeader;
		}

		/// <summary>
		/// Only a string cell is converted. A cell that is not a string reaches StringToInt as
		/// null.
		/// </summary>
		private int CellToInteger(object cell, int defaultValue)
		{
			return Conversion.StringToInt(cell as string, defaultValue);
		}

		/// <summary>
		/// Builds the subclass named by the type column and then fills the shared fields. An
		/// unknown type returns null before any shared field is read.
		/// </summary>
		private MessagePart RowToMessagePart(Dictionary<string, object> row)
		{
			MessagePart messagePart;

			MessagePart.Types type = (MessagePart.Types)Convert.ToInt32(row["type"]);
			switch (type)
			{
				case MessagePart.Types.Text:
					messagePart = new TextMessagePart();

					bool encrypted = Convert.ToBoolean(Convert.ToInt32(row["encrypted"]));
					string textEncrypted = row["text"] as string;
					((TextMessagePart)messagePart).Text = encrypted ? Encryption.DecryptString(textEncrypted, Encryption.GdKey) : textEncrypted;

					break;
				case MessagePart.Types.File:
					messagePart = new FileMessagePart();
					((FileMessagePart)messagePart).Attachment.SetPath((string)row["attachment_path"], false);
					break;
				default:
					return null;
			}

			messagePart.Id = Convert.ToInt32(row["id"]);
			messagePart.MessageId = Convert.ToInt32(row["message_id"]);
			messagePart.TransactionId = Convert.ToInt32(row["transaction_id"]);
			messagePart.Number = Convert.ToInt32(row["part_number"]);

			messagePart.Sent.State = (Flag.States)Convert.ToInt32(row["sent"]);
			// The four time columns are cast straight to string and parsed, so each one must hold
			// text.
			messagePart.Sent.Time = DateTime.Parse((string)row["sent_time"]);

			messagePart.Received.State = (Flag.States)Convert.ToInt32(row["received"]);
			messagePart.Received.Time = DateTime.Parse((string)row["received_time"]);

			messagePart.Opened.State = (Flag.States)Convert.ToInt32(row["opened"]);
			messagePart.Opened.Time = DateTime.Parse((string)row["opened_time"]);

			messagePart.Acknowledged.State = (Flag.States)Convert.ToInt32(row["acknowledged"]);
			messagePart.Acknowledged.Time = DateTime.Parse((string)row["acknowledged_time"]);

			return messagePart;
		}

		/// <summary>
		/// Returns the base column name. UpdateMessagePartFlags relies on the matching time column
		/// being this name plus _time.
		/// </summary>
		private string GetFlagColumnName(Flag.Types flagType)
		{
			switch (flagType)
			{
				case Flag.Types.Sent:
					return "sent";
				case Flag.Types.Received:
					return "received";
				case Flag.Types.Opened:
					return "opened";
				case Flag.Types.Acknowledged:
					return "acknowledged";
				default:
					return null;
			}
		}

		/// <summary>
		/// Get a brief information for a message, suitable for receipt tracking.
		/// </summary>
		public MessageTrackingInfo GetTrackingInfo(int transactionId)
		{
			// Only outgoing headers are searched, so the tracked device is the sender of this
			// message and the destination is its recipient.
			MessageHeader header = GetMessageHeaderByTransactionId(transactionId, Directions.Outgoing);
			if (header == null)
				return null;

			return new MessageTrackingInfo
			{
				MessageId = header.Id,
				TransactionId = header.TransactionId,
				MessageSubject = header.Subject,
				IsTracking = header.IsTracking,
				TrackedDeviceId = header.Sender.Id,
				TrackedDeviceDisplayName = header.Sender.Alias,
				DestinationDeviceId = header.Recipient.Id,
				Priority = (int)header.Priority,
				CreatedTime = header.CreatedTime
			};
		}
	}
}
