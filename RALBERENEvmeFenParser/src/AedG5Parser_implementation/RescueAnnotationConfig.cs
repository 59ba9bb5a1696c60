/*
 * Holds a device configuration snapshot as plain fields on top of RescueMetaData's offset and
 * parent link. Nothing here fills them, and the constructors set only base state, so the string
 * fields stay null and the numeric fields stay 0 until assigned elsewhere.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
    internal class RescueAnnotationConfig : RescueMetaData
	{
		public byte initial_prompt;
		public byte cpr_prompt_set;
		public byte selftest_hour;
		public byte manual_captive;

		public short runtime_config1;
		public short runtime_config2;

		public byte prompt_sound_level;

		public short vfvt_rate;
		public short svt_rate;
		public short shock2_energy;
		public byte energy_protocol;
		public byte max_rescue_shocks;
		public byte check_convert_enable;
		public byte dst_enable;
		public byte electrode_test_enable;
		public short manual_mode_enabled;
		public byte continue_cpr_prompt;
		public byte asystole_prompt_enable;
		public byte cpr_secs;
		public byte continuous_monitoring_enable;
		public byte breath_prompt_enable;

		public string prompt_rev;
		public byte structure_version;
		public string model_number;
		public string serial_number;
		public string fw_rev;

		public RescueAnnotationConfig() { }
		public RescueAnnotationConfig(int index, AEDRescueData p) : base(index, p) { }
	}
}
