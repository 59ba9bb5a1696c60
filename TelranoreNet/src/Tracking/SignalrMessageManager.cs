/*
 * Sends SignalR messages one at a time through an ISignalrLibrary, queueing any that arrive while
 * a send is in progress or before the server has started. Each attempt starts a 3 second timer. A
 * success result moves on to the next queued message. An error result or a timer tick raises
 * ErrorSendingMessage and retries the same message, up to three attempts, after which it is
 * dropped. Send, the result handler and the timer handler share IsStarted, IsBusySending,
 * SendAttempts and the message being sent.
 */
using System;
using System.Collections.Generic;
using Telranor.eNet.Common;
using Telranor.eNet.SignalR;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Tracking
{
    public class SignalrMessageManager
    {
        public bool IsConnected { get; set; }
        public bool IsBusySending { get; set; }
        public bool IsStarted { get; set; }
        public int SendAttempts { get; set; }
        public Queue<ISignalrMessage> MessageQue { get; } = new Queue<ISignalrMessage>();

        public event Action ErrorSendingMessage;
        public event Action SuccessSendingMessage;

        public SignalrMessageManager(ISignalrLibrary library, ITimer timer)
        {
            if (library == null)
            {
                throw new ArgumentNullException("library");
            }

            if (timer == null)
            {
                throw new ArgumentNullException("timer");
            }
            _library = library;
            _library.SendSignalrLibraryMessageResult += OnSendSignalrMessageResult;
            _timer = timer;
            _timer.Tick += TimerOnTick;
        }

        public void Send(ISignalrMessage message)
        {
            _logger.Log(LogLevel.Info, $"Sending SignalR message: {message}");
            // Until ServerStarted is called, or while another message is in flight, messages wait
            // in the queue in arrival order.
            if (IsBusySending || !IsStarted)
            {
                MessageQue.Enqueue(message);
                _logger.Log(LogLevel.Info, $"Busy sending - putting SignalR mesasge in the que instead.");
                return;
            }

            IsBusySending = true;
            // Attempts are counted per message, so the counter starts again here.
            SendAttempts = 0;
            AttemptSendingMessage(message);
        }

        public void ClearSendingQueue()
        {
            // Stops the timer and empties the queue; Send then queues again until ServerStarted is
            // called.
            IsStarted = false;
            IsBusySending = false;
            IsConnected = false;
            MessageQue?.Clear();
            _timer.StopTimer();
        }

        public void ServerStarted()
        {
            IsStarted = true;
            // Sends anything that was queued before the start.
            SendNextQueuedMessage();
        }

        private void OnSendSignalrMessageResult(int resultType, Dictionary<string, string> resultFields)
        {
            // Result types other than sent and error are ignored.
            switch (resultType)
            {
                case RESULT_TYPE_MESSAGE_SENT:
                    _logger.Log(LogLevel.Trace, $"Success sending SignalR message: {Conversion.FieldsToString(resultFields)}");
                    SuccessSendingMessage?.Invoke();
                    SendNextQueuedMessage();
                    break;
                case RESULT_TYPE_ERROR:
                    _logger.Log(LogLevel.Error, $"Error sending SignalR message: {Conversion.FieldsToString(resultFields)}!");
                    DisplayErrorAndAttemptSendingMessage();
                    break;
            }
        }

        private void TimerOnTick()
        {
            _logger.Log(LogLevel.Warn, $"SignalR send timer elapsed ({SEND_TIMER_INTERVAL_IN_SECONDS} second timeout)");
            DisplayErrorAndAttemptSendingMessage();
        }

        private void DisplayErrorAndAttemptSendingMessage()
        {
            ErrorSendingMessage?.Invoke();
            AttemptSendingMessage(_messageBeingSent);
        }

        private void AttemptSendingMessage(ISignalrMessage message)
        {
            _messageBeingSent = message;
            // The attempt is counted before the check; e.g. the fourth call for the same message
            // exceeds MAX_SEND_ATTEMPTS (3), so that message is dropped and the next queued one is
            // tried.
            if (++SendAttempts > MAX_SEND_ATTEMPTS)
            {
                _logger.Log(LogLevel.Error, $"Aborting sending SignalR message - exceeded max number of attempts ({MAX_SEND_ATTEMPTS})");
                SendNextQueuedMessage();
                return;
            }
            _timer.StartTimer(SEND_TIMER_INTERVAL_IN_SECONDS);
            // When not connected, nothing is sent, so this attempt ends only when the timer ticks.
            // With no connection, a message is dropped after three such timeouts.
            if (IsConnected)
            {
                _library.SendMessage(message);
            }
        }

        private void SendNextQueuedMessage()
        {
            if (MessageQue.Count == 0)
            {
                _logger.Log(LogLevel.Trace, $"No more SignalR messages to send.");
                // With the queue empty, the timer stops and the next Send goes out directly.
                FinishSending();
                return;
            }
            _logger.Log(LogLevel.Info, $"Sending the next SignalR message from que.");
            IsBusySending = true;
            _messageBeingSent = MessageQue.Dequeue();
            SendAttempts = 0;
            AttemptSendingMessage(_messageBeingSent);
        }

        private void FinishSending()
        {
            _timer.StopTimer();
            IsBusySending = false;
        }

        public const int SEND_TIMER_INTERVAL_IN_SECONDS = 3;
        private readonly ISignalrLibrary _library;
        private ISignalrMessage _messageBeingSent;
        private readonly ITimer _timer;
        public const int MAX_SEND_ATTEMPTS = 3;
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private const int RESULT_TYPE_MESSAGE_SENT = 0;
        private const int RESULT_TYPE_ERROR = 1;
    }
}
