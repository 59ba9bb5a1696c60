/*
 * Defines access to defibrillator data: splitting an .IMG file into .zol files, reading events and
 * vitals over a range of seconds, and pulling waveforms, ECG data and an audio file. Each long
 * operation has a progress event that takes a percent, and a matching Cancel method. IDefibEvents
 * is a dispatch-only COM interface carrying some of those callbacks plus LogInfo. Device identity
 * such as serial number, unit id, model and software version is read-only; only Operator can be
 * set.
 */
using System;
using System.Runtime.InteropServices;

using RALBEREN.EvmeFen.Parser;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public delegate void ImageToZolFilesProgressDelegate( int percent );
	public delegate void EventsProgressDelegate( int percent );
	public delegate void VitalsProgressDelegate( int percent );
	public delegate void WaveformsProgressDelegate( int percent );

	/// <summary>
	/// The fixed GUID identifies this interface to COM, so changing it breaks clients already bound
	/// to it.
	/// </summary>
	[Guid( "BDABEC1C-1F4A-4927-92C2-DAB38AACFE64" )]
	[InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
	public interface IDefibEvents
	{
		void ImageToZolFilesProgress( int percent );

		void EventsProgress( int percent );

		void VitalsProgress( int percent );

		void LogInfo( string text );
	}

	//--------------------------------------------------------------------------
	public interface IDefib
	{
		void Load( string zolFilePath );	// *.zol file path
		void Save( string zolFilePath );	// *.zol file path

		event ImageToZolFilesProgressDelegate ImageToZolFilesProgress;

		string[] ImageToZolFiles( string imageFilePath, // path to the *.IMG file being extracted/dearchived/imaged
								string destination,	// A file name or folder destination
								int minimumLength );
		void CancelImageToZolFiles();

		event EventsProgressDelegate EventsProgress;

		/// <summary>
		/// filter is passed by ref, so the implementation may replace the array the caller holds.
		/// </summary>
		IEvent[] GetEvents( int startSecond, int endSecond, ref EventType[] filter );
		void CancelGetEvents();

		event VitalsProgressDelegate VitalsProgress;
		/// <summary>
		/// Here the filter is a plain int rather than the typed array used by GetEvents.
		/// </summary>
		IVital[] GetVitals( int startSecond, int endSecond, int vitalFilter );
		void CancelGetVitals();

		event WaveformsProgressDelegate WaveformsProgress;
		/// <summary>
		/// All three results come back through out parameters, so a call yields the configuration,
		/// ECG array and audio path together.
		/// </summary>
		void GetWaveforms( out IDefibConfig defibConfig, out IEcgData[] ecg, out string audioFile );
		void CancelGetWaveforms();

		bool HasAudio { get; }

		event Log LogInfo;

		string Date { get; }
		string Time { get; }
		int Length { get; }

		string SerialNumber { get; }
		string UnitId { get; }
		string SoftwareVersion { get; }
		string Operator { get; set; }
		DefibType Model { get; }

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
} // namespace RALBEREN.EvmeFen.SDK
