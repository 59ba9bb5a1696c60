using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.IO;
using Presenter;
using Domain;

namespace Model {
	public class ClientConnectionModel : IClientConnectionModel {
		const string MsgTerminator = "</RALBEREN>";
		ObjectDelegate connectSuccessEvent;
		EventDelegate disconnectEvent;
		ObjectDelegate connectFailEvent;
		ObjectDelegate receiveEvent;
		ObjectDelegate messageEvent;

		Queue<string> mImportQueue = new Queue<string>();
		Socket mLocalSocket = null;
		StringBuilder mRcvMessage = new StringBuilder();
		byte[] mMsgBuffer = null;
		int mMsgSize = 0;
		int mFullMsgCount = 0;
		byte[] mSizeBytes = new byte[4];
		int mSizeCount = 0;

		public ClientConnectionModel() {
			ModelHelper.ClientConnectionModel = this;
		}

		public void SubscribeConnectSuccess(ObjectDelegate listener) {
			connectSuccessEvent += listener;
		}

		public void SubscribeDisconnect(EventDelegate listener) {
			disconnectEvent += listener;
		}

		public void SubscribeConnectFailure(ObjectDelegate listener) {
			connectFailEvent += listener;
		}

		public void SubscribeReceiveEvent(ObjectDelegate listener) {
			receiveEvent += listener;
		}

		public void SubscribeMessageEvent(ObjectDelegate listener) {
			messageEvent += listener;
		}

		public void ConnectToServer(string serverUrl, string serverPort) {
			// This parse sits outside the try, so a bad port string throws to the caller instead
			// of raising connectFailEvent.
			int serverPortInt = int.Parse(serverPort);
			try {
				IPAddress ipAddress;
				if(!IPAddress.TryParse(serverUrl, out ipAddress)) {
					IPHostEntry ipe = Dns.GetHostEntry(serverUrl);
					if(ipe.AddressList.Length > 0) {
						ipAddress = ipe.AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? ipe.AddressList[0];
					} else {
						throw new System.ApplicationException("IP address specified could not be resolved");
					}
				}
				Byte[] ipAddressByteArray = ipAddress.GetAddressBytes();
				say("IP bytes len: " + ipAddressByteArray.Length);
				IPEndPoint ip = new IPEndPoint(ipAddress, serverPortInt);
				// The socket is IPv4 only, so a host name's first IPv4 address is taken; an IPv6
				// address (given, or the only one resolved) fails in Connect and is reported through
				// connectFailEvent.
				mLocalSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				mLocalSocket.Connect(ip);
				Byte[] rcvBuffer = new Byte[1];
				//Server is expecting a login procedure... Client sends "TDRV-Client", and responds to the Server's challenge.
				mLocalSocket.ReceiveTimeout = 5000;
				// Each step reads a single byte. A SocketException, including the 5000 ms receive
				// timeout, skips the rest of the login and the connection carries on.
				try {
					mLocalSocket.Receive(rcvBuffer);
					String rcvString = System.Text.Encoding.UTF8.GetString(rcvBuffer);
					if(rcvString == "?") {
						//send realm's name
						Byte[] ret = System.Text.Encoding.UTF8.GetBytes("TDRV-Client");
						mLocalSocket.Send(ret);
						mLocalSocket.Receive(rcvBuffer);
						rcvString = System.Text.Encoding.UTF8.GetString(rcvBuffer);
						if(rcvString == "?") {
							//send credentials for authorization
							ret = System.Text.Encoding.UTF8.GetBytes("YOUR_AUTH_TOKEN");
							mLocalSocket.Send(ret);
						}
					} else {
						throw new System.ApplicationException("Login protocol failed");
					}
				} catch(System.Net.Sockets.SocketException) {
					//Server may send a response before the first message without handling the login protocol; ignored.
				}
				// A message left partway by an earlier connection is dropped, so this one starts with a length.
				resetMessageState();
				rcvBuffer = new Byte[10000];
				SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
				saea.SetBuffer(rcvBuffer, 0, rcvBuffer.Length);
				saea.Completed += new EventHandler<SocketAsyncEventArgs>(OnReceive);
				// The receive loop is armed before success is reported, so data can reach
				// OnReceive while listeners are still handling the success event. A receive that
				// completes at once raises no Completed, so it is handled after success is reported.
				bool receivePending = mLocalSocket.ReceiveAsync(saea);

				ModelHelper.FormattedDataModel.Start12LeadClientConnection();
				TdrProperties.ServerConnected = true;
				if(connectSuccessEvent != null) {
					connectSuccessEvent(new string[] { serverUrl, serverPort });
				}
				if(!receivePending) {
					OnReceive(mLocalSocket, saea);
				}
			} catch(Exception exc) {
				// Raises disconnectEvent even when the socket never connected.
				DisconnectFromServer();

				object[] args = { serverUrl, serverPort, exc };
				if(connectFailEvent != null) {
					connectFailEvent(args);
				}
			}
		}

		public void DisconnectFromServer() {
			if(mLocalSocket != null && mLocalSocket.Connected) {
				mLocalSocket.Shutdown(SocketShutdown.Both);
				mLocalSocket.Disconnect(false);
				mLocalSocket.Close();
			}
			TdrProperties.ServerConnected = false;
			if(disconnectEvent != null) {
				disconnectEvent();
			}
		}

		private void OnReceive(object sender, SocketAsyncEventArgs e) {
			// Zero bytes means the peer closed the connection. The loop is not re-armed and no
			// disconnect is signalled here.
			if(e.BytesTransferred > 0) {
				bool bReceive = true;
				try {
					readCompressedMessage(e);
				} catch(Exception exc) {
					sayException("Error reading data from socket", exc);
				}
				while(mImportQueue.Count > 0) {
					string message = mImportQueue.Dequeue();
					if(receiveEvent != null) {
						receiveEvent(message);
					}
					try {
						bool isDuplicate = ModelHelper.FormattedDataModel.Add12LeadReport(message);
						if(isDuplicate && messageEvent != null) {
							say("Duplicate 12 lead reports not added");
						}
					} catch(NullReferenceException exc) {
						sayTrace("Error adding 12 lead report", exc);
					} catch(Exception exc) {
						sayException("Error adding 12 lead report", exc);
					}
				}
				if(mLocalSocket.Connected) {
					if(bReceive) {
						e.Buffer.Initialize();
						if(!mLocalSocket.ReceiveAsync(e)) {
							OnReceive(sender, e);
						}
					}
				}
			}
		}

		/// <summary>
		/// Messages arrive as a 4-byte length followed by that many compressed bytes. Partial
		/// lengths and messages carry over between receives in mSizeBytes, mSizeCount, mMsgSize,
		/// mMsgBuffer and mFullMsgCount. Each message this receive completes is queued in mImportQueue.
		/// </summary>
		private void readCompressedMessage(SocketAsyncEventArgs e) {
			int offset = 0;
			while(offset < e.BytesTransferred) {
				//get length of data
				if(mMsgSize == 0) {
					// The length may itself be split across receives; its bytes carry over in mSizeBytes.
					int count = Math.Min(4 - mSizeCount, e.BytesTransferred - offset);
					Buffer.BlockCopy(e.Buffer, offset, mSizeBytes, mSizeCount, count);
					offset += count;
					mSizeCount += count;
					if(mSizeCount < 4) {
						break;
					}
					mSizeCount = 0;
					int size = ConversionUtil.GetInt(mSizeBytes, 0);
					if(size < 0) {
						throw new InvalidDataException("Invalid message length: " + size);
					}
					mMsgSize = size;
					// The first allocation holds at most the bytes already received, so a large
					// announced length does not reserve memory on its own.
					mMsgBuffer = new byte[Math.Min(mMsgSize, Math.Max(0, e.BytesTransferred - offset))];
				}
				int full = Math.Min(e.BytesTransferred - offset, mMsgSize - mFullMsgCount);
				if(full > 0) {
					//grow the buffer as data arrives instead of allocating the announced size up front
					if(mFullMsgCount + full > mMsgBuffer.Length) {
						// The buffer doubles, capped at mMsgSize. For example, with size 30000 and
						// 9996 bytes held, adding 10000 gives max(19992, 19996) = 19996.
						Array.Resize(ref mMsgBuffer, (int)Math.Min(mMsgSize, Math.Max((long)mMsgBuffer.Length * 2, (long)mFullMsgCount + full)));
					}
					Buffer.BlockCopy(e.Buffer, offset, mMsgBuffer, mFullMsgCount, full);
					offset += full;
					mFullMsgCount += full;
				}
				// The state is reset before the loop continues, so any bytes left in this receive
				// start with a fresh length prefix. A message that does not decompress is reported
				// and dropped.
				if(mFullMsgCount == mMsgSize) {
					try {
						mImportQueue.Enqueue(ConversionUtil.UnZipData(mMsgBuffer));
					} catch(Exception exc) {
						sayException("Error reading data from socket", exc);
					}
					resetMessageState();
				}
			}
		}

		/// <summary>
		/// Clears a partial length and message, so the next byte read starts a length prefix.
		/// </summary>
		private void resetMessageState() {
			mMsgSize = 0;
			mMsgBuffer = null;
			mFullMsgCount = 0;
			mSizeCount = 0;
		}

		private string readUncompressedMessage(SocketAsyncEventArgs e) {
			string message = null;
			// The buffer is decoded as UTF-16. The returned message includes the terminator, and
			// any text after it is kept for the next call.
			string rcvstr = System.Text.Encoding.Unicode.GetString(e.Buffer, e.Offset, e.BytesTransferred);
			int terminatorIndex = rcvstr.IndexOf(MsgTerminator);
			if(terminatorIndex < 0) {
				//incomplete message, store it for next portion
				mRcvMessage.Append(rcvstr);
				terminatorIndex = mRcvMessage.ToString().IndexOf(MsgTerminator);
				if(terminatorIndex > 0) {
					message = mRcvMessage.ToString().Substring(0, terminatorIndex + MsgTerminator.Length);
					mRcvMessage = new StringBuilder(mRcvMessage.ToString().Substring(terminatorIndex + MsgTerminator.Length));
				}
			} else {
				// contains a part of one message plus the start of another (or part of another)
				mRcvMessage.Append(rcvstr.Substring(0, terminatorIndex + MsgTerminator.Length));
				message = mRcvMessage.ToString();
				mRcvMessage = new StringBuilder(rcvstr.Substring(terminatorIndex + MsgTerminator.Length));
			}
			return message;
		}

		private void sayTrace(string msg, Exception ex) {
			say(String.Format("{0}: {1}\r\n{2}", msg, ex.Message, ex.StackTrace));
		}

		private void sayException(string msg, Exception ex) {
			say(String.Format("{0}: {1}", msg, ex.Message));
		}

		private void say(string msg) {
			if(messageEvent != null) {
				messageEvent(msg);
			}
		}
	}
}
