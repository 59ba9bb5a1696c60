/*
 * Describes one recorded snapshot: its identity, timing, treatment text, type, originating rhythm,
 * the trend it came from, and its waveforms keyed by type. The snapshot's second and millisecond
 * position is passed to the Data base type. Waveforms are created through AddWaveform, which
 * builds the dictionary on first use and numbers each new waveform in order of addition. Callers
 * then fill the sample list of the waveform that AddWaveform returns. ToString gives a one-line
 * summary with the times cut to time of day.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using RALBEREN.EvmeFen.Utils;

    /// <summary>
    /// Represents the snapshot.
    /// </summary>
    [ComVisible(false)]
    public class Snapshot : Data, ISnapshot
    {
        private Guid _id;
        private ITrend _trend;
        private DateTime _recorded;
        private DateTime _started;
        private TimeSpan _length;
        private string _treatment;
        /// <summary>
        /// Null until AddWaveform first runs or the setter assigns it. Keying by type allows at
        /// most one waveform per type.
        /// </summary>
        private Dictionary<WaveformType, ISnapshotWaveformData> _waveforms;

        /// <summary>
        /// Initializes a new instance of the <see cref="Snapshot"/> class.
        /// </summary>
        public Snapshot()
            : base(0, 0)
        {
        }

        /// <summary>
        /// Places the snapshot at the given second and millisecond through the Data base
        /// constructor; the parameterless constructor uses 0 and 0.
        /// </summary>
        public Snapshot(int second, int millisecond)
            : base(second, millisecond)
        {
        }

        /// <summary>
        /// Gets or sets the snapshot GUID.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the original trend event.
        /// </summary>
        public ITrend Trend
        {
            get { return _trend; }
            set { _trend = value; }
        }

        /// <summary>
        /// Gets or sets the time when the snapshot was recorded.
        /// </summary>
        public DateTime Recorded
        {
            get { return _recorded; }
            set { _recorded = value; }
        }

        /// <summary>
        /// Gets or sets the time when the snapshot started.
        /// </summary>
        public DateTime Started
        {
            get { return _started; }
            set { _started = value; }
        }

        /// <summary>
        /// Gets or sets the length of the snapshot.
        /// </summary>
        public TimeSpan Length
        {
            get { return _length; }
            set { _length = value; }
        }

        /// <summary>
        /// Gets or sets the treatment text of the snapshot.
        /// </summary>
        public string Treatment
        {
            get { return _treatment; }
            set { _treatment = value; }
        }

        /// <summary>
        /// Readers must allow for null when no waveform has been added.
        /// </summary>
        public Dictionary<WaveformType, ISnapshotWaveformData> Waveforms
        {
            get { return _waveforms; }
            set { _waveforms = value; }
        }

        /// <summary>
        /// Adds an empty waveform of the given type, shown after those already added, and hands it
        /// back for its samples. Amplitude and lead are not kept: a snapshot waveform holds neither.
        /// </summary>
        internal SnapshotWaveform AddWaveform(WaveformType waveformType, double amplitude, LeadType leadType)
        {
            // The dictionary is created on first use, so a snapshot without waveforms carries
            // none.
            if (_waveforms == null)
            {
                _waveforms = new Dictionary<WaveformType, ISnapshotWaveformData>();
            }

            // DisplayOrder is the count before insertion, so the first waveform gets 0 and the
            // next gets 1. The sample list starts empty for the caller to fill.
            var waveform = new SnapshotWaveform { DisplayOrder = _waveforms.Count, WaveformData = new List<IDataSample>() };
            // Indexer assignment replaces any waveform already stored under this type rather than
            // throwing. Example: adding types A, then B, then A again leaves B at 1 and the new A
            // at 2, and the old A object is dropped.
            _waveforms[waveformType] = waveform;
            return waveform;
        }

        /// <summary>
        /// Gets or sets the type of the snapshot.
        /// </summary>
        /// <value>The type of the snapshot.</value>
        public SnapshotType SnapshotType { get; set; }

        /// <summary>
        /// Gets or sets the originating rhythm of the snapshot.
        /// </summary>
        /// <value>The originating rhythm.</value>
        public OriginatingRhythm OriginatingRhythm { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Recorded and Started show only the time of day in hh:mm:ss form, dropping the date.
            // Length uses TimeSpan's default format, and the rhythm appears as the text
            // EnumUtils.Description returns for it.
            return String.Format(
                "Id: {0}, Type: {1}, Recorded: {2}, Started: {3}, Length: {4}, Treatment: {5}, Originatingrhythm {6}", 
                Id, 
                SnapshotType, 
                Recorded.ToString("hh:mm:ss"), 
                Started.ToString("hh:mm:ss"), 
                Length, 
                Treatment, 
                EnumUtils.Description(OriginatingRhythm));
        }
    }
}
