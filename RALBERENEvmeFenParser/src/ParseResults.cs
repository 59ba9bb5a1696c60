using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [Serializable]
    public class ParseResults
    {
        /// <summary>
        /// Keyed by string; filled by callers, the class itself never reads or writes it beyond
        /// exposing it through InternalData.
        /// </summary>
        readonly Dictionary<string, object> _internalData = new Dictionary<string, object>();
        readonly Dictionary<string, object> _internalParsedData = new Dictionary<string, object>();
        /// <summary>
        /// Starts non-null so the ElapsedTime setter can read DefibConfig.Length before any config
        /// is assigned.
        /// </summary>
        IDefibConfig _defibConfig = new DefibConfig();
        TimeSpan _elapsedTime = new TimeSpan(0);

        public TwelveLeadGender Gender { get; set; } = TwelveLeadGender.Unknown;

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public IDefibConfig DefibConfig
        {
            get => _defibConfig;
            set => _defibConfig = value;
        }

        /// <summary>
        /// Gets or sets the run number.
        /// </summary>
        /// <value>The run number.</value>
        public string RunNumber { get; set; }

        /// <summary>
        /// Gets or sets the patient ID
        /// </summary>
        public string PatientIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets name of the middle.
        /// </summary>
        /// <value>The name of the middle.</value>
        public string MiddleName { get; set; }

        /// <summary>
        /// Gets or sets the events.
        /// </summary>
        /// <value>The events.</value>
        public List<IEvent> Events { get; set; }

        /// <summary>
        /// Gets or sets the vitals.
        /// </summary>
        /// <value>The vitals.</value>
        public List<IVital> Vitals { get; set; }

        /// <summary>
        /// Gets or sets the trends.
        /// </summary>
        /// <value>The trends.</value>
        public List<ITrend> Trends { get; set; }

        /// <summary>
        /// Gets or sets the electrocardiogram samples.
        /// </summary>
        /// <value>The electrocardiogram samples.</value>
        public List<IDataSample> Ecg { get; set; }

        /// <summary>
        /// Gets or sets the electrocardiogram samples for the second ECG lead.
        /// </summary>
        /// <value>The electrocardiogram samples.</value>
        public List<IDataSample> Ecg2 { get; set; }

        /// <summary>
        /// Gets or sets the electrocardiogram samples for the third ECG lead.
        /// </summary>
        /// <value>The electrocardiogram samples.</value>
        public List<IDataSample> Ecg3 { get; set; }

        /// <summary>
        /// Gets or sets the electrocardiogram samples for the fourth ECG lead.
        /// </summary>
        /// <value>The electrocardiogram samples.</value>
        public List<IDataSample> Ecg4 { get; set; }

        /// <summary>
        /// Gets or sets the filtered ECG samples.
        /// </summary>
        /// <value>The filtered ECG samples.</value>
        public List<IDataSample> FilteredEcg { get; set; }

        /// <summary>
        /// Gets or sets the expiratory CO2 samples.
        /// </summary>
        /// <value>The expiratory CO2 samples.</value>
        public List<IDataSample> Etco2 { get; set; }

        /// <summary>
        /// Gets or sets the SPO2 samples.
        /// </summary>
        /// <value>The SPO2 samples.</value>
        public List<IDataSample> Spo2 { get; set; }

        /// <summary>
        /// Gets or sets the TTI samples.
        /// </summary>
        /// <value>The TTI samples.</value>
        public List<IDataSample> Impedance { get; set; }

        /// <summary>
        /// Gets or sets the TTI Respiration samples.
        /// </summary>
        /// <value>The TTI Respiration samples.</value>
        public List<IDataSample> ImpedanceRespiration { get; set; }

        /// <summary>
        /// Gets or sets the IBP #1 samples.
        /// </summary>
        /// <value>The IBP #1 samples.</value>
        public List<IDataSample> Ibp1 { get; set; }

        /// <summary>
        /// Gets or sets the IBP #2 samples.
        /// </summary>
        /// <value>The IBP #2 samples.</value>
        public List<IDataSample> Ibp2 { get; set; }

        /// <summary>
        /// Gets or sets the IBP #3 samples.
        /// </summary>
        /// <value>The IBP #3 samples.</value>
        public List<IDataSample> Ibp3 { get; set; }

        /// <summary>
        /// Gets or sets the CPR samples.
        /// </summary>
        /// <value>The CPR samples.</value>
        public List<IDataSample> Cpr { get; set; }

        /// <summary>
        /// Gets or sets the audio file target.
        /// </summary>
        /// <value>The audio file target.</value>
        public string AudioFileTarget { get; set; }

        /// <summary>
        /// Gets or sets the snapshots.
        /// </summary>
        /// <value>The snapshots.</value>
        public List<ISnapshot> Snapshots { get; set; }

        /// <summary>
        /// Gets or sets the expiratory CO2 ventilations.
        /// </summary>
        /// <value>The expiratory CO2 ventilations.</value>
        public List<IVentilation> Etco2Ventilations { get; set; }

        /// <summary>
        /// Gets or sets the transthoracic impedance (TTI) ventilations.
        /// </summary>
        /// <value>The transthoracic impedance (TTI) ventilations.</value>
        public List<IVentilation> ImpedanceVentilations { get; set; }

        /// <summary>
        /// Gets or sets the transthoracic impedance circuit (RS) ventilations.
        /// </summary>
        /// <value>The transthoracic impedance (TTI) ventilations.</value>
        public List<IVentilation> ImpedanceRespirationVentilations { get; set; }

        /// <summary>
        /// Used to turn off the ElapsedTime property's high water marking code that modifies the DefibConfig.Length as new ElapsedTimes are set.
        /// </summary>
        public bool SuppressHighWaterMode { get; set; }

        /// <summary>
        /// Gets or sets the length of the case as represented by the elapsed time.
        /// </summary>
        /// <value>The elapsed time.</value>
        public TimeSpan ElapsedTime
        {
            get => _elapsedTime;
            set
            {
                // The value is stored even when suppressed, so Second and Millisecond always
                // reflect the last assignment.
                _elapsedTime = value;
                // With suppression on, setting an earlier or later time never touches
                // DefibConfig.Length.
                if (SuppressHighWaterMode)
                {
                    return;
                }
                // Rounds up to whole seconds, e.g. 12.001 s gives 13, so the case length covers
                // the last partial second.
                var length = (int)Math.Ceiling(_elapsedTime.TotalSeconds);
                // High-water mark: Length only grows, so setting a smaller elapsed time after a
                // larger one leaves Length unchanged.
                if (length > DefibConfig.Length)
                {
                    DefibConfig.Length = length;
                }
            }
        }

        /// <summary>
        /// Gets the second value from the <see cref="ElapsedTime"/>.
        /// </summary>
        /// <value>The second.</value>
        public int Second => (int)Math.Floor(_elapsedTime.TotalSeconds);

        /// <summary>
        /// Gets the millisecond value from the <see cref="ElapsedTime"/>.
        /// </summary>
        /// <value>The millisecond.</value>
        public int Millisecond => _elapsedTime.Milliseconds;

        /// <summary>
        /// Gets the internal data.
        /// </summary>
        public Dictionary<string, object> InternalData => _internalData;

        /// <summary>
        /// Stores data used only by the parser.
        /// </summary>
        /// <value>Raw parsed data.</value>
        public Dictionary<string, object> InternalParsedData => _internalParsedData;

        /// <summary>
        /// Fixes the vitals list to only include valid data.
        /// </summary>
        internal void FixVitals()
        {
            // Null or empty lists are left as they are; nothing is allocated.
            if (Vitals == null || !Vitals.Any())
            {
                return;
            }

            // Some boards generate random vitals events that are close together, so let's remove those
            var vitals = Vitals.ToStableSortedList();
            // The same list instance is refilled, so any caller holding a reference sees the
            // filtered result.
            Vitals.Clear();

            var vitalsMap = new Dictionary<VitalType, IVital>();

            foreach (var vital in vitals)
            {
                switch (vital.Type)
                {
                    case VitalType.Nibp:
                        // legacy code path
                        if (!Vitals.Any(x => x.Type == VitalType.Nibp))
                        {
                            Vitals.Add(vital);
                        }

                        break;
                    case VitalType.CprCompression:
                    // Compression and twelve-lead vitals are all kept, without validity or
                    // duplicate checks.
                    case VitalType.Twl:
                        Vitals.Add(vital);
                        break;
                    default:
                        // Once a type has been seen, a later vital is kept only when it differs
                        // from the last kept one ignoring time, even if it is not Valid.
                        if (vitalsMap.ContainsKey(vital.Type))
                        {
                            if (!vital.TimeInsensitiveEquals(vitalsMap[vital.Type]))
                            {
                                vitalsMap[vital.Type] = vital;
                                Vitals.Add(vital);
                            }
                        }
                        else if (vital.Valid)
                        {
                            vitalsMap[vital.Type] = vital;
                            Vitals.Add(vital);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Keys may be strings or other block identifiers; counts of 0 mean the block type was
        /// expected but never read.
        /// </summary>
        internal readonly Dictionary<object, int> EncounteredDataBlockCounts = new Dictionary<object, int>();

        /// <summary>
        /// Clears previous counts first, so calling again resets the tally; duplicate items throw
        /// from Dictionary.Add.
        /// </summary>
        internal void InitializeEncounteredDataBlockCounts(IEnumerable<object> items = null)
        {
            EncounteredDataBlockCounts.Clear();

            /*
             Need this because this is called before the parse is completed and 
             it is important to know which types of blocks were read but nothing is in
             in that block. That way we don't blindly throw an exception saying the a 
             block couldn't be found when there is one there but it's empty.
             */
            items?.ToList().ForEach(x => EncounteredDataBlockCounts.Add(x, 0));
        }

        /// <summary>
        /// Unregistered block types are added on first sight with a count of 1.
        /// </summary>
        internal void DataBlockEncountered(object dataBlockType)
        {
            if (!EncounteredDataBlockCounts.ContainsKey(dataBlockType))
            {
                EncounteredDataBlockCounts.Add(dataBlockType, 1);
            }
            else
            {
                EncounteredDataBlockCounts[dataBlockType]++;
            }
        }

        internal string SummarizeDataBlocksEncountered()
        {
            var sb = new StringBuilder();

            if (EncounteredDataBlockCounts.Any())
            {
                // OrderBy on object keys needs all keys to be mutually comparable; mixing key
                // types can throw.
                var sorted = EncounteredDataBlockCounts.OrderBy(kvp => kvp.Key).ToList();
                var totalEncounters = sorted.Sum(kvp => kvp.Value);
                sb.AppendLine("----------------------------------------");
                sb.AppendLine($"Block Name - Totals({totalEncounters})");
                sb.AppendLine("----------------------------------------");
                // The label for zero counts is picked from the first key's type only, assuming all
                // keys share one type.
                if (EncounteredDataBlockCounts.First().Key is string)
                {
                    sorted.ForEach(kvp => sb.AppendLine($"{kvp.Key} - {(kvp.Value < 1 ? "not found" : kvp.Value.ToString())}"));
                }
                else
                {
                    sorted.ForEach(kvp => sb.AppendLine($"{kvp.Key} - {(kvp.Value < 1 ? "Null" : kvp.Value.ToString())}"));
                }
            }

            // The footer is written even when nothing was counted, so the summary is never empty.
            sb.AppendLine("----------------------------------------");
            sb.AppendLine("End of Summary of Blocks Encountered");
            sb.AppendLine("----------------------------------------");

            return sb.ToString();
        }

        /// <summary>
        /// Returns a new instance on every access, with every list non-null and empty; callers may
        /// mutate it freely.
        /// </summary>
        public static ParseResults All =>
            new ParseResults
            {
                Cpr = new List<IDataSample>(),
                DefibConfig = new DefibConfig(),
                Ecg = new List<IDataSample>(),
                Ecg2 = new List<IDataSample>(),
                Ecg3 = new List<IDataSample>(),
                Ecg4 = new List<IDataSample>(),
                Etco2 = new List<IDataSample>(),
                Events = new List<IEvent>(),
                FilteredEcg = new List<IDataSample>(),
                Ibp1 = new List<IDataSample>(),
                Ibp2 = new List<IDataSample>(),
                Ibp3 = new List<IDataSample>(),
                Impedance = new List<IDataSample>(),
                ImpedanceRespiration = new List<IDataSample>(),
                Snapshots = new List<ISnapshot>(),
                Spo2 = new List<IDataSample>(),
                Trends = new List<ITrend>(),
                Vitals = new List<IVital>(),
                Etco2Ventilations = new List<IVentilation>(),
                ImpedanceRespirationVentilations = new List<IVentilation>(),
                ImpedanceVentilations = new List<IVentilation>()
            };

        public INumerics Numerics { get; set; }

        public string PreviousCaseId { get; internal set; }

        public string OriginalCaseId { get; internal set; }
    }
}
