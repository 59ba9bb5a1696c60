namespace RALBEREN.EvmeFen.SDK
{
	/// <summary>
	/// Interface for retrieving and setting data in a CPR Performance Targets settings file.
	/// Used to save and load data in the *_cpr_performance_targets.xml file.
	/// </summary>
	public interface ICprPerformanceTargets
	{
		/// <summary>
		/// Field to store the target CPR compression rate range
		/// Loaded and saved in the *_cpr_performance_targets.xml file
		/// </summary>
		Range<int> RateRange { get; set; }

		/// <summary>
		/// Field to store the target CPR compression depth range
		/// Loaded and saved in the *_cpr_performance_targets.xml file
		/// </summary>
		Range<float> DepthRange { get; set; }

	}

}
