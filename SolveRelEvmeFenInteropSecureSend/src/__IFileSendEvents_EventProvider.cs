using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SolveRel.EvmeFen.Interop.SecureSend
{
	/// <summary>
	/// Summary description for _IFileSendEvents_EventProvider.
	/// </summary>
	internal sealed partial class _IFileSendEvents_EventProvider : _IFileSendEvents_Event /* All the events from the server sink interface go here */ , IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer; // Connection point container object
		private ArrayList m_aEventSinkHelpers; // Event sink helpers
		private IConnectionPoint m_ConnectionPoint; // Connection point object

		/// <summary>
		/// Initialize the connection point stuff
		/// </summary>
		/// <remarks>
		/// This is an internal function that is called by all event hookup functions
		/// if the connection point is not already present. It finds the correct
		/// connection point in the connections the ppobject connectable object can
		/// make by finding the correct GUID for the outgoing interface/events
		/// and if the ppobject is the correct object to make the call on it then
		/// it puts it in the private member variable.
		/// </remarks>
		/// <exception cref="System.InvalidCastException">If the object being passed in does not implement IConnectionPointContainer</exception>
		private void Init()
		{
			IConnectionPoint tmpConnectionPoint = null;
			// IID of the outgoing event interface. It must match what the component's connection
			// point container exposes, or no connection point is found.
			Guid tmpRiid = new Guid(new byte[] {
				0x82, 0x60, 0xbd, 0x34,
				0xd2, 0x6e,
				0x56, 0x4b,
				0x8d, 0x86, 0x8e, 0x8, 0xbc, 0x8f, 0xd4, 0x35 });
			m_ConnectionPointContainer.FindConnectionPoint(ref tmpRiid, out tmpConnectionPoint);
			m_ConnectionPoint = (IConnectionPoint) tmpConnectionPoint;
			// Init replaces the sink list, so it must run only while m_ConnectionPoint is null;
			// otherwise already advised sinks would drop out of the list.
			m_aEventSinkHelpers = new ArrayList();
		}
		#region "SendComplete Event hooks"
        /// <summary>
        /// Hooks up the SendComplete delegate to the COM event.  This method is threadsafe.
        /// </summary>
        /// <param name="SendCompleteDelegate">The COM event handler</param>
        /// <remarks>
        /// Uses the class' sync root to enforce thread safety.
        /// </remarks>
		public void add_SendComplete(_IFileSendEvents_SendCompleteEventHandler SendCompleteDelegate)
		{
            // Every add and remove locks this instance, so the sink list and the connection point
            // always change together.
            Monitor.Enter(this);
            try
            {
                // The connection is set up lazily, on the first subscriber or on the first one
                // after the last subscriber was removed.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IFileSendEvents_SinkHelper tmpSinkHelper = new _IFileSendEvents_SinkHelper();
                int tmpCookie = 0;
                // Each subscription gets its own sink and Advise cookie. The sink is added to the
                // list only after Advise returns, so the list holds only advised sinks.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                // The cookie is stored so that Unadvise later detaches exactly this sink and no
                // other.
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_SendCompleteDelegate = SendCompleteDelegate;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
		}

        /// <summary>
        /// Remove the SendComplete event handler.  This method is threadsafe.
        /// </summary>
        /// <param name="SendCompleteDelegate">
        /// The SendComplete event handler to remoce
        /// </param>
        /// <remarks>
        /// Uses the class' sync root to enforce thread safety.
        /// </remarks>
		public void remove_SendComplete(_IFileSendEvents_SendCompleteEventHandler SendCompleteDelegate)
		{
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    // The count is taken before removal, so a value of 1 means this sink was the
                    // only one and the list is now empty. The loop breaks right after RemoveAt, so
                    // the stale count never indexes past the shrunken list.
                    int helperCount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helperCount; i++)
                    {
                        _IFileSendEvents_SinkHelper tmpSinkHelper = (_IFileSendEvents_SinkHelper) m_aEventSinkHelpers[i];
                        // A sink carries only one of the three delegates, hence the null check.
                        // Only the first matching sink is removed, so a handler added twice needs
                        // two removes.
                        if (tmpSinkHelper.m_SendCompleteDelegate != null && tmpSinkHelper.m_SendCompleteDelegate.Equals(SendCompleteDelegate))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            // When the last sink goes, the connection point is released and both
                            // fields are nulled, so the next add runs Init again and gets a fresh
                            // connection point and list.
                            if (helperCount == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject((m_ConnectionPoint));
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
		}

		#endregion // SendComplete EventHandler
		#region "SendError Event hooks"

        /// <summary>
        /// Hooks up the SendError delegate to the COM event.  This method is threadsafe.
        /// </summary>
        /// <param name="SendErrorDelegate">The COM event handler</param>
        /// <remarks>
        /// Uses the class' sync root to enforce thread safety.
        /// </remarks>
		public void add_SendError(_IFileSendEvents_SendErrorEventHandler SendErrorDelegate)
		{
            Monitor.Enter(this);
            try
            {
                // Same lazy setup and per-handler sink as add_SendComplete.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IFileSendEvents_SinkHelper tmpSinkHelper = new _IFileSendEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_SendErrorDelegate = SendErrorDelegate;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
		}

        /// <summary>
        /// Remove the SendError event handler.  This method is threadsafe.
        /// </summary>
        /// <param name="SendErrorDelegate">
        /// The SendError event handler to remoce
        /// </param>
        /// <remarks>
        /// Uses the class' sync root to enforce thread safety.
        /// </remarks>
		public void remove_SendError(_IFileSendEvents_SendErrorEventHandler SendErrorDelegate)
		{
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helperCount; i++)
                    {
                        _IFileSendEvents_SinkHelper tmpSinkHelper = (_IFileSendEvents_SinkHelper) m_aEventSinkHelpers[i];
                        // Same matching and last-sink release rules as remove_SendComplete.
                        if (tmpSinkHelper.m_SendErrorDelegate != null && tmpSinkHelper.m_SendErrorDelegate.Equals(SendErrorDelegate))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (helperCount == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject((m_ConnectionPoint));
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
		#endregion // SendError EventHandler
		#region "SendStatus Event hooks"

        /// <summary>
        /// Hooks up the SendStatus delegate to the COM event.  This method is threadsafe.
        /// </summary>
        /// <param name="SendStatusDelegate">The COM event handler</param>
        /// <remarks>
        /// Uses the class' sync root to enforce thread safety.
        /// </remarks>
		public void add_SendStatus(_IFileSendEvents_SendStatusEventHandler SendStatusDelegate)
		{
            Monitor.Enter(this);
            try
            {
                // Same lazy setup and per-handler sink as add_SendComplete.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IFileSendEvents_SinkHelper tmpSinkHelper = new _IFileSendEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_SendStatusDelegate = SendStatusDelegate;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
		}

        /// <summary>
        /// Remove the SendStatus event handler.  This method is threadsafe.
        /// </summary>
        /// <param name="SendStatusDelegate">
        /// The SendStatus event handler to remoce
        /// </param>
        /// <remarks>
        /// Uses the class' sync root to enforce thread safety.
        /// </remarks>
		public void remove_SendStatus(_IFileSendEvents_SendStatusEventHandler SendStatusDelegate)
		{
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int helperCount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helperCount; i++)
                    {
                        _IFileSendEvents_SinkHelper tmpSinkHelper = (_IFileSendEvents_SinkHelper) m_aEventSinkHelpers[i];
                        // Same matching and last-sink release rules as remove_SendComplete.
                        if (tmpSinkHelper.m_SendStatusDelegate != null && tmpSinkHelper.m_SendStatusDelegate.Equals(SendStatusDelegate))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                            if (helperCount == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject((m_ConnectionPoint));
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
		#endregion // SendStatus EventHandler

        /// <summary>
        /// The cast throws InvalidCastException if the object does not implement
        /// IConnectionPointContainer. Nothing is connected until the first handler is added.
        /// </summary>
        public _IFileSendEvents_EventProvider(Object ObjectWithConnectionPointContainer)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer) ObjectWithConnectionPointContainer;
		}

		#region "IDisposable implementation"
		public void Dispose()
		{
			// The finalizer logic runs directly here, then finalization is suppressed so the
			// garbage collector does not run it a second time.
			ReleaseSinks();
			GC.SuppressFinalize(this);
		}
		#endregion // IDisposable implementation
	}
}
