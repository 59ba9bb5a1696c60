/*
 * Base for every rescue annotation: it stores a position in samples, the owning AEDRescueData and
 * an optional sub-info list. ElapsedTime converts that sample position to and from time using the
 * parent's ECG sample rate.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    using System;
    using System.Collections.Generic;

    internal class RescueMetaData
	{
		public AEDRescueData Parent;
		private List<GenericSubAnn_SubInfo> gsaSubInfoList;
		int dataOffset;
		public RescueMetaData()
		{
		}

		public RescueMetaData(int index, AEDRescueData parent)
		{
			dataOffset = index;
			Parent = parent;
		}

		public RescueMetaData(int index, AEDRescueData parent, List<GenericSubAnn_SubInfo> gsaSubInfoList)
		{
			DataOffset = index;
			Parent = parent;
			GsaSubInfoList = gsaSubInfoList;
		}

		public List<GenericSubAnn_SubInfo> GsaSubInfoList
		{
			get { return gsaSubInfoList; }
			set { gsaSubInfoList = value; }
		}

		public int DataOffset
		{
			get { return dataOffset; }
			set { this.dataOffset = value; }
		}

		public TimeSpan ElapsedTime
		{
			get
			{
				// Converts samples to seconds; for example, offset 2500 at 250 samples per second
				// gives 10 s. Without a parent or ECG data, it reports zero.
				if (Parent != null && Parent.ECGData != null)
				{
					return TimeSpan.FromSeconds(this.DataOffset / (double)Parent.ECGData.SamplesPerSecond);
				}
				else
				{
					return TimeSpan.FromSeconds(0);
				}
			}
			// Needs Parent and its ECGData to be non-null. It truncates toward zero, so 10.5 s at
			// 250 samples per second gives 2625.
			set { this.DataOffset = (int)(value.TotalSeconds * Parent.ECGData.SamplesPerSecond); }
		}

		/// <summary>
		/// By default this is the runtime type's full name, including its namespace.
		/// </summary>
		public virtual string AnnotationName { get => this.GetType().ToString(); }

		/// <summary>
		/// The aliases reuse the values 12 and 13, so converting those values to a name may return
		/// either alias.
		/// </summary>
		public enum AnalysisEndReason : int
		{
			ANALYSIS_END_BAD_ELECTRODES = 1,
			ANALYSIS_END_NONSHOCKABLE_RHYTHM = 2,
			ANALYSIS_END_ASYSTOLIC_RHYTHM = 3,
			ANALYSIS_END_NOISY_RHYTHM = 4,
			ANALYSIS_END_CAP_NOT_CHARGED = 5,
			ANALYSIS_END_BUTTON_NOT_PRESSED = 6,
			ANALYSIS_END_CHARGE_DELIVERED = 7,
			ANALYSIS_END_CHARGE_BAD_ELECT = 8,
			ANALYSIS_END_WAIT_BUTTON_BP = 9,
			ANALYSIS_END_SHOCK_NOT_DELIVERED = 10,
			ANALYSIS_END_RHYTHM_CHANGED = 11,
			ANALYSIS_END_CPR_STARTED = 12,
			ANALYSIS_END_MISC_FLUSH = 13,

			// aliases
			ANALYSIS_END_BP_BEFORE_ANALYSIS = 12,
			ANALYSIS_END_LID_CLOSED_END = 13,

			// new delivery failure analysis end types
			ANALYSIS_END_SERIAL_CABLE_ERROR = 33,
			ANALYSIS_END_PH2_SHOCK_NOT_DELIVERED = 42,
			ANALYSIS_END_PACE_PULSE_DETECTED = 43,
			ANALYSIS_END_MANUAL_MODE = 44
		};
	}
}
