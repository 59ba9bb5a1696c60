/*
 * Connects a COM source's outgoing event interface to .NET add and remove handler methods for four
 * events: error, fatal error, status update and receive complete. The constructor stores the
 * source as a connection point container, and the first add looks up the connection point lazily
 * through Init. Each add registers a fresh sink helper that holds one delegate and the cookie from
 * Advise, and keeps it in a shared list. Each remove finds the matching helper and unadvises it;
 * when the last one goes, it releases the connection point so a later add starts over.
 */
namespace SolveRel.EvmeFen.Interop.SELDEZAReceiver
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class _IReceiverEvents_EventProvider : _IReceiverEvents_Event, IDisposable
    {
        /// <summary>
        /// Called by the add methods under the lock whenever no connection point is held, which is
        /// on first use and again after the last handler was removed.
        /// </summary>
        private void Init()
        {
            System.Guid tmpGuid = new System.Guid(new System.Byte[] { 0x78, 0xd5, 0x1d, 0xe1, 0xe7, 0x2a, 0x3c, 0x4b, 0x8a, 0x7, 0x58, 0xd8, 0xd0, 0x53, 0xac, 0x66 });
            IConnectionPoint connectionPoint = null;
            IConnectionPointContainer connectionPointContainer = m_ConnectionPointContainer;
            // The interface id goes by ref because FindConnectionPoint declares it that way; the
            // connection point returned here serves every later Advise and Unadvise.
            connectionPointContainer.FindConnectionPoint(ref tmpGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // A list is created only here, so after the last remove sets it to null, the next add
            // gets a fresh empty one.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        // 'ErrorEvent'-Event
        public void add_Error(_IReceiverEvents_ErrorEventHandler handler)
        {
            // Locks on this instance, as every add and remove method does, so the lazy Init and
            // the list changes cannot interleave between threads.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IReceiverEvents_SinkHelper helper = new _IReceiverEvents_SinkHelper();
                int cookie = 0;
                // Each handler gets its own sink and its own Advise, so adding three handlers
                // makes three registrations with three cookies. If Advise throws, the helper never
                // reaches the list and the finally block still releases the lock.
                m_ConnectionPoint.Advise(helper, out cookie);
                // The cookie identifies this one registration, and the remove method later passes
                // it to Unadvise.
                helper.m_dwCookie = cookie;
                // Only this event's delegate is set and the other three stay null, which lets the
                // remove methods skip helpers that belong to other events.
                helper.m_ErrorDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_Error(_IReceiverEvents_ErrorEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Null before any add and after the last handler was removed, in which case
                // removing does nothing.
                if (m_aEventSinkHelpers != null)
                {
                    // Count is taken before the loop. The loop breaks right after RemoveAt, so the
                    // shifted indices are never read.
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++)
                    {
                        _IReceiverEvents_SinkHelper helper = (_IReceiverEvents_SinkHelper)(m_aEventSinkHelpers[index]);
                        // Delegate equality compares target and method, so a new delegate for the
                        // same method on the same object matches. Only the first match is removed,
                        // so a handler added twice must be removed twice. A handler that was never
                        // added matches nothing.
                        if ((helper.m_ErrorDelegate != null) && (helper.m_ErrorDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // The count is the size before removal, so 1 means the list is now
                            // empty. With three helpers, removing one leaves two and keeps the
                            // connection point. Removing the last one releases it and clears the
                            // list, so the next add runs Init again.
                            if (count == 1)
                            {
                                // Releases the runtime wrapper for the connection point now
                                // instead of leaving it to garbage collection.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        } // if
                    } // for
                } // if
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        // 'FatalErrorEvent'-Event
        public void add_FatalError(_IReceiverEvents_FatalErrorEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Same lazy lookup as the other add methods, which share this state, so a
                // connection point opened for one event serves them all.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IReceiverEvents_SinkHelper helper = new _IReceiverEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // The fatal error delegate is the only one set on this helper.
                helper.m_FatalErrorDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_FatalError(_IReceiverEvents_FatalErrorEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++)
                    {
                        _IReceiverEvents_SinkHelper helper = (_IReceiverEvents_SinkHelper)(m_aEventSinkHelpers[index]);
                        // Helpers added for other events have a null fatal error delegate and are
                        // passed over here.
                        if ((helper.m_FatalErrorDelegate != null) && (helper.m_FatalErrorDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                // Reached only when this removal empties the list, whichever
                                // events the earlier helpers served.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        } // if
                    } // for
                } // if
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        // 'StatusUpdateEvent'-Event
        public void add_StatusUpdate(_IReceiverEvents_StatusUpdateEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IReceiverEvents_SinkHelper helper = new _IReceiverEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // The status update delegate is the only one set on this helper.
                helper.m_StatusUpdateDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_StatusUpdate(_IReceiverEvents_StatusUpdateEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++)
                    {
                        _IReceiverEvents_SinkHelper helper = (_IReceiverEvents_SinkHelper)(m_aEventSinkHelpers[index]);
                        // Matching works as in remove_Error, by delegate equality and first match
                        // only.
                        if ((helper.m_StatusUpdateDelegate != null) && (helper.m_StatusUpdateDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        } // if
                    } // for
                } // if
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        // 'ReceiveCompleteEvent'-Event
        public void add_ReceiveComplete(_IReceiverEvents_ReceiveCompleteEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }

                _IReceiverEvents_SinkHelper helper = new _IReceiverEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // The receive complete delegate is the only one set on this helper.
                helper.m_ReceiveCompleteDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        public void remove_ReceiveComplete(_IReceiverEvents_ReceiveCompleteEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++)
                    {
                        _IReceiverEvents_SinkHelper helper = (_IReceiverEvents_SinkHelper)(m_aEventSinkHelpers[index]);
                        if ((helper.m_ReceiveCompleteDelegate != null) && (helper.m_ReceiveCompleteDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise runs after RemoveAt. If it throws, the helper is already
                            // gone from the list and the finally block still unlocks.
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        } // if
                    } // for
                } // if
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        // Constructor
        public _IReceiverEvents_EventProvider(System.Object container)
        {
            // The cast throws InvalidCastException if the object does not implement
            // IConnectionPointContainer. No COM call happens until the first add.
            m_ConnectionPointContainer = (IConnectionPointContainer)container;

        }

        // Implementation of the Dispose Pattern
        public void Dispose()
        {
            ReleaseSinks();
            // Tells the runtime not to call a finalizer for this instance once ReleaseSinks has
            // returned.
            GC.SuppressFinalize(this); // this is a performance speedup
        }

        /// <summary>
        /// Set only by the constructor and read only by Init, which finds the connection point
        /// through it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler, in the order they were added; null until the
        /// first add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until the first add and after the last remove; while set, it is the target of every
        /// Advise and Unadvise.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
    }
}
