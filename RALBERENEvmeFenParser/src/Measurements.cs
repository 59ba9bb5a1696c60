/*
 * Builds a second-by-second timeline of a defibrillator recording from its events and vitals. The
 * constructor puts both inputs into one list ordered by second and walks through it. Each step
 * uses ExtendLength to pad the timeline, so every second in between carries forward the values of
 * the second before it. It then writes the item into the newest entry by copying that entry's
 * values out, setting one field and copying them back. Along the way it sets a Contains flag for
 * each kind of data it stores, and records the seconds whose vital reports a high or low alarm,
 * which Alarmed and ToString read later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
	/// <summary>
	/// Derives from List so callers can index seconds directly; the first entry is a placeholder
	/// added before any data, so Last() always has an entry to copy from.
	/// </summary>
	[ComVisible(false)]
	public class Measurements : List<SecondData>
	{
		#region Constructors

		public Measurements(IDefibConfig defib, IEnumerable<IEvent> events, IEnumerable<IVital> vitals)
		{
			// defib is required because its Length sets where the timeline ends; events and vitals
			// may each be null and are then skipped.
			if (defib == null)
			{
				throw new ArgumentNullException("defib");
			}

			DefibConfig = defib;
			// Events and vitals share one list so they are applied in second order, which the
			// manual pacing flag below depends on.
			List<IData> datas = new List<IData>();

			//Add events
			if (null != events)
			{
				datas.AddRange(events);
			}
			//Add the vitals into the dataset so they are sorted correctly
			if (null != vitals)
			{
				datas.AddRange(vitals);
			}

			SecondData data;

			//Sort data by second
			datas = datas.ToStableSortedList();
			//Create a dummy first second
			Add(new SecondData());

			// Holds the most recent system mode; pace rate and pace current items are stored only
			// while that mode is ManualPace or IllegalPace.
			bool manualPacing = false;
			// Items that share a second all land in the same last entry, because ExtendLength adds
			// nothing and each copy-out, copy-back pair keeps the fields set earlier. An item
			// whose second is below the last entry's second is also written into that last entry.
			foreach (IData d in datas)
			{
				//Increase length if need be
				ExtendLength(d.Second);

				//Create new second data
				data = new SecondData { Second = d.Second };

				//Copy previous values
				data.CopyValues(this[this.Count - 1]);

				//Check event type
				if (d is IEventSystemMode)
				{
					IEventSystemMode dat = (IEventSystemMode)d;
					manualPacing = (dat.Mode == SystemMode.ManualPace) || (dat.Mode == SystemMode.IllegalPace);
					data.SystemMode = dat;
					ContainsSystemMode = true;
				}
				else if (d is IVitalHeartRate)
				{
					data.HeartRate = (IVitalHeartRate)d;
					ContainsHeartRate = true;
					if (((IVitalHeartRate)d).Alarm == VitalAlarm.High || ((IVitalHeartRate)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalSpo2)
				{
					data.Spo2 = (IVitalSpo2)d;
					ContainsSpo2 = true;
					if (((IVitalSpo2)d).Alarm == VitalAlarm.High || ((IVitalSpo2)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalRespirationRate)
				{
					data.RespirationRate = (IVitalRespirationRate)d;
					ContainsRespirationRate = true;
					if (((IVitalRespirationRate)d).Alarm == VitalAlarm.High || ((IVitalRespirationRate)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalEtco2)
				{
					data.Etco2 = (IVitalEtco2)d;
					ContainsEtco2 = true;
					if (((IVitalEtco2)d).Alarm == VitalAlarm.High || ((IVitalEtco2)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalFico2)
				{
					data.Fico2 = (IVitalFico2)d;
					ContainsFico2 = true;
					if (((IVitalFico2)d).Alarm == VitalAlarm.High || ((IVitalFico2)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalIbp)
				{
					// Channels 0, 1 and 2 map to Ibp1, Ibp2 and Ibp3; any other channel is not
					// stored, yet ContainsIbp is still set, and no IBP alarm is checked.
					switch (((IVitalIbp)d).Channel)
					{
						case 0:
							data.Ibp1 = (IVitalIbp)d;
							break;
						case 1:
							data.Ibp2 = (IVitalIbp)d;
							break;
						case 2:
							data.Ibp3 = (IVitalIbp)d;
							break;
					}
					ContainsIbp = true;
				}
				else if (d is IVitalTemperature)
				{
					data.Temperature = (IVitalTemperature)d;
					ContainsTemperature = true;
					// Temperature counts as alarmed if either of its two readings is high or low.
					if (((IVitalTemperature)d).Temperature0Alarm == VitalAlarm.High || ((IVitalTemperature)d).Temperature0Alarm == VitalAlarm.Low || ((IVitalTemperature)d).Temperature1Alarm == VitalAlarm.High || ((IVitalTemperature)d).Temperature1Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IEventLead)
				{
					data.Lead = (IEventLead)d;
					ContainsLead = true;
				}
				else if (d is IEventGain)
				{
					data.Gain = (IEventGain)d;
					ContainsGain = true;
				}
				else if (d is IEventPaceRate && manualPacing)
				{
					data.PaceRate = (IEventPaceRate)d;
					ContainsPaceRate = true;
				}
				else if (d is IEventPaceCurrent && manualPacing)
				{
					data.PaceCurrent = (IEventPaceCurrent)d;
					ContainsPaceCurrent = true;
				}
				else if (d is IVitalSpCo)
				{
					data.SpCo = (IVitalSpCo)d;
					ContainsSpCo = true;
					if (((IVitalSpCo)d).Alarm == VitalAlarm.High || ((IVitalSpCo)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalSpMet)
				{
					data.SpMet = (IVitalSpMet)d;
					ContainsSpMet = true;
					if (((IVitalSpMet)d).Alarm == VitalAlarm.High || ((IVitalSpMet)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalSpHb)
				{
					data.SpHb = (IVitalSpHb)d;
					ContainsSpHb = true;
					if (((IVitalSpHb)d).Alarm == VitalAlarm.High || ((IVitalSpHb)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalSpOc)
				{
					data.SpOc = (IVitalSpOc)d;
					ContainsSpOc = true;
					if (((IVitalSpOc)d).Alarm == VitalAlarm.High || ((IVitalSpOc)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalPerfusionIndex)
				{
					data.PerfusionIndex = (IVitalPerfusionIndex)d;
					ContainsPerfusionIndex = true;
					if (((IVitalPerfusionIndex)d).Alarm == VitalAlarm.High || ((IVitalPerfusionIndex)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalPlethVariabilityIndex)
				{
					data.PlethVariabilityIndex = (IVitalPlethVariabilityIndex)d;
					ContainsPlethVariabilityIndex = true;
					if (((IVitalPlethVariabilityIndex)d).Alarm == VitalAlarm.High || ((IVitalPlethVariabilityIndex)d).Alarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}
				else if (d is IVitalNibp)
				{
					data.Nibp = (IVitalNibp)d;
					ContainsNibp = true;
					// NIBP counts as alarmed if any of its diastolic, systolic or mean readings is
					// high or low.
					if (((IVitalNibp)d).DiastolicAlarm == VitalAlarm.High || ((IVitalNibp)d).DiastolicAlarm == VitalAlarm.Low || ((IVitalNibp)d).SystolicAlarm == VitalAlarm.High || ((IVitalNibp)d).SystolicAlarm == VitalAlarm.Low || ((IVitalNibp)d).MeanAlarm == VitalAlarm.High || ((IVitalNibp)d).MeanAlarm == VitalAlarm.Low)
					{
						SetSecondAsAlarmed(d.Second, true);
					}
				}

				//Copy over any potential new data
				this[this.Count - 1].CopyValues(data);
			}
			//Extend the tracing to the end
			ExtendLength(defib.Length);
		}
		#endregion

		/// <summary>
		/// Each flag becomes true the first time its kind of item is stored and never resets; the
		/// pace flags stay false if those items arrive only outside manual pacing.
		/// </summary>
		public bool ContainsHeartRate { get; private set; }
		public bool ContainsEtco2 { get; private set; }
		public bool ContainsFico2 { get; private set; }
		public bool ContainsIbp { get; private set; }
		public bool ContainsNibp { get; private set; }
		public bool ContainsRespirationRate { get; private set; }
		public bool ContainsSpo2 { get; private set; }
		public bool ContainsTemperature { get; private set; }
		public bool ContainsSystemMode { get; private set; }
		public bool ContainsLead { get; private set; }
		public bool ContainsGain { get; private set; }
		public bool ContainsPaceRate { get; private set; }
		public bool ContainsPaceCurrent { get; private set; }
		public bool ContainsSpCo { get; private set; }
		public bool ContainsSpMet { get; private set; }
		public bool ContainsSpHb { get; private set; }
		public bool ContainsSpOc { get; private set; }
		public bool ContainsPerfusionIndex { get; private set; }
		public bool ContainsPlethVariabilityIndex { get; private set; }

		/// <summary>
		/// Non-null once constructed; its Length was the final extent passed to ExtendLength.
		/// </summary>
		public IDefibConfig DefibConfig { get; private set; }


		#region Helpers

		/// <summary>
		/// Seconds with at least one high or low vital alarm; a second appears more than once when
		/// several vitals alarm in it, and every lookup scans the whole list.
		/// </summary>
		readonly List<int> _alarmed = new List<int>();
		public bool Alarmed(int second)
		{
			return _alarmed.Contains(second);
		}

		void SetSecondAsAlarmed(int second, bool val)
		{
			if (val)
			{
				_alarmed.Add(second);
			}
			else
			{
				// Remove takes out one occurrence only, so a second that was added twice stays
				// alarmed after a single call with false.
				_alarmed.Remove(second);
			}
		}


		void ExtendLength(int seconds)
		{
			// Relies on the list never being empty, which the placeholder entry ensures. Example:
			// with the last second at 3 and seconds at 6, entries 4, 5 and 6 are added, each a
			// copy of the one before; if seconds is not greater than the last second, nothing is
			// added.
			while (this.Last().Second < seconds)
			{
				SecondData last = this.Last();
				SecondData next = new SecondData { Second = last.Second + 1 };
				next.CopyValues(last);
				Add(next);
			}
		}

		public override string ToString()
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < this.Count; i++)
			{
				SecondData d = this[i];
				// Passes the list index to Alarmed as the second and puts an asterisk before an
				// alarmed entry, or an empty string otherwise.
				string s = string.Format(Strings.SEGMENT__MEASUREMENTS__TO_STRING, Alarmed(i) ? "*" : string.Empty, d);
				b.AppendLine(s);
			}
			return b.ToString();
		}
		#endregion
	}
}
