/*
 * Holds one biphasic shock annotation. Its values are filled by name from a generic sub-info list,
 * and the class estimates an energy figure from the phase voltages and the phase-one time.
 */
namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	using System;

	internal class RescueAnnotationBiphasic : RescueMetaData
	{
		public byte End_Reason;
		public byte Delivery_Sync;
		public byte LV_start_impedance;
		public uint Start_Charge_Offset;
		public uint End_Charge_Offset;
		public uint Timestamp_s;
		public uint Start_Shock_Offset;
		public uint End_Event;
		public uint Sync_Start;
		public ushort Ph1_Start_V;
		public ushort Ph1_End_V;
		public ushort Ph2_Start_V;
		public ushort Ph2_End_V;
		public ushort Ph2_Trunc_V;
		public ushort Target_Charge_Engergy_J;
		public ushort Hv_End_Impedance;
		public ushort Ph1_Time_us;
		public ushort Ph2_Time_us;
		public ushort Ph1_Trunc_V;
		public ushort Hv_PreShock_Impedance;
		public ushort Interphase_SCR;
		public ushort Interphase_IGBT;
		public ushort BiphasicAnn_Ver;

		public RescueAnnotationBiphasic() { }
		public RescueAnnotationBiphasic(int index, AEDRescueData p) : base(index, p) { }

		/// <summary>
		/// Runs RescueMetaData's parameterless constructor, so Parent stays null and DataOffset
		/// stays 0. A null GsaSubInfoList throws in the foreach. Unmatched names are ignored, and a
		/// repeated name overwrites the earlier value.
		/// </summary>
		public RescueAnnotationBiphasic(RescueMetaData metadata)
		{
			// Populate the data
			foreach (var sub in metadata.GsaSubInfoList)
			{
				switch (sub.Name)
				{
					case "LV_Start_Impedance": LV_start_impedance = Convert.ToByte(sub.Value); break;
					case "Delivery_Sync": Delivery_Sync = Convert.ToByte(sub.Value); break;
					case "End_Reason": End_Reason = Convert.ToByte(sub.Value); break;
					case "Start_Charge_Offset": Start_Charge_Offset = Convert.ToUInt32(sub.Value); break;
					case "End_Charge_Offset": End_Charge_Offset = Convert.ToUInt32(sub.Value); break;
					case "Timestamp_s": Timestamp_s = Convert.ToUInt32(sub.Value); break;
					case "Start_Shock_Offset": Start_Shock_Offset = Convert.ToUInt32(sub.Value); break;
					case "End_Event": End_Event = Convert.ToUInt32(sub.Value); break;
					case "Sync_Start": Sync_Start = Convert.ToUInt32(sub.Value); break;
					case "Ph1_Start_V": Ph1_Start_V = Convert.ToUInt16(sub.Value); break;
					case "Ph1_End_V": Ph1_End_V = Convert.ToUInt16(sub.Value); break;
					case "Ph2_Start_V": Ph2_Start_V = Convert.ToUInt16(sub.Value); break;
					case "Ph2_End_V": Ph2_End_V = Convert.ToUInt16(sub.Value); break;
					// The incoming name Target_Charge_Energy_Joules is stored in the differently
					// spelled field Target_Charge_Engergy_J.
					case "Target_Charge_Energy_Joules": Target_Charge_Engergy_J = Convert.ToUInt16(sub.Value); break;
					case "Hv_End_Impedance": Hv_End_Impedance = Convert.ToUInt16(sub.Value); break;
					case "Ph1_Time_us": Ph1_Time_us = Convert.ToUInt16(sub.Value); break;
					case "Ph2_Time_us": Ph2_Time_us = Convert.ToUInt16(sub.Value); break;
					case "Ph1_Trunc_V": Ph1_Trunc_V = Convert.ToUInt16(sub.Value); break;
					case "Hv_PreShock_Impedance": Hv_PreShock_Impedance = Convert.ToUInt16(sub.Value); break;
					case "Interphase_SCR": Interphase_SCR = Convert.ToUInt16(sub.Value); break;
					case "Interphase_IGBT": Interphase_IGBT = Convert.ToUInt16(sub.Value); break;
					case "BiphasicAnn_Ver": BiphasicAnn_Ver = Convert.ToUInt16(sub.Value); break;
				}
			}
		}

		/// <summary>
		/// Returns the result through energy. It is true only when a value was computed. Energy is
		/// set to 0 with false when Ph1_Start_V is 0 or equals Ph1_End_V, and to -1 with false when
		/// x or tmp is near zero. On the third near-zero check it returns false and leaves energy
		/// as passed in.
		/// </summary>
		public bool GetEnergyImpedance(ref int energy)
		{
			if (Ph1_Start_V != 0 && Ph1_End_V != Ph1_Start_V)
			{
				// For example, Start 1000 and End 500 give alpha1 of about 0.693, and Ph1_Time_us
				// 5000 then gives impedance1 of about 5000 / 138.6, roughly 36.1.
				float alpha1 = (float)(-Math.Log((double)Ph1_End_V / Ph1_Start_V));
				float impedance1 = (float)Ph1_Time_us / (200 * alpha1);
				float package = 2929.8887f;
				float x = package + 1 - impedance1;
				if (x < 0.01 && x > -0.01)
				{
					energy = -1;
					return false;
				}

				float r1 = (impedance1 * package - package) / x;
				// Negative r1 is clamped to 0, which makes Part1 and Part2 zero and the result 0.
				if (r1 < 0)
					r1 = 0;

				float a1 = GetA(Ph1_Start_V, Ph1_End_V, 200);
				float a2 = GetA(Ph2_Start_V, Ph2_End_V, 100);

				float tmp = (r1 + package) * (r1 + package + (r1 * package));
				if (tmp < 0.01 && tmp > -0.01)
				{
					energy = -1;
					return false;
				}

				float Part1 = package * package * r1 / tmp;

				float rl = 2313.642f;
				float tmp1 = (r1 + rl) * (r1 + rl + r1 * rl);
				if (tmp1 < 0.01 && tmp1 > -0.01)
				{
					return false;
				}
				float Part2 = rl * rl * r1 / tmp1;
				// The sum is scaled down by 1000 and rounded half up, so 12.5 becomes 13.
				energy = (int)Math.Floor((a1 * Part1 + a2 * Part2) / 1000 + 0.5);
				return true;
			}
			energy = 0;
			return false;
		}

		/// <summary>
		/// Computes cp·(v1² − v2²)/2/1000 as an absolute value. For example, v1 1000, v2 500 and cp
		/// 200 give 200·750000/2/1000 = 75000.
		/// </summary>
		private float GetA(int v1, int v2, float cp)
		{
			float a = cp * (v1 * v1 - v2 * v2) / 2 / 1000;
			if (a < 0)
				a = -a;
			return a;
		}
	}
}
