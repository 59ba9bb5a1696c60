using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace RALBEREN.EvmeFen.Utils
{
    /// <summary>
    /// TraceListener for a TextBox Control.
    /// </summary>
    public class TextBoxTraceListener : TraceListener
    {
        /// <summary>
        /// Null is tolerated; every write is skipped when no TextBox was given.
        /// </summary>
        private readonly TextBox _target;
        private readonly AppendTextDelegate _AppendTextDelegate;
        /// <summary>
        /// Registers itself in Trace.Listeners, so every Trace call in the process reaches this box
        /// from the constructor on.
        /// </summary>
        public TextBoxTraceListener(TextBox target)
        {
            // Causing major lockups so turned it off, not seeing any issues on multithreading
            Trace.UseGlobalLock = false; 
            _target = target;
            _AppendTextDelegate = TextAppend;
            Trace.Listeners.Add(this); // Subscribe this Listener
        }

        /// <summary>
        /// Gets a value indicating whether the trace listener is thread safe.
        /// </summary>
        public override bool IsThreadSafe => true;

        /// <summary>
        /// BeginInvoke queues the append on the UI thread and returns at once, so trace calls from
        /// worker threads never block on the UI; it needs the box's handle to exist.
        /// </summary>
        public override void Write(string message)
        {
            if (_target != null)
                _target.BeginInvoke(_AppendTextDelegate, message);
        }

        /// <summary>
        /// Same as Write with a newline added before queuing, so each line arrives as one append.
        /// </summary>
        public override void WriteLine(string message)
        {
            if (_target != null)
                _target.BeginInvoke(_AppendTextDelegate, message + Environment.NewLine);
        }

        // Used to Invoke from string to txbo.Text.
        private delegate void AppendTextDelegate(string text);

        // Processing method, runs in the UI thread. Mutex is not necessary.
        private void TextAppend(string text)
        {
            // Runs on the UI thread through BeginInvoke, so AppendText is not touched from other
            // threads.
            if (_target != null)
                _target.AppendText(text);
        }
    }
}
