/*
 * Defines the CPR review record for a case: how CPR periods were chosen and where they start, the
 * CPR, pause, device-specific and ROSC time spans, and ventilation lists from several sources.
 * Pause periods extend plain time periods with both a reason and a cause, each with a free-text
 * field for its Other choice. The whole record loads from and saves to a .zol path.
 */
using System;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.SDK
{
	[Serializable]
	public enum CprReviewStatus
	{
		None,
	};

	[Serializable]
	public enum CprPeriodsMode
	{
		None,
		Automatic,
		UserEntered,
	};

	[Serializable]
	public enum CprOrigin
	{
		None,
		PowerOn,
		PadsOn,
		AutoPulsePowerOn,
		UserEntered,
	};

	[Serializable]
	public enum VentilationSource
	{
		None,
		Etco2,
		PadsImpedance,
		EcgImpedance,
		UserEntered,
	};

	[Serializable]
	public enum DataOrigin
	{
		None,
		Device,
		PostProcessed,
		UserEntered,
		Detected,
	};

	[Serializable]
	public enum AggregateReportingStatus
	{
		None,
		Include,
	};

	public interface IVentilation
	{
		/// <summary>
		/// Each ventilation is a single moment held as a TimeSpan rather than a period, tagged with
		/// its data origin and a Valid flag.
		/// </summary>
		TimeSpan Elapsed { get; set; }
		DataOrigin DataOrigin { get; set; }
		bool Valid { get; set; }
	}

	[Serializable]
	public enum CprPauseCause
	{
		None,
		RhythmAnalysisPulseCheck,
		SwitchCompressor,
		MedicationAdministration,
		AdvancedAirwayPlacement,
		MoveTransferPatient,
		AutoPulsePlacement,
		Other
	};

	/// <summary>
	/// Kept apart from CprPauseCause; a pause carries both, and each enum has its own Other member
	/// with a matching free-text property.
	/// </summary>
	public enum CprPauseReason
	{
		None,
		PreShock,
		PostShock,
		Other
	}
	public interface ICprPausePeriod : ITimePeriod
	{
		CprPauseReason Reason { get; set; }
		string OtherReason { get; set; }
		string Annotation { get; set; }

		CprPauseCause Cause { get; set; }
		string OtherCause { get; set; }
	}
	
	//--------------------------------------------------------------------------
	public interface ICprPausePeriods : IEnumerable<ICprPausePeriod>
	{
		/// <summary>
		/// The two overloads let callers test a raw time offset or a parsed data item against the
		/// same set of pauses.
		/// </summary>
		bool Includes( TimeSpan value );
		bool Includes( Parser.IData value );

		void AddPeriods( IEnumerable<ICprPausePeriod> periods );
	}

	//--------------------------------------------------------------------------
	public interface ICprDetails
	{
		CprReviewStatus CprReviewStatus { get; set; }

		CprOrigin SelectedCprOrigin { get; set; }
		CprPeriodsMode SelectedCprPeriodsMode { get; set; }

		/// <summary>
		/// Whole seconds as a nullable int, so there may be no manual start at all.
		/// </summary>
		int? ManualStartSecond { get; set; }

		ITimePeriods CprPeriods { get; set; }
		ICprPausePeriods CprPausePeriods { get; set; }

		ITimePeriods ResQPumpPeriods { get; set; }

		ITimePeriods AutoPulsePeriods { get; set; }
		ITimePeriods RoscPeriods { get; set; }

		VentilationSource SelectedVentilationSource { get; set; }

		List<IVentilation> Etco2Ventilations { get; set; }
		/// <summary>
		/// Each ventilation list has a Parsed flag beside it, except the user-entered list, which
		/// has none.
		/// </summary>
		bool Etco2VentilationsParsed { get; set; }

		List<IVentilation> PadsImpedanceVentilations { get; set; }
		bool PadsImpedanceVentilationsParsed { get; set; }

		List<IVentilation> EcgImpedanceVentilations { get; set; }
		bool EcgImpedanceVentilationsParsed { get; set; }

		List<IVentilation> UserEnteredVentilations { get; set; }


		AggregateReportingStatus AggregateReportingStatus { get; set; }

		string TempFolder { get; set; }

		void Load( string zolFilePath );	// *.zol file path
		void Save( string zolFilePath );	// *.zol file path
	}

	//--------------------------------------------------------------------------
} // namespace RALBEREN.EvmeFen.SDK
