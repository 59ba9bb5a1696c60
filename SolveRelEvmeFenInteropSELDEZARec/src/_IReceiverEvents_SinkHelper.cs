namespace SolveRel.EvmeFen.Interop.SELDEZAReceiver
{
    /// <summary>
    /// One instance per subscription, passed to Advise as the sink, carrying one event's delegate
    /// and its cookie.
    /// </summary>
    internal sealed class _IReceiverEvents_SinkHelper
    {
        public _IReceiverEvents_ErrorEventHandler m_ErrorDelegate = null; // used on client side
        public _IReceiverEvents_FatalErrorEventHandler m_FatalErrorDelegate = null; // used on client side
        public _IReceiverEvents_StatusUpdateEventHandler m_StatusUpdateDelegate = null; // used on client side
        public _IReceiverEvents_ReceiveCompleteEventHandler m_ReceiveCompleteDelegate = null; // used on client side
        public int m_dwCookie = 0; // used on client side
    }
}
