/*
 * Runs the receiving side of a ZModem-style file transfer as a state machine driven from outside,
 * keeping every step on the caller's thread except the two timer callbacks. A parser calls
 * FrameHeaderReceived, FrameHeaderError, DataBlockReceived and DataBlockError as traffic arrives,
 * and each call moves _state along Idle → Initializing → NegotiatingFileName → ReceivingFileData →
 * Finishing → Idle, with FlushAndReposition as a detour when offsets disagree. Replies go out only
 * as byte arrays through the SendFrameHeader event, and file bytes are written to a FileStream at
 * the offset held in _ack_event_byte_count. Run must be set true to leave Halted, and
 * ReceivedFilePath must be set before a file-name block arrives. Each entry point re-arms two
 * one-shot timers and finally copies the counters into the TransferStats that callers read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace RALBEREN.Communications.RALBERENModem
{
	#region RALBERENModemReceiver

	/// <summary>
	/// A single instance serves one transfer at a time; state and counters live in fields that the
	/// entry points and the timer callbacks all read and write.
	/// </summary>
	public class RALBERENModemReceiver
	{
		#region MEMBER VARIABLES

		/// <summary>
		/// Stored only after the directory below exists or has been created, so a failing setter
		/// leaves the previous value.
		/// </summary>
		private string									_received_file_folder;
		/// <summary>
		/// Base directory for incoming files; ParseFileNameAndSetupToReceiveFileData rejects any
		/// name that resolves outside it.
		/// </summary>
		private DirectoryInfo							_received_file_directory;
		/// <summary>
		/// Milliseconds of silence before OnRestartTimeout fires; stays 0 until ResetTimeout is
		/// set.
		/// </summary>
		private int										_timeout;
		private bool									_run;
		/// <summary>
		/// DateTime.MinValue whenever no file is being received; set when the file-name block
		/// arrives.
		/// </summary>
		private DateTime								_transfer_start_time = DateTime.MinValue;
		private TransferStats							_current_transfer;
		/// <summary>
		/// Stats of finished or abandoned transfers, appended by ChangeState each time it enters
		/// Idle or Halted.
		/// </summary>
		private List<TransferStats>						_previous_transfers;
		private ReceiverState							_state;
		private SendFrameHeaderHandler					_on_send_frame_header;
		private FileReceiverStateChangeHandler			_on_state_change;
		private FileReceivedHandler						_on_file_recieved;
		private FileReceiveStartingHandler				_on_file_receive_starting;
		private FileReceiveProgressHandler				_file_receive_progress;
		private LogOutputHandler						_on_log_output;
		private ErrorReportHandler						_on_error;

		/// <summary>
		/// Next file offset to write, so it equals the bytes stored so far; StoreData's return
		/// value advances it and repositioning moves it back.
		/// </summary>
		private uint									_ack_event_byte_count;
		/// <summary>
		/// Offset last confirmed with the sender, either by a ZACK or by matching ZDATA pointers;
		/// ZRPOS requests ask the sender to resume here.
		/// </summary>
		private uint									_last_reported_byte_count;
		/// <summary>
		/// Offset most recently requested in a ZRPOS; while in FlushAndReposition, a ZDATA beyond
		/// it is treated as still ahead.
		/// </summary>
		private uint									_flush_and_reposition;
		/// <summary>
		/// True from a ZACK sent after a ZCRCQ block until the next ZDATA header or ZCRCG block
		/// clears it.
		/// </summary>
		private bool									_sending_ack;

		private FileInfo								_current_file;
		private FileStream								_fs;
		private uint									_file_size;

		/// <summary>
		/// One-shot timers created disarmed; UpdateChange() arms them, and each call restarts their
		/// countdown.
		/// </summary>
		private Timer									_restart_timer;
		private Timer									_long_silence_timer;

		/// <summary>
		/// Per-transfer counters, zeroed when entering Idle or Halted and copied into
		/// _current_transfer by UpdateChange(bool).
		/// </summary>
		private int										_good_frame_data_count;
		private int										_good_frame_header_count;
		private int										_bad_frame_data_count;
		private int										_bad_frame_header_count;

		/// <summary>
		/// Data blocks (ZCRCG or ZCRCQ) seen since the last frame header or ZCRCQ; a ZCRCQ that
		/// brings it to exactly 10 is acknowledged.
		/// </summary>
		private int										_header_count;
		private int										_reposition_header_count;
		private int										_defib_repostion_count;
		private int										_defib_long_pause_count;

		/// <summary>
		/// Set when the sender's ZDATA pointer has been accepted after a repositioning, letting the
		/// next short ZCRCQ run be acknowledged instead of repositioned.
		/// </summary>
		private bool									_received_expected_data;

		/// <summary>
		/// True only for the first data block after a ZDATA header; DataBlockReceived clears it at
		/// its end.
		/// </summary>
		private bool									_assume_crc_q_block_is_last_block;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Starts Halted with both timers disarmed (Timeout.Infinite); nothing happens until Run is
		/// set true.
		/// </summary>
		public RALBERENModemReceiver()
		{
			_run = false;
			_state = ReceiverState.Halted;
			_ack_event_byte_count = 0;
			_header_count = 0;
			_assume_crc_q_block_is_last_block = false;
			_received_expected_data = false;
			_sending_ack = false;
			_last_reported_byte_count = 0;
			_flush_and_reposition = 0;
			_current_file = null;
			_fs = null;
			_file_size = 0;
			_restart_timer = new Timer(OnRestartTimeout, null, Timeout.Infinite, Timeout.Infinite);
			_long_silence_timer = new Timer(OnDefibLongPause, null, Timeout.Infinite, Timeout.Infinite);
			_good_frame_data_count = 0;
			_good_frame_header_count = 0;
			_bad_frame_data_count = 0;
			_bad_frame_header_count = 0;
			_reposition_header_count = 0;
			_defib_long_pause_count = 0;
			_defib_repostion_count = 0;
			_previous_transfers = new List<TransferStats>();
			_current_transfer = null;
		}

		#endregion

		#region PROPERTIES

		public string ReceivedFilePath
		{
			get
			{
				return _received_file_folder;
			}
			set
			{
				// Logged before the directory is checked, so listeners see the request even when
				// it then throws.
				LogOutputString(string.Format("ReceivedFilePath = {0}", value));
				_received_file_directory = new DirectoryInfo(value);
				try
				{
					if (!_received_file_directory.Exists)
					{
						LogOutputString("Received files directory was not found, creating it");
						_received_file_directory.Create();
					}
				}
				catch (Exception err)
				{
					LogOutputString("Exception, Received files directory information does not exist and could not be created");
					// Rethrows to the caller, so _received_file_folder keeps its old value when
					// creation fails.
					throw err;
				}
				_received_file_folder = value;
			}
		}

		/// <summary>
		/// Setting also restarts both timers through UpdateChange().
		/// </summary>
		public int ResetTimeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				OnRestartTimeoutChange(value);
			}
		}

		/// <summary>
		/// Setting calls OnRun, which acts only when the value differs from the current one.
		/// </summary>
		public bool Run
		{
			get
			{
				return _run;
			}
			set
			{
				OnRun(value);
			}
		}

        #endregion


        #region PROPERTIES - Stats

        public TransferStats CurrentTransfer
		{
			get
			{
				return _current_transfer;
			}
		}

		/// <summary>
		/// Returns a new array on each read, so callers can't add to or remove from the internal
		/// list.
		/// </summary>
		public TransferStats[] PreviousTransfers
		{
			get
			{
				return _previous_transfers.ToArray();
			}
		}

		/// <summary>
		/// Most recently archived transfer, or null before any transfer has reached Idle or Halted.
		/// </summary>
		public TransferStats LastTransfer
		{
			get
			{
				if (_previous_transfers != null && _previous_transfers.Count > 0)
				{
					return _previous_transfers[_previous_transfers.Count - 1];
				}
				else
				{
					return null;
				}
			}
		}

		public ReceiverState CurrentState
		{
			get
			{
				return _state;
			}
		}

		public DateTime CurrentTransferStart
		{
			get
			{
				return _transfer_start_time;
			}
		}

		#endregion

		#region EVENTS

		/// <summary>
		/// Each event below uses explicit accessors that combine into a private delegate field; the
		/// raise sites check that field for null first.
		/// </summary>
		public delegate void SendFrameHeaderHandler(byte[] header);

		public event SendFrameHeaderHandler SendFrameHeader
		{
			add
			{
				_on_send_frame_header = (SendFrameHeaderHandler)Delegate.Combine(_on_send_frame_header, value);
			}
			remove
			{
				_on_send_frame_header = (SendFrameHeaderHandler)Delegate.Remove(_on_send_frame_header, value);
			}
		}

		public delegate void FileReceiverStateChangeHandler(ReceiverState entered_state);

		public event FileReceiverStateChangeHandler FileReceiverStateChange
		{
			add
			{
				_on_state_change = (FileReceiverStateChangeHandler)Delegate.Combine(_on_state_change, value);
			}
			remove
			{
				_on_state_change = (FileReceiverStateChangeHandler)Delegate.Remove(_on_state_change, value);
			}
		}

		public delegate void FileReceivedHandler(TransferStats transfer_completed);

		public event FileReceivedHandler FileReceived
		{
			add
			{
				_on_file_recieved = (FileReceivedHandler)Delegate.Combine(_on_file_recieved, value);
			}
			remove
			{
				_on_file_recieved = (FileReceivedHandler)Delegate.Remove(_on_file_recieved, value);
			}
		}

		public delegate void FileReceiveStartingHandler(string path, uint file_size);

		public event FileReceiveStartingHandler FileReceiveStarting
		{
			add
			{
				_on_file_receive_starting = (FileReceiveStartingHandler)Delegate.Combine(_on_file_receive_starting, value);
			}
			remove
			{
				_on_file_receive_starting = (FileReceiveStartingHandler)Delegate.Remove(_on_file_receive_starting, value);
			}
		}

		public delegate void FileReceiveProgressHandler(uint bytes_received, uint file_size);

		public event FileReceiveProgressHandler FileReceiveProgress
		{
			add
			{
				_file_receive_progress = (FileReceiveProgressHandler)Delegate.Combine(_file_receive_progress, value);
			}
			remove
			{
				_file_receive_progress = (FileReceiveProgressHandler)Delegate.Remove(_file_receive_progress, value);
			}
		}

		public delegate void LogOutputHandler(string log_entry);

		public event LogOutputHandler LogOutput
		{
			add
			{
				_on_log_output = (LogOutputHandler)Delegate.Combine(_on_log_output, value);
			}
			remove
			{
				_on_log_output = (LogOutputHandler)Delegate.Remove(_on_log_output, value);
			}
		}

		/// <summary>
		/// Reported through ErrorReport; arg1 and arg2 carry counts or milliseconds that depend on
		/// the code, e.g. good and bad block counts for the bad-block codes and the interval for
		/// Timeout and DefibLongPause.
		/// </summary>
		public enum Error
		{
			NoError = 0,
			Timeout = 1,
			DefibTooFarAhead = 2,
			BadDataBlock = 3,
			BadHeaderBlock = 4,
			DefibLongPause = 5,
			ErrorThresholdReached = 6,
			Cancelled = 7,
		}

		public delegate void ErrorReportHandler(Error code, string message, int arg1, int arg2);

		public event ErrorReportHandler ErrorReport
		{
			add
			{
				_on_error = (ErrorReportHandler)Delegate.Combine(_on_error, value);
			}
			remove
			{
				_on_error = (ErrorReportHandler)Delegate.Remove(_on_error, value);
			}
		}

		#endregion

		#region EVENT GENERATION

		/// <summary>
		/// Copies every counter into _current_transfer and stamps FinishTime with the current time,
		/// so a running transfer's FinishTime is always its last activity. _current_file is set
		/// before _current_transfer is created and both are cleared together, so it is non-null
		/// here. Convert.ToInt32 throws OverflowException for a uint above int.MaxValue.
		/// </summary>
		private void UpdateChange(bool log)
		{
			if (_current_transfer != null)
			{
				_current_transfer.FileName = _current_file.FullName;
				_current_transfer.FileSize = Convert.ToInt32( _file_size);
				_current_transfer.StartTime = _transfer_start_time;
				_current_transfer.ReceivedByteCount = Convert.ToInt32(_ack_event_byte_count);
				_current_transfer.BadDataBlocksReceived = _bad_frame_data_count;
				_current_transfer.BadHeadersReceived = _bad_frame_header_count;
				_current_transfer.GoodDataBlocksReceived = _good_frame_data_count;
				_current_transfer.GoodHeadersReceived = _good_frame_header_count;
				_current_transfer.DefibInitiatedRepositions = _defib_repostion_count;
				_current_transfer.DefibLongSilenceCount = _defib_long_pause_count;
				_current_transfer.ReceiverInitiatedRepositions = _reposition_header_count;
				_current_transfer.FinishTime = DateTime.Now;
			}
		}

		/// <summary>
		/// This is the main entry point for frame heades that have been intercepted on arrival from the data link
		/// notifying this class of incoming frame headers
		/// </summary>
		/// <param name="header"></param>
		public void FrameHeaderReceived(FrameHeader header)
		{
			// Handles one good frame header: each frame type is accepted only in the states listed
			// in its case, and otherwise the receiver is usually sent back to Idle, which closes
			// the file and archives the stats.
			string str = "WORM FrameHeaderReceived(";
			ZModemParser.FrameType frtype = (ZModemParser.FrameType)header.Type;
			LogOutputString(string.Format(str + "{0});", frtype.ToString()));

			// Restarts the silence timers before anything else, so only gaps between calls count
			// toward timeouts.
			UpdateChange();
			_good_frame_header_count++;

			switch ((ZModemParser.FrameType)header.Type)
			{
				case ZModemParser.FrameType.ZRQINIT:
					{
						// A repeated ZRQINIT while Initializing sends ZRINIT again; in any other
						// state, including mid-transfer, it drops back to Idle.
						if (_state == ReceiverState.Idle || _state == ReceiverState.Initializing)
						{
							ChangeState(ReceiverState.Initializing);

							SendZRInitHexFrameHeader();
						}
						else
						{
							ChangeState(ReceiverState.Idle);
						}
					}
					break;
				case ZModemParser.FrameType.ZFILE:
					{
						// A repeated ZFILE while already negotiating is accepted, so a
						// retransmitted file offer does not reset the session.
						if (_state == ReceiverState.Initializing || _state == ReceiverState.NegotiatingFileName)
						{
							ChangeState(ReceiverState.NegotiatingFileName);
						}
						else
						{
							LogOutputString("Unexpected ZFILE");
							ChangeState(ReceiverState.Idle);
						}
					}
					break;
				case ZModemParser.FrameType.ZDATA:
					{
						if (_state == ReceiverState.ReceivingFileData)
						{
							// The sender's ZDATA pointer is compared with the write offset; equal
							// means in step, lower means the sender went back, higher means data
							// was skipped.
							LogOutputString(string.Format("Got FilePointer {0} bytes, expecting {1} bytes", header.FilePointer, _ack_event_byte_count));
							if (header.FilePointer == _ack_event_byte_count)
							{
								// Our expectations are in line with the sender
								if (_last_reported_byte_count > _ack_event_byte_count)
								{
									LogOutputString(string.Format("Setting _last_reported_byte_count {0} to _ack_event_byte_count {1}", _last_reported_byte_count, _ack_event_byte_count));
									_defib_repostion_count++;
									_received_expected_data = true;
								}
								else
								{
									_last_reported_byte_count = _ack_event_byte_count;
									LogOutputString(string.Format("Setting _last_reported_byte_count {0}", _last_reported_byte_count));

								}
								// Notify an interested client about stats
								if (_file_receive_progress != null)
								{
									_file_receive_progress(_ack_event_byte_count, _file_size);
								}
							}
							else
							if (header.FilePointer < _ack_event_byte_count)
							{
								// We got a none duplicate block with the wrong file pointer
								// is an exception made on the sender if they did not get our ACK telling me they are behind?
								if (_sending_ack)
								{
									// Adjust the file pointer to the position the sender started at
									LogOutputString(string.Format("A lost data exception, rep pos {0} is behind our expected block ptr {1}", header.FilePointer, _ack_event_byte_count));
									_last_reported_byte_count = _ack_event_byte_count;
									LogOutputString(string.Format("Setting _last_reported_byte_count {0}", _last_reported_byte_count));
									_defib_repostion_count++;

									_ack_event_byte_count = header.FilePointer;
									_flush_and_reposition = _last_reported_byte_count;
									SendZrposHeader(_last_reported_byte_count);
									ChangeState(ReceiverState.FlushAndReposition);
								}
								else
								{
									// Just log the exception and ignore it
									LogOutputString(string.Format("Rep pos {0} is behind our expected block ptr, ignoring, waiting for data", header.FilePointer));
									// No ACK outstanding, so both offsets adopt the sender's
									// pointer and the following data overwrites from there.
									_last_reported_byte_count = header.FilePointer;
									_ack_event_byte_count = header.FilePointer;
									_defib_repostion_count++;

									ChangeState(ReceiverState.ReceivingFileData);
								}
							}
							else
							if (header.FilePointer > _ack_event_byte_count)
							{
								// Exception, sender is ahead of us for some reason
								LogOutputString(string.Format("We are suprisingly behind, rep pos {0} we think it is {1}  is the sender skipping?", header.FilePointer, _last_reported_byte_count));

								//Reposition the file and wait for more data again
								_flush_and_reposition = _last_reported_byte_count;
								SendZrposHeader(_last_reported_byte_count);
								_ack_event_byte_count = _last_reported_byte_count;
								_reposition_header_count++;
								_defib_repostion_count++;

								ChangeState(ReceiverState.FlushAndReposition);
							}
							// Any ZDATA handled in ReceivingFileData ends an outstanding ACK.
							_sending_ack = false;
						}
						else
						if (_state == ReceiverState.FlushAndReposition)
						{
							// We got another ZData after we sent a reposition, catch up and start negotiating
							if (header.FilePointer > _flush_and_reposition)
							{
								LogOutputString(string.Format("Got another which is ahead of us {0} position sender is at {1}", header.FilePointer, _last_reported_byte_count));
								//Reposition the file and wait for more data again
								_flush_and_reposition = _last_reported_byte_count;
								SendZrposHeader(_last_reported_byte_count);
								_reposition_header_count++;
								_defib_repostion_count++;
							}
							else
							{
								LogOutputString(string.Format("We have caught up my_pos {0}", header.FilePointer));
								_ack_event_byte_count = header.FilePointer;
								_received_expected_data = true;
								ChangeState(ReceiverState.ReceivingFileData);
								_sending_ack = false;
							}

							// Notify an interested client about stats
							if (_file_receive_progress != null)
							{
								_file_receive_progress(_ack_event_byte_count, _file_size);
							}
						}
						else
						{
							LogOutputString("Unexpected ZData");
							ChangeState(ReceiverState.Idle);
						}
					}
					break;
				case ZModemParser.FrameType.ZEOF:
					{
						if (_state == ReceiverState.ReceivingFileData)
						{
							// Sanity confirm we are working on the same data the sender is
							if (_ack_event_byte_count != header.FilePointer)
							{
								LogOutputString(string.Format("Mis-alignment with EOF.  Sender says: {0} we think: {1}", header.FilePointer, _ack_event_byte_count));
								ChangeState(ReceiverState.FlushAndReposition);
								_flush_and_reposition = _last_reported_byte_count;
								SendZrposHeader(_last_reported_byte_count);
								_reposition_header_count++;
							}
							else
							{
								// Close down the file 
								if (_fs != null && _current_file != null)
								{
									// A failure to flush or close aborts the whole transfer with
									// an error header and Halted, skipping the completion events.
									try
									{
										LogOutputString(string.Format("EOF Flushing data to file {0}", _current_file.FullName));
										_fs.Flush();
										_fs.Close();
										_fs.Dispose();
										_fs = null;
									}
									catch (Exception)
									{
										LogOutputString(string.Format("Mis-alignment with EOF.  Could not close received file {0}", _current_file.FullName));
										ChangeState(ReceiverState.Halted);
										SendAbortHexFrameHeader();
										return;
									}

									// If we completely received the file then notify that we have received it
									if (_current_transfer.FileSize == _current_transfer.ReceivedByteCount)
									{
										_current_transfer.Completed = true;
									}
									// Notify an interested client that we have finished the transfer of the file
									if (_file_receive_progress != null)
									{
										_file_receive_progress(_ack_event_byte_count, _file_size);
									}
									if (_on_file_recieved != null)
									{
										_on_file_recieved(_current_transfer);
									}
								}
								// Ack the End of File so it does not get retried.
								ChangeState(ReceiverState.Finishing);
								SendZRInitHexFrameHeader();
							}
						}
						else
						if (_state == ReceiverState.FlushAndReposition)
						{
							_flush_and_reposition = _last_reported_byte_count;
							SendZrposHeader(_last_reported_byte_count);
							_reposition_header_count++;
						}
						else
						{
							// We got a ZEOF in an unexpected place, log it for now
							LogOutputString("Unexpected ZEOF");
						}
					}
					break;
				case ZModemParser.FrameType.ZFIN:
					{
						// Answers ZFIN with ZFIN and returns to Idle, which archives this
						// transfer's stats.
						if (_state == ReceiverState.Finishing)
						{
							// We have received a FIN from the sender
							// We ACK it and go on to the next file
							ChangeState(ReceiverState.Idle);
							SendZFinHexFrameHeader();
						}
						else
						{
							// We got a finish in an unexpected place, log it for now
							LogOutputString("Unexpected ZFIN");
						}
					}
					break;
				// ZRPOS from the peer is accepted and ignored.
				case ZModemParser.FrameType.ZRPOS:
					{

					}
					break;
			}

			// Any header ends the current run of data blocks, so the count toward 10 restarts
			// here.
			_header_count = 0;
			// Only a ZDATA header arms the flag, so the first ZCRCQ right after it is acknowledged
			// without the 10-block run.
			if (header.Type == (int)ZModemParser.FrameType.ZDATA)
			{
				_assume_crc_q_block_is_last_block = true;
			}
			else
			{
				_assume_crc_q_block_is_last_block = false;
			}
			UpdateChange(false);
		}

		/// <summary>
		/// This is the main entry point for a bad frame header which arrived on the data link
		/// notifying this class of a bad incoming frame header
		/// </summary>
		/// <param name="header"></param>
		public void FrameHeaderError(FrameHeader header)
		{
			// Every bad header is answered with ZNAK, whatever its type and state, and the state
			// is left unchanged.
			LogOutputString(string.Format("WORM FrameHeaderError({0});", ((ZModemParser.FrameType)header.Type).ToString()));
			UpdateChange();
			_bad_frame_header_count++;
			if (_on_error != null)
			{
				// Message and args give good then bad header counts, the bad count already
				// including this header.
				string err_msg = string.Format("Got bad header block #{0} out of #{1}", _good_frame_header_count, _bad_frame_header_count);
				_on_error(RALBERENModemReceiver.Error.BadHeaderBlock, err_msg, _good_frame_header_count, _bad_frame_header_count);
			}

			switch ((ZModemParser.FrameType)header.Type)
			{
				default:
				{
					SendNAKHexFrameHeader();
				}
				break;
			}

			UpdateChange(false);
		}

		/// <summary>
		/// This is the main entry point for a data block which arrived on the data link
		/// notifying this class of an incoming data block
		/// </summary>
		/// <param name="block"></param>
		public void DataBlockReceived(DataBlock block)
		{
			// Handles one good data block; its end type selects the action: ZCRCW carries the file
			// name, ZCRCG streams data, ZCRCQ streams and may be acknowledged, and ZCRCE ends a
			// run.
			string str = "WORM DataBlockReceived(";
			ZModemParser.FrameEndType et = (ZModemParser.FrameEndType)block.Type;
			LogOutputString(string.Format(str + "{0});", et.ToString()));

			UpdateChange();

			if (_state == ReceiverState.ReceivingFileData)
			{
				// Streaming blocks must hold exactly 1024 bytes; a shorter or longer one goes
				// through DataBlockError, which leaves ReceivingFileData, so the switch below then
				// skips storing it.
				if (block.Type == (int)ZModemParser.FrameEndType.ZCRCG || block.Type == (int)ZModemParser.FrameEndType.ZCRCQ)
				{
					if (block.Data.Length != 1024)
					{
						LogOutputString(string.Format("WARNING Expected block size {0} bytes but was {1} bytes", 1024, block.Data.Length));
						DataBlockError(block);
					}
				}
				// Counted as good even when the size check just reported it as bad.
				_good_frame_data_count++;
			}

			switch ((ZModemParser.FrameEndType)block.Type)
			{
				case ZModemParser.FrameEndType.ZCRCW:
					{
						// Check to see if this is a file name init block
						if (_state == ReceiverState.NegotiatingFileName)
						{
							_ack_event_byte_count = 0;
							_last_reported_byte_count = 0;
							_transfer_start_time = DateTime.Now;
							if(ParseFileNameAndSetupToReceiveFileData(block.Data) == true)
							{
								ChangeState(ReceiverState.ReceivingFileData);
								// ZRPOS 0 asks the sender to start the file data from offset 0.
								SendZrposHeader(_ack_event_byte_count);
								if (_on_file_receive_starting != null)
								{
									_on_file_receive_starting(_current_file.FullName, _file_size);
								}
							}
							else
							{ 
								LogOutputString("Failed to parse filename out of Data block sending ZSkip");
								// ZSKIP asks the sender to skip this file while the receiver stays
								// in NegotiatingFileName for the next offer.
								SendZSkipHeader();
							}
						}
						else
						{
							LogOutputString("Unexpected ZCRCW Data Block");
						}
					}
					break;
				case ZModemParser.FrameEndType.ZCRCG:		// Fast streaming
					{
						if (_state == ReceiverState.ReceivingFileData)
						{
							_header_count++;

							// Store it to the file
							uint old_file_pos = _ack_event_byte_count;
							LogOutputString(string.Format("WORM writing data.length {0} to _file_pos {1} in file", block.Data.Length, _ack_event_byte_count));
							if (_received_expected_data)
							{
								LogOutputString("lost_data flag is set.");
							}
							// StoreData returns the stream position after the write, e.g. 1024
							// bytes at offset 2048 gives 3072.
							_ack_event_byte_count = StoreData(block.Data, _ack_event_byte_count);
							if (_sending_ack)
							{
								_last_reported_byte_count = old_file_pos;
								LogOutputString(string.Format("Setting _last_reported_byte_count {0}", _last_reported_byte_count));
								_sending_ack = false;
								_received_expected_data = false;
							}

							// Notify an interested client that we have made forward progress on the file
							if (_file_receive_progress != null)
							{
								_file_receive_progress(_ack_event_byte_count, _file_size);
							}
						}
					}
					break;
				case ZModemParser.FrameEndType.ZCRCQ:
					{
						if (_state == ReceiverState.ReceivingFileData)
						{ 
							_header_count++;

							// Store it to the file
							LogOutputString(string.Format("WORM writing data.length {0} to {1} in file", block.Data.Length, _ack_event_byte_count));
							_ack_event_byte_count = StoreData(block.Data, _ack_event_byte_count);
							if (_received_expected_data)
							{
								LogOutputString("lost_data flag is set.");
							}

							// Acknowledge when this is the first block after a ZDATA header or
							// exactly the tenth streaming block in a row. E.g. ZDATA, nine ZCRCG
							// and one ZCRCQ gives a count of 10 and a ZACK; ZDATA, five ZCRCG and
							// a ZCRCQ gives 6 and falls to the checks below.
							if (_assume_crc_q_block_is_last_block || _header_count == 10)
							{
								_sending_ack = true;
								SendZACKHexFrameHeader(_ack_event_byte_count);
								_last_reported_byte_count = _ack_event_byte_count;
							}
							else
							{
								// A short run with no accepted resend is treated as lost data: the
								// sender is told to go back to the last confirmed offset, though
								// this block is already written.
								if (_received_expected_data == false)
								{
									LogOutputString(string.Format("Haven't received 10 in a row, and not received {1} what we expect, causing reposition", _header_count, 10, _last_reported_byte_count));
									_flush_and_reposition = _last_reported_byte_count;
									SendZrposHeader(_last_reported_byte_count);
									_reposition_header_count++;
									ChangeState(ReceiverState.FlushAndReposition);
								}
								else
								{
									LogOutputString(string.Format("WARNING Received what we expect plus haven't received 10 in a row, causing ACK {0}", 10));
									_sending_ack = true;
									_received_expected_data = false;
									SendZACKHexFrameHeader(_ack_event_byte_count);
									_last_reported_byte_count = _ack_event_byte_count;
									LogOutputString(string.Format("Setting _last_reported_byte_count {0}", _last_reported_byte_count));
								}
							}

							// Notify an interested client that we have made forward progress on the file
							if (_file_receive_progress != null)
							{
								_file_receive_progress(_ack_event_byte_count, _file_size);
							}
						}
						// Reset in every state, so the next run counts from zero after a ZCRCQ.
						_header_count = 0;
					}
					break;
				// ZCRCE data is stored without any ACK; the ZEOF that follows checks the offset.
				case ZModemParser.FrameEndType.ZCRCE:
					{
						if (_state == ReceiverState.ReceivingFileData)
						{ 
							// Store it to the file
							LogOutputString(string.Format("WORM writing data.length {0} to {1} in file", block.Data.Length, _ack_event_byte_count));
							_ack_event_byte_count = StoreData(block.Data, _ack_event_byte_count);

							// Notify an interested client that we have finished the transfer of the file
							if (_file_receive_progress != null)
							{
								_file_receive_progress(_ack_event_byte_count, _file_size);
							}
						}
					}
					break;
			}

			// The first-block allowance after a ZDATA header covers exactly one data block of any
			// type.
			_assume_crc_q_block_is_last_block = false;
			UpdateChange(false);
		}

		/// <summary>
		/// This is the main entry point for a bad data block which arrived on the data link
		/// notifying this class of a bad incoming data block
		/// </summary>
		/// <param name="block"></param>
		public void DataBlockError(DataBlock block)
		{
			// Handles a data block that failed its check, or one DataBlockReceived rejected for
			// size; it always counts it and reports BadDataBlock.
			LogOutputString(string.Format("WORM DataBlockError({0});", ((ZModemParser.FrameEndType)block.Type).ToString()));
			UpdateChange();
			_bad_frame_data_count++;
			if (_on_error != null)
			{
				string err_msg = string.Format("Got bad data block #{0} out of #{1}", _good_frame_data_count, _bad_frame_data_count);
				_on_error(RALBERENModemReceiver.Error.BadDataBlock, err_msg, _good_frame_data_count, _bad_frame_data_count);
			}

			// A bad ZCRCG while a ZACK is outstanding makes the current write offset the confirmed
			// offset and ends the outstanding ACK.
			if (_sending_ack && block.Type == (int)ZModemParser.FrameEndType.ZCRCG)
			{
				_last_reported_byte_count = _ack_event_byte_count;
				LogOutputString(string.Format("Setting _last_reported_byte_count {0}", _last_reported_byte_count));
				_sending_ack = false;
			}

			if (_state == ReceiverState.ReceivingFileData)
			{
				LogOutputString(string.Format("Bad block rec'd, issueing a reposition command to sender for byte {0}", _ack_event_byte_count));
				// Asks for a resend from the write offset, which is the first byte not yet stored,
				// since the bad block was never written.
				_flush_and_reposition = _ack_event_byte_count;
				SendZrposHeader(_ack_event_byte_count);
				_reposition_header_count++;
				ChangeState(ReceiverState.FlushAndReposition);
			}
			else
			if (_state == ReceiverState.Initializing || _state == ReceiverState.NegotiatingFileName)
			{
				LogOutputString("Bad block rec'd, issueing a skip command to sender");
				// A bad block during setup, such as a damaged file-name block, is answered with
				// ZSKIP and no state change.
				SendZSkipHeader();
			}
			UpdateChange(false);
		}

        #endregion

        #region HELPERS

        /// <summary>
        /// Runs on a timer thread once _timeout ms pass without any entry-point call; it only acts
        /// while running and mid-transfer, and entering Idle closes the file and archives the
        /// stats.
        /// </summary>
        private void OnRestartTimeout(object state)
		{
			if (_run)
			{
				if (_state != ReceiverState.Idle && _state != ReceiverState.Halted)
				{
					LogOutputString("WARNING - Transfer Timed Out");
					if (_on_error != null)
					{
						string err_msg = string.Format("Transfer hasn't made progress in {0} milli seconds", _timeout);
						_on_error(RALBERENModemReceiver.Error.Timeout, err_msg, _timeout, 0);
					}
					ChangeState(ReceiverState.Idle);
				}
			}
		}

		/// <summary>
		/// Counts one long pause per silent gap: the one-shot timer is not re-armed here, only by
		/// the next incoming call, and the state is not changed.
		/// </summary>
		private void OnDefibLongPause(object state)
		{
			if (_run)
			{
				if (_state != ReceiverState.Idle && _state != ReceiverState.Halted)
				{
					string str = string.Format("WARNING - Long Pause from Defib ({0} msec)", 4000);
					LogOutputString(str);
					if (_on_error != null)
					{
						_on_error(RALBERENModemReceiver.Error.DefibLongPause, str, 4000, 0);
					}
					_defib_long_pause_count++;
					UpdateChange(false);
				}
			}
		}

		/// <summary>
		/// Entering the current state again does nothing and raises no event; every real change is
		/// logged and reported after _state is set.
		/// </summary>
		private void ChangeState(ReceiverState entered_state)
		{
			if (_state == entered_state)
				return;

			LogOutputString(string.Format("ChangeState( fromSate='{0}',  toState='{1}');", _state.ToString(), entered_state.ToString()));

			// Exiting
			switch (entered_state)
			{
				// Transfer completed or cancelled/failed
				case ReceiverState.Idle:
				// Both end states close any writable file and zero every counter, so the next
				// transfer starts clean; _current_transfer is archived even when the transfer did
				// not complete.
				case ReceiverState.Halted:
					{
						// Close down the transfer file
						if (_fs != null)
						{
							if (_fs.CanWrite)
							{
								LogOutputString(string.Format("Entered state {0} cleaning up", entered_state, _current_file.FullName));
								_fs.Flush();
								_fs.Close();
								_fs.Dispose();
							}
						}

						// Cleanup
						_fs = null;
						_current_file = null;
						_ack_event_byte_count = 0;
						_last_reported_byte_count = 0;
						_flush_and_reposition = 0;
						_file_size = 0;
						_header_count = 0;
						_good_frame_data_count = 0;
						_good_frame_header_count = 0;
						_bad_frame_data_count = 0;
						_bad_frame_header_count = 0;
						_reposition_header_count = 0;
						_received_expected_data = false;
						_assume_crc_q_block_is_last_block = false;
						_sending_ack = false;
						_defib_long_pause_count = 0;
						_defib_repostion_count = 0;
						_transfer_start_time = DateTime.MinValue;

						// Post the stats of this completed transfer to the transfer stats log
						if (_current_transfer != null)
						{
							_previous_transfers.Add(_current_transfer);
						}

						// Reset the current transfer so it can ready for the next file transfer
						_current_transfer = null;
					}
					break;
			}

			_state = entered_state;

			// Notify an interested client that we have entered a new state
			if (_on_state_change != null)
			{
				_on_state_change(entered_state);
			}
		}

		private void OnRestartTimeoutChange(int timeout)
		{
			_timeout = timeout;
			UpdateChange();
		}

		/// <summary>
		/// Restarts both one-shot timers from now. With _timeout still 0, the restart timer fires
		/// at once, and a negative value other than Timeout.Infinite makes Timer.Change throw.
		/// </summary>
		private void UpdateChange()
		{
			_restart_timer.Change(_timeout, Timeout.Infinite);
			_long_silence_timer.Change(4000, Timeout.Infinite);	// 4 seconds
		}

		/// <summary>
		/// Switching on goes straight to Idle; switching off sends ZCAN only when a transfer is
		/// under way, then Halted closes the file. _run is updated after the state change.
		/// </summary>
		private void OnRun(bool run)
		{
			if (_run != run)
			{
				if (run == true)
				{
					ChangeState(ReceiverState.Idle);
					LogOutputString("I got the run flag I am ready to receive a file");
				}
				else
				{
					if (_state != ReceiverState.Halted && _state != ReceiverState.Idle)
					{
						SendZCanFrameHeader();
					}

					ChangeState(ReceiverState.Halted);
					LogOutputString("I got the stop flag I might have halted in the middle of a transfer");
				}
				_run = run;
			}
		}

		private void LogOutputString(string entry)
		{
			if (_on_log_output != null)
			{
				_on_log_output(entry);
			}
		}

		/// <summary>
		/// Outgoing headers only leave through the event, so with no subscriber nothing is sent.
		/// </summary>
		private void SendFrameHeaderBytes(byte[] header)
		{
			if (_on_send_frame_header != null)
			{
				_on_send_frame_header(header);
			}
		}

		/// <summary>
		/// Parse the file name and size out of the file information block and open the file for writing
		/// </summary>
		/// <param name="data">The file name and size in the data block</param>
		/// <returns>Returns true if the name could be parsed and a file created, false on fail</returns>
		private bool ParseFileNameAndSetupToReceiveFileData(byte[] data)
		{
			// Parse out the header block
			int count = -1;
			// count becomes the index of the first zero byte, which ends the name; size_end is the
			// next zero byte after it, which ends the size text. E.g. "a.txt\0" followed by "1234
			// 0 0\0" gives count 5 and size_end 14.
			int name_end = -1;
			int size_end = -1;
			for (int i = 0; i < data.Length; i++)
			{
				if (count >= 0 && size_end < 0 && data[i] == 0)
				{
					size_end = i;
					break;
				}
				if (count < 0 && data[i] == 0)
				{
					count = i;
				}
			}

			string file_name = string.Empty;
			string file_len = string.Empty;

			// A name that is empty (zero byte at index 0) or has no terminating zero byte is
			// rejected.
			if (count > 0)
			{
				file_name = Encoding.ASCII.GetString(data, 0, count);
			}
			else
			{
				return false;
			}

			// The size text must also end with a zero byte after the name's; otherwise the block
			// is rejected.
			if (size_end > 0)
			{
				file_len = Encoding.ASCII.GetString(data, count + 1, size_end - count - 1);
			}
			else
			{
				return false;
			}

			LogOutputString(string.Format("Got file name {0} and file size {1}", file_name, file_len));
			// Open the file for writing
			if (file_name.Length > 0)
			{
				string base_path = _received_file_directory.FullName;
				// GetFullPath resolves "..", so a name such as "../x" lands outside the folder and
				// fails the prefix check, which ignores case and needs a trailing separator.
				string full_path = Path.GetFullPath(Path.Combine(base_path, file_name));
				string base_prefix = base_path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				if (!full_path.StartsWith(base_prefix, StringComparison.OrdinalIgnoreCase))
				{
					LogOutputString(string.Format("File name {0} does not resolve inside {1}", file_name, base_path));
					return false;
				}

				_current_file = new FileInfo(full_path);
				// An existing file is never overwritten; the offer is refused, which leads to
				// ZSKIP.
				if (_current_file.Exists)
				{
					return false;
				}

				try
				{
					_fs = _current_file.OpenWrite();
				}
				catch (Exception write_err)
				{
					LogOutputString(string.Format("Exception opening outbound file for wtite access {0}", write_err.Message));
					return false;
				}

				LogOutputString(string.Format("Opened {0}  Prep for writing to {1}", _current_file.Name, _received_file_directory.FullName));
			}
			// Check the file size
			if (file_len.Length > 0)
			{
				// Only the first space-separated field is the size, e.g. "1234 0 0" gives 1234;
				// text that isn't a plain unsigned number makes uint.Parse throw out to
				// DataBlockReceived.
				_file_size = uint.Parse(file_len.Split(' ')[0]);
			}

			// Convert.ToInt32 throws for sizes above int.MaxValue.
			_current_transfer = new TransferStats(_current_file.FullName, Convert.ToInt32(_file_size), DateTime.Now);
			return true;
		}

		/// <summary>
		/// Writes each block at an absolute offset and flushes it, so resent blocks overwrite
		/// earlier bytes at the same positions, and returns the position after the write.
		/// </summary>
		private uint StoreData(byte[] data, uint file_pos)
		{
			// Write data in the file at the file_pos
			if (_fs != null)
			{
				if (_fs.CanWrite)
				{
					_fs.Seek((long)file_pos, SeekOrigin.Begin);
					_fs.Write(data, 0, data.Length);
					_fs.Flush();
					return (uint)_fs.Position;
				}
				else
				{
					// A stream that can no longer be written to is replaced by a new OpenWrite on
					// the same file, and the call retries.
					_fs = _current_file.OpenWrite();
					return StoreData(data, file_pos);
				}
			}
			else if (_current_file != null)
			{
				_fs = _current_file.OpenWrite();
				return StoreData(data, file_pos);
			}
			// Returning 0 with no file moves the write offset back to the start.
			return 0;       // Don't know where the data goes
		}

		private void SendZrposHeader(uint file_pos)
		{
			LogOutputString(string.Format("SendZrposHeader({0})", file_pos));
			byte[] send_data = ZModemParser.GetZRPosHexFrameHeader(file_pos);
			SendFrameHeaderBytes(send_data);
		}

		private void SendAbortHexFrameHeader()
		{
			LogOutputString("SendAbortHexFrameHeader()");
			byte[] send_data = ZModemParser.GetZFErrorHexFrameHeader();
			SendFrameHeaderBytes(send_data);
		}

		private void SendZSkipHeader()
		{
			LogOutputString("SendZSkipHexFrameHeader()");
			byte[] send_data = ZModemParser.GetZSkipHexFrameHeader(0, 0, 0, 0);
			SendFrameHeaderBytes(send_data);
		}

		private void SendZACKHexFrameHeader(uint file_pos)
		{
			LogOutputString(string.Format("SendZACKHexFrameHeader({0})", file_pos));
			byte[] send_data = ZModemParser.GetZACKHexFrameHeader(file_pos);
			SendFrameHeaderBytes(send_data);
		}

		private void SendZRInitHexFrameHeader()
		{
			LogOutputString("SendZRInitHexFrameHeader()");
			byte[] send_data = ZModemParser.GetZRInitHexFrameHeader(0, 0, 0, 0);
			SendFrameHeaderBytes(send_data);
		}

		private void SendZFinHexFrameHeader()
		{
			LogOutputString("SendZFinHexFrameHeader()");
			byte[] send_data = ZModemParser.GetZFinHexFrameHeader(0, 0, 0, 0);
			SendFrameHeaderBytes(send_data);
		}

		private void SendNAKHexFrameHeader()
		{
			LogOutputString("SendNAKHexFrameHeader()");
			byte[] send_data = ZModemParser.GetZNAKHexFrameHeader();
			SendFrameHeaderBytes(send_data);
		}

		private void SendZCanFrameHeader()
		{
			LogOutputString("SendZCanFrameHeader()");
			byte[] send_data = ZModemParser.GetZCanHeader();
			SendFrameHeaderBytes(send_data);
		}

        #endregion

        #region TransferStats

        /// <summary>
        /// Snapshot of one transfer, whose fields UpdateChange(bool) overwrites from the receiver's
        /// counters on every call, so values such as ReceivedByteCount can go down after a
        /// repositioning.
        /// </summary>
        public class TransferStats
		{
			// Data members
			private bool _completed;
			private Error _last_error;
			private string _file_name;
			private int _file_size;
			private int _received_byte_count;
			private DateTime _start_time;
			private DateTime _finish_time;
			private int _good_data_blocks_rec;
			private int _bad_data_blocks_rec;
			private int _good_headers_rec;
			private int _bad_headers_rec;
			private int _reciever_initiated_repositions;
			private int _defib_initiated_repositions;
			private int _defib_long_silence_count;
			// Constructors
			public TransferStats(string full_file_path, int file_size, DateTime start_time)
			{
				_file_name = full_file_path;
				_file_size = file_size;
				_start_time = start_time;
				_completed = false;
				_bad_data_blocks_rec = 0;
				_bad_headers_rec = 0;
				_defib_long_silence_count = 0;
				_defib_initiated_repositions = 0;
				_finish_time = DateTime.MinValue;
				_good_data_blocks_rec = 0;
				_good_headers_rec = 0;
				_last_error = Error.NoError;
				_received_byte_count = 0;
				_reciever_initiated_repositions = 0;
			}

			public bool Completed
			{
				get { return _completed; }
				set { _completed = value; }
			}

			public RALBERENModemReceiver.Error LastError
			{
				get { return _last_error; }
				set { _last_error = value; }
			}

			public string FileName
			{
				get { return _file_name; }
				set { _file_name = value; }
			}

			public int FileSize
			{
				get { return _file_size; }
				set { _file_size = value; }
			}

			public int ReceivedByteCount
			{
				get { return _received_byte_count; }
				set { _received_byte_count = value; }
			}

			public DateTime StartTime
			{
				get { return _start_time; }
				set { _start_time = value; }
			}

			public DateTime FinishTime
			{
				get { return _finish_time; }
				set { _finish_time = value; }
			}

			public double ElapsedTime
			{
				get
				{
					return ElapsedTimeSpan.TotalSeconds;
				}
			}

			/// <summary>
			/// Uses the finish time only for a completed transfer whose finish is after its start;
			/// otherwise it measures up to now, so unfinished or failed transfers keep growing.
			/// </summary>
			public TimeSpan ElapsedTimeSpan
			{
				get
				{
					TimeSpan span;
					if (_completed && _finish_time > _start_time)
					{
						span = _finish_time - _start_time;
					}
					else
					{
						span = DateTime.Now - _start_time;
					}
					return span;
				}
			}

			/// <summary>
			/// Bits per second over the elapsed time, e.g. 20000 bytes in 100 s gives 1600.
			/// </summary>
			public double EffectiveBitRate
			{
				get
				{
					double elapsed = ElapsedTime;
					if (elapsed > 0.0)
					{
						return (_received_byte_count * 8.0) / elapsed;
					}
					return 0.0;
				}
			}

			public double EstimatedTimeToFinish
			{
				get
				{
					// E.g. a 10000-byte file with 2000 received at 1600 bit/s: 64000 bits
					// remaining over 1600 gives 40 s; below 0.1 bit/s it returns 0.
					double bit_count_remaining = Convert.ToDouble(_file_size - _received_byte_count) * 8;
					double bit_rate = EffectiveBitRate;
					if (bit_rate < .1)
						return 0.0;	// don't know yet
					return bit_count_remaining / bit_rate;
				}
			}

			public TimeSpan EstimatedTimeSpanToFinish
			{
				get
				{
					// Convert.ToInt64 rounds the seconds to the nearest whole number, and each
					// second is 10,000,000 ticks.
					return new TimeSpan(Convert.ToInt64(EstimatedTimeToFinish) * 10000000);
				}
			}
      
			public int GoodDataBlocksReceived
			{
				get { return _good_data_blocks_rec; }
				set { _good_data_blocks_rec = value; }
			}

			public int BadDataBlocksReceived
			{
				get { return _bad_data_blocks_rec; }
				set { _bad_data_blocks_rec = value; }
			}

			public int GoodHeadersReceived
			{
				get { return _good_headers_rec; }
				set { _good_headers_rec = value; }
			}

			public int BadHeadersReceived
			{
				get { return _bad_headers_rec; }
				set { _bad_headers_rec = value; }
			}

			public int GoodBlocksReceived
			{
				get { return _good_data_blocks_rec + _good_headers_rec; }
			}

			public int BadBlocksReceived
			{
				get { return _bad_data_blocks_rec + _bad_headers_rec; }
			}

			public int ReceiverInitiatedRepositions
			{
				get { return _reciever_initiated_repositions; }
				set { _reciever_initiated_repositions = value; }
			}

			public int DefibInitiatedRepositions
			{
				get { return _defib_initiated_repositions; }
				set { _defib_initiated_repositions = value; }
			}

			public int DefibLongSilenceCount
			{
				get { return _defib_long_silence_count; }
				set { _defib_long_silence_count = value; }
			}

			/// <summary>
			/// Repositions counted in DefibInitiatedRepositions count as errors alongside bad
			/// blocks.
			/// </summary>
			public int TotalErrorCount
			{
				get { return _bad_data_blocks_rec + _bad_headers_rec + _defib_initiated_repositions; }
			}

			/// <summary>
			/// Returns a value from 0 to 1. Long silences weigh four errors each: CLQ is good
			/// blocks over (4 × silences + errors), and the result is 1 − 7/CLQ. E.g. 100 good, 2
			/// errors, 1 silence: 100/6 ≈ 16.7, 7/16.7 ≈ 0.42, result ≈ 0.58; when 7/CLQ exceeds
			/// 0.9999 the result is 0.
			/// </summary>
			public double CommunicationLinkQuality
			{
				get
				{
					if (GoodBlocksReceived > 0)
					{
						if (TotalErrorCount < 1)
						{
							return 1.0;
						}

						double CLQ;
						CLQ = Convert.ToDouble(GoodBlocksReceived) / Convert.ToDouble(DefibLongSilenceCount * 4 + TotalErrorCount);
						double ClqFloat;

						ClqFloat = Convert.ToDouble(7) / CLQ;

						// No noise level out there could possibly be this good
						if (ClqFloat > .9999)
							ClqFloat = 1.00;

						if (ClqFloat < 0)
						{
							ClqFloat = 0;
						}

						// Return the link quality, expressed as a percent
						return (1.0 - ClqFloat);
					}
					else
					{
						// With no good blocks, quality is 1 only if nothing bad arrived either.
						if (BadBlocksReceived < 1)
						{
							return 1.0;
						}
						return 0.0;
					}
				}
			}
		}

		/// <summary>
		/// Halted is the start state and the one after Run is set false; Idle waits for ZRQINIT;
		/// FlushAndReposition waits for a ZDATA at or before the requested offset.
		/// </summary>
		public enum ReceiverState
		{
			Halted = 0,
			Idle = 1,
			Initializing = 2,
			NegotiatingFileName = 3,
			ReceivingFileData = 4,
			FlushAndReposition = 5,
			Finishing = 6,
		};


		#endregion
	}

	#endregion
}
