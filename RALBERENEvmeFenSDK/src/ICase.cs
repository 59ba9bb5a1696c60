/*
 * Describes one case as a single object that gathers its parts: patient, notes, user-action
 * records, review and CPR details, defib configuration and incident, plus the event, vital, trend,
 * waveform-sample and snapshot lists. Load takes a .zol path and an audio target path, reports
 * through LoadProgress and can be stopped with Cancel; Save writes back to a .zol path. Besides
 * TempFolder, the only settable values are a nullable adjusted power-on time and two time-sync
 * deltas in whole seconds.
 */
using System;
using System.Collections.Generic;

using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public interface ICase
	{
		// Components; do not set these, are to be read only
		IPatient Patient { get; }
		IAnnotations Annotations { get; }
		IHipaaEvents HipaaEvents { get; }
		ICaseReviewDetails CaseReviewDetails { get; }
		ICprDetails CprDetails { get; }
		IDefibConfig DefibConfig { get; }

		IIncident Incident { get; }

		/// <summary>
		/// Nullable, so an unset adjusted time stays distinct from every real DateTime value.
		/// </summary>
		DateTime? AdjustedPowerOnTime { get; set; }
		/// <summary>
		/// These lists are get-only references, so callers change their contents in place rather
		/// than replacing a list.
		/// </summary>
		List<IEvent> Events { get; }
		List<IVital> Vitals { get; }
		List<ITrend> Trends { get; }
		List<IDataSample> DataSamplesEcg { get; }
		List<IDataSample> DataSamplesEcg2 { get; }
		List<IDataSample> DataSamplesEcg3 { get; }
		List<IDataSample> DataSamplesEcg4 { get; }
		List<IDataSample> DataSamplesEtco2 { get; }
		List<IDataSample> DataSamplesSpo2 { get; }
		List<IDataSample> DataSamplesFilteredEcg { get; }
		List<IDataSample> DataSamplesIbp1 { get; }
		List<IDataSample> DataSamplesIbp2 { get; }
		List<IDataSample> DataSamplesIbp3 { get; }
		List<IDataSample> DataSamplesImpedance { get; }
		List<IDataSample> DataSamplesImpedanceRespiration { get; }
		List<IDataSample> DataSamplesCpr { get; }
		List<ISnapshot> Snapshots { get; }

		string RunNumber { get; }

		void Load( string zolFilePath, string audioFileTarget );	// *.zol file path; *.vdt file path
		event Progress LoadProgress;
		void Cancel();				// If load operation, it can be canceled

		void Save( string zolFilePath );	// *.zol file path

		string AudioFilePath { get; }		// The path set when loaded

		IDefib Defib { get; }

		int CodeWriterTimeSyncDeltaInSeconds { get; set; }
		int DefibTimeSyncDeltaInSeconds { get; set; }

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
}
