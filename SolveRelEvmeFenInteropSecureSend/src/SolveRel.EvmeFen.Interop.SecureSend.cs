/*
 * Declares the managed view of a COM file-sending component and the plumbing for its events.
 * FileSendClass is created through COM and forwards SetHWnd, Shutdown and SecureSend to the native
 * object, matching IFileSend by dispatch ID. The object raises events through the dispatch-only
 * _IFileSendEvents interface. A _IFileSendEvents_SinkHelper receives those calls and passes each
 * one to its stored delegate, whose parameters mirror the event method.
 */
namespace SolveRel.EvmeFen.Interop.SecureSend {
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public sealed class _IFileSendEvents_SinkHelper : _IFileSendEvents {
		/// <summary>
		/// Each delegate field stays null until a handler is stored; the matching callback checks
		/// for null, so an event with no handler is dropped without error.
		/// </summary>
		public _IFileSendEvents_SendCompleteEventHandler m_SendCompleteDelegate;
		public _IFileSendEvents_SendErrorEventHandler m_SendErrorDelegate;
		public _IFileSendEvents_SendStatusEventHandler m_SendStatusDelegate;
		public int m_dwCookie;

		public void SendComplete (int fileid) {
			if( this.m_SendCompleteDelegate != null) {
				this.m_SendCompleteDelegate(fileid);
				return ;
			}

			return ;
		}

		public void SendError (int fileid, short errorcode, short wsaerror) {
			if( this.m_SendErrorDelegate != null) {
				this.m_SendErrorDelegate(fileid, errorcode, wsaerror);
				return ;
			}

			return ;
		}

		public void SendStatus (int fileid, int complete, int total) {
			if( this.m_SendStatusDelegate != null) {
				this.m_SendStatusDelegate(fileid, complete, total);
				return ;
			}

			return ;
		}

		/// <summary>
		/// Internal, so only this assembly creates sinks; each starts with no handlers and a zero
		/// cookie.
		/// </summary>
		internal _IFileSendEvents_SinkHelper() {
			this.m_dwCookie = 0;
			this.m_SendCompleteDelegate = null;
			this.m_SendErrorDelegate = null;
			this.m_SendStatusDelegate = null;
		}
	}

	/// <summary>
	/// The source-interface string holds a fully qualified interface name ending in a double null,
	/// which binds the extern events below to _IFileSendEvents.
	/// </summary>
	[ComImport]
	[Guid("A8500142-1DDF-4E8D-8B7C-EF330692343F")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("SolveRel.EvmeFen.Interop.SecureSend._IFileSendEvents\0\0")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class FileSendClass : IFileSend, FileSend, _IFileSendEvents_Event {
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern void SetHWnd ([In] int hwndCaller);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern int Shutdown ();

		/// <summary>
		/// The filename is marshaled as a BSTR, and the integer result is returned unchanged from
		/// the COM object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern int SecureSend ([MarshalAs(UnmanagedType.BStr)] [In] string filename);

		/// <summary>
		/// Handlers attached here run when the object calls the matching _IFileSendEvents method.
		/// </summary>
		public virtual extern event _IFileSendEvents_SendCompleteEventHandler SendComplete;
		public virtual extern event _IFileSendEvents_SendErrorEventHandler SendError;
		public virtual extern event _IFileSendEvents_SendStatusEventHandler SendStatus;
	}

	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("8B72D36D-C6B6-4DD4-A13A-EF6EB1E657BB")]
	public interface IFileSend {
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void SetHWnd ([In] int hwndCaller);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		int Shutdown ();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		int SecureSend ([MarshalAs(UnmanagedType.BStr)] [In] string filename);
	}

	/// <summary>
	/// Calls arrive through IDispatch by DispId, so IDs 1, 2 and 3 must stay paired with these
	/// methods.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[Guid("34BD6082-6ED2-4B56-8D86-8E08BC8FD435")]
	[ComImport]
	public interface _IFileSendEvents {
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void SendComplete ([In] int fileid);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SendError ([In] int fileid, [In] short errorcode, [In] short wsaerror);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void SendStatus ([In] int fileid, [In] int complete, [In] int total);
	}

	[ComVisible(false)]
	public delegate void _IFileSendEvents_SendCompleteEventHandler ([In] int fileid);

	[ComVisible(false)]
	public delegate void _IFileSendEvents_SendErrorEventHandler ([In] int fileid, [In] short errorcode, [In] short wsaerror);

	[ComVisible(false)]
	public delegate void _IFileSendEvents_SendStatusEventHandler ([In] int fileid, [In] int complete, [In] int total);
}
