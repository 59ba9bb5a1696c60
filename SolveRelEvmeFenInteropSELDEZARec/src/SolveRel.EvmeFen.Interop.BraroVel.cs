/*
 * Declares the managed view of a native COM receiver component. IReceiver carries its commands,
 * and ReceiverClass is the creatable object that implements them through extern members.
 * _IReceiverEvents is the dispatch interface the component calls back on. Incoming callbacks
 * arrive on _IReceiverEvents_SinkHelper, which forwards each one to the delegate stored for that
 * event. Calls and callbacks are matched by DispId, so the DispIds here have to agree with the
 * native type library.
 */
namespace SolveRel.EvmeFen.Interop.SELDEZAReceiver {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposes no class interface of its own, so COM sees only _IReceiverEvents on this object, and
    /// FHidden keeps the type out of type-library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IReceiverEvents_SinkHelper : _IReceiverEvents {
        /// <summary>
        /// Holds one delegate per event, and the matching callback invokes whatever is stored here.
        /// A combined delegate runs every handler it contains.
        /// </summary>
        public _IReceiverEvents_ErrorEventHandler m_ErrorDelegate;
        public _IReceiverEvents_FatalErrorEventHandler m_FatalErrorDelegate;
        public _IReceiverEvents_StatusUpdateEventHandler m_StatusUpdateDelegate;
        public _IReceiverEvents_ReceiveCompleteEventHandler m_ReceiveCompleteDelegate;
        public int m_dwCookie;

        /// <summary>
        /// Each callback does nothing when its delegate is null, so an event the native side raises
        /// with no subscriber is silently dropped. Both ints are passed through unchanged.
        /// </summary>
        public void Error(int a, int b) {
            if (m_ErrorDelegate != null) {
                m_ErrorDelegate(a, b);
                return;
            }
        }

        public void FatalError(int a, int b) {
            if (m_FatalErrorDelegate != null) {
                m_FatalErrorDelegate(a, b);
                return;
            }
        }

        public void StatusUpdate(int a, int b) {
            if (m_StatusUpdateDelegate != null) {
                m_StatusUpdateDelegate(a, b);
                return;
            }
        }

        public void ReceiveComplete(int a, int b) {
            if (m_ReceiveCompleteDelegate != null) {
                m_ReceiveCompleteDelegate(a, b);
                return;
            }
        }

        /// <summary>
        /// The constructor is internal, so only code in this assembly creates sinks. Every delegate
        /// starts null and the cookie starts at zero.
        /// </summary>
        internal _IReceiverEvents_SinkHelper() {
            m_dwCookie = 0;
            m_ErrorDelegate = null;
            m_FatalErrorDelegate = null;
            m_StatusUpdateDelegate = null;
            m_ReceiveCompleteDelegate = null;
        }
    }

    /// <summary>
    /// Dual interface, so the DispId values must match the native type library; ReceiveFile keeps
    /// DispId 8 even though the numbering skips 6 and 7.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("8DA418EC-3CFA-4021-A7D1-E5337D2F1459")]
    public interface IReceiver {
        /// <summary>
        /// Calls on this interface are forwarded by the runtime to the native object, and the int
        /// results are returned exactly as the component gives them. All four arguments are passed
        /// as 32-bit ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        int StartReceiver([In] int nPort, [In] int nBps, [In] int nLogging, [In] int lHWnd);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        int StopReceiver([In] int nInterrupt);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        int GetNextFile();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void CancelTransfer();
        /// <summary>
        /// The name, in the receive directory, of the file that GetNextFile moved to.
        /// </summary>
        [DispId(5)]
        string Filename { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        int ReceiveFile(
            [In] int port, 
            [In] int baud, 
            [In, MarshalAs(UnmanagedType.BStr)] string directory);
    }

    /// <summary>
    /// FCanCreate and ComImport let new ReceiverClass() construct the native object registered
    /// under this Guid. Every extern member below is dispatched to that object rather than having a
    /// managed body.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("SolveRel.EvmeFen.Interop.SELDEZAReceiver._IReceiverEvents\0\0")]
    [Guid("9FC34171-5021-449E-89D0-7C28B9773447")]
    public class ReceiverClass : IReceiver, Receiver, _IReceiverEvents_Event {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern int StartReceiver([In] int nPort, [In] int nBps, [In] int nLogging, [In] int lHWnd);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern int StopReceiver([In] int nInterrupt);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern int GetNextFile();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void CancelTransfer();
        /// <summary>
        /// The BStr returned by the native getter is marshalled into a managed string.
        /// </summary>
        [DispId(5)]
        public virtual extern string Filename { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern int ReceiveFile(
            [In] int port,
            [In] int baud,
            [In, MarshalAs(UnmanagedType.BStr)] string directory);
        /// <summary>
        /// These events come from the source interface named in ComSourceInterfaces, a list that
        /// ends with two null characters. Subscribing hooks the handler to the native callback with
        /// the same DispId.
        /// </summary>
        public virtual extern event _IReceiverEvents_ErrorEventHandler Error;
        public virtual extern event _IReceiverEvents_FatalErrorEventHandler FatalError;
        public virtual extern event _IReceiverEvents_StatusUpdateEventHandler StatusUpdate;
        public virtual extern event _IReceiverEvents_ReceiveCompleteEventHandler ReceiveComplete;
    }

    /// <summary>
    /// This is a pure IDispatch interface, so the native component calls these methods by DispId
    /// through Invoke rather than through a vtable. Renumbering a DispId would route a callback to
    /// the wrong method.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("E11DD578-2AE7-4B3C-8A07-58D8D053AC66")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IReceiverEvents {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Error([In] int wParam, [In] int lParam);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void FatalError([In] int wParam, [In] int lParam);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void StatusUpdate([In] int wParam, [In] int lParam);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void ReceiveComplete([In] int wParam, [In] int lParam);
    }

    /// <summary>
    /// These delegates are hidden from COM. Each matches the two-int shape of its event method, so
    /// sink callbacks can pass the arguments straight through.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IReceiverEvents_ErrorEventHandler([In] int wParam, [In] int lParam);

    [ComVisible(false)]
    public delegate void _IReceiverEvents_FatalErrorEventHandler([In] int wParam, [In] int lParam);

    [ComVisible(false)]
    public delegate void _IReceiverEvents_StatusUpdateEventHandler([In] int wParam, [In] int lParam);

    [ComVisible(false)]
    public delegate void _IReceiverEvents_ReceiveCompleteEventHandler([In] int wParam, [In] int lParam);
}
