using System;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	[InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
	[Guid( "F9205DBB-0574-4726-A3BB-5B0AB38ABC67" )]
	public interface IRealtimeEvents
	{
		void ReceiveStatus( int percent );

		void ReceiveError( int code );

		void ReceiveComplete( string file );

		/// <summary>
		/// The COM event reports complete and total counts, while SendStatusDelegate carries a
		/// single percent.
		/// </summary>
		void SendStatus( int id, int complete, int total );

		/// <summary>
		/// The COM event uses shorts for the error codes; SendErrorDelegate widens them to int.
		/// </summary>
		void SendError( int id, short error, short wsaerror );

		void SendComplete( int id );
	}

	//--------------------------------------------------------------------------
	[Serializable]
	public enum Encryption
	{
		/// <summary>
		/// Stored as a serialized enum, so append new members only.
		/// </summary>
		SSL,
		Symmetric
	}

	//--------------------------------------------------------------------------
	// This is the callback type for when the manager gets the percentage of a
	// receive operation.
	public delegate void ReceiveStatusDelegate( int percent );

	// This is the callback type for when the manager reports a receive error.
	public delegate void ReceiveErrorDelegate( int code );

	// This is the callback type for when the manager has completed receiving
	// a file.
	public delegate void ReceiveCompleteDelegate( string file );

	// This is the callback type for when the manager gets the percentage of a
	// send.
	public delegate void SendStatusDelegate( int id, int percent );

	// This is the callback type for when there was an error during a send.
	public delegate void SendErrorDelegate( int id, int error, int wsaerror );

	// This is the callback type for when the manager has completed a send.
	public delegate void SendCompleteDelegate( int id );

	//--------------------------------------------------------------------------
	public interface IRealtime
		: IDisposable
	{
		// returns false if the listen fails
		bool ReceiveStart( int port, int baud, string directory );

		void ReceiveStop();

		event ReceiveStatusDelegate	ReceiveStatus;
		event ReceiveErrorDelegate	ReceiveError;
		event ReceiveCompleteDelegate ReceiveComplete;

		// Returns an id for the send progress, or -1 if it failed to open a
		// connection.
		int Send( string dataFile, string destination, string firstName, string lastName, string middle, string runNumber, string patientId );

		event SendStatusDelegate SendStatus;
		event SendErrorDelegate SendError;
		event SendCompleteDelegate SendComplete;

		string ServerAddress { get; set; }
		int ServerPort { get; set; }

		Encryption EncryptionMethod { get; set; }
		/// <summary>
		/// Used only when EncryptionMethod is Symmetric.
		/// </summary>
		string SymmetricPassword { get; set; }

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
}
