namespace SolveRel.EvmeFen.Interop.SecureSend {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The coclass interface of the native sender: <c>new FileSend()</c> creates a <see cref="FileSendClass"/>.
	/// </summary>
	[ComImport]
	[Guid("8B72D36D-C6B6-4DD4-A13A-EF6EB1E657BB")]
	[CoClass(typeof(FileSendClass))]
	public interface FileSend : IFileSend, _IFileSendEvents_Event {
	}

	/// <summary>
	/// The managed events of _IFileSendEvents; the event provider connects them to the native connection point.
	/// </summary>
	[ComEventInterface(typeof(_IFileSendEvents), typeof(_IFileSendEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _IFileSendEvents_Event {
		event _IFileSendEvents_SendCompleteEventHandler SendComplete;
		event _IFileSendEvents_SendErrorEventHandler SendError;
		event _IFileSendEvents_SendStatusEventHandler SendStatus;
	}

	internal sealed partial class _IFileSendEvents_EventProvider {
		event _IFileSendEvents_SendCompleteEventHandler _IFileSendEvents_Event.SendComplete { add { add_SendComplete(value); } remove { remove_SendComplete(value); } }
		event _IFileSendEvents_SendErrorEventHandler _IFileSendEvents_Event.SendError { add { add_SendError(value); } remove { remove_SendError(value); } }
		event _IFileSendEvents_SendStatusEventHandler _IFileSendEvents_Event.SendStatus { add { add_SendStatus(value); } remove { remove_SendStatus(value); } }

		~_IFileSendEvents_EventProvider() {
			ReleaseSinks();
		}

		/// <summary>
		/// Unadvises every sink and releases the connection point.
		/// </summary>
		private void ReleaseSinks() {
			System.Threading.Monitor.Enter(this);
			try {
				if (m_ConnectionPoint == null)
					return;
				foreach (_IFileSendEvents_SinkHelper helper in m_aEventSinkHelpers)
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
