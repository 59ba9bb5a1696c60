/*
 * COM interop for a native receiver, combining the IReceiver calls and four managed events into
 * one coclass interface, so that `new Receiver()` creates a ReceiverClass. The event interface is
 * bound to _IReceiverEvents_EventProvider, whose explicit event accessors pass every subscription
 * on to its add_ and remove_ methods. When the provider is finalized, it unadvises every sink
 * helper and releases the connection point. The connection point and the sink helper list are its
 * shared state.
 */
namespace SolveRel.EvmeFen.Interop.SELDEZAReceiver {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of the native receiver: <c>new Receiver()</c> creates a <see cref="ReceiverClass"/>.
    /// </summary>
    [ComImport]
    [Guid("8DA418EC-3CFA-4021-A7D1-E5337D2F1459")]
    [CoClass(typeof(ReceiverClass))]
    public interface Receiver : IReceiver, _IReceiverEvents_Event {
    }

    /// <summary>
    /// The managed events of _IReceiverEvents; the event provider connects them to the native connection point.
    /// </summary>
    [ComEventInterface(typeof(_IReceiverEvents), typeof(_IReceiverEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IReceiverEvents_Event {
        event _IReceiverEvents_ErrorEventHandler Error;
        event _IReceiverEvents_FatalErrorEventHandler FatalError;
        event _IReceiverEvents_StatusUpdateEventHandler StatusUpdate;
        event _IReceiverEvents_ReceiveCompleteEventHandler ReceiveComplete;
    }

    internal sealed partial class _IReceiverEvents_EventProvider {
        /// <summary>
        /// Each event's add and remove accessor only forwards the handler, so all bookkeeping stays
        /// in the provider's add_ and remove_ methods.
        /// </summary>
        event _IReceiverEvents_ErrorEventHandler _IReceiverEvents_Event.Error { add { add_Error(value); } remove { remove_Error(value); } }
        event _IReceiverEvents_FatalErrorEventHandler _IReceiverEvents_Event.FatalError { add { add_FatalError(value); } remove { remove_FatalError(value); } }
        event _IReceiverEvents_StatusUpdateEventHandler _IReceiverEvents_Event.StatusUpdate { add { add_StatusUpdate(value); } remove { remove_StatusUpdate(value); } }
        event _IReceiverEvents_ReceiveCompleteEventHandler _IReceiverEvents_Event.ReceiveComplete { add { add_ReceiveComplete(value); } remove { remove_ReceiveComplete(value); } }

        /// <summary>
        /// The finalizer calls ReleaseSinks, so sinks still advised when the provider is collected
        /// get unadvised.
        /// </summary>
        ~_IReceiverEvents_EventProvider() {
            ReleaseSinks();
        }

        /// <summary>
        /// Unadvises every sink and releases the connection point.
        /// </summary>
        private void ReleaseSinks() {
            // ReleaseSinks locks the instance, so the sink list and connection point are released
            // under a lock on this.
            System.Threading.Monitor.Enter(this);
            try {
                // A null connection point means there is nothing to release, so a second call
                // returns here.
                if (m_ConnectionPoint == null)
                    return;
                // Each helper's cookie names its own advise, so every helper is unadvised before
                // the list is cleared.
                foreach (_IReceiverEvents_SinkHelper helper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                m_aEventSinkHelpers.Clear();
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
            catch (Exception) {
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
