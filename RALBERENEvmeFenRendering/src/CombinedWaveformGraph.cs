// Written for this build: the control was missing. It is made the way SnapshotWaveformGraph is made:
// one EcgWaveformGraph or NonEcgWaveformGraph per waveform, plotted together and moved together,
// whose images are handed out one by one (SnapShots) or stacked (SnapShot).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// The waveforms of a case, each on its own graph, all showing the same time window.
    /// </summary>
    public class CombinedWaveformGraph : UserControl
    {
        /// <summary>
        /// Construction walks this list and the next one, so their union is the full set of keys in
        /// graphs; a waveform's list decides whether its graph is an EcgWaveformGraph or a
        /// NonEcgWaveformGraph, and every cast below depends on that.
        /// </summary>
        private static readonly Waveform[] EcgWaveforms = { Waveform.Ecg, Waveform.Ecg2, Waveform.Ecg3, Waveform.Ecg4, Waveform.FilteredEcg };
        private static readonly Waveform[] NonEcgWaveforms = { Waveform.Etco2, Waveform.Spo2, Waveform.Ibp1, Waveform.Ibp2, Waveform.Ibp3, Waveform.CprWaveform, Waveform.CprCompression };

        /// <summary>
        /// Holds one graph per waveform. Entries are created in the constructor and never added or
        /// removed afterwards, so every lookup by a listed waveform succeeds.
        /// </summary>
        private readonly Dictionary<Waveform, BaseWaveformGraph> graphs = new Dictionary<Waveform, BaseWaveformGraph>();
        /// <summary>
        /// Waveforms that received non-empty data in the last Plot call. Only these are moved by
        /// Second, measured by IncidentLength and GraphMin, and stacked by SnapShot.
        /// </summary>
        private readonly HashSet<Waveform> plotted = new HashSet<Waveform>();
        /// <summary>
        /// Starts with FilteredEcg, so the filtered trace stays out of the stacked SnapShot until
        /// ShowWaveformFilteredEcg is set true. Hiding affects only SnapShot: a hidden graph is
        /// still plotted and moved.
        /// </summary>
        private readonly HashSet<Waveform> hidden = new HashSet<Waveform> { Waveform.FilteredEcg };
        private TimeSpan graphSpan = TimeSpan.FromSeconds(6);
        /// <summary>
        /// Last value given to Second; Plot resets it to 0.
        /// </summary>
        private double second;

        public CombinedWaveformGraph()
        {
            foreach (var waveform in EcgWaveforms)
            {
                graphs[waveform] = new EcgWaveformGraph();
            }
            foreach (var waveform in NonEcgWaveforms)
            {
                // The title is looked up under "Waveform" plus the enum name, e.g. "WaveformSpo2",
                // and falls back to the bare enum name when the resource has no such key.
                graphs[waveform] = new NonEcgWaveformGraph { Title = Resources.ResourceManager.GetString("Waveform" + waveform) ?? waveform.ToString() };
            }
            ReplotNeeded = true;
        }

        /// <summary>
        /// Leaves out FilteredEcg, so the ShowVitals, ShowGain and ShowMode setters do not touch
        /// the filtered graph, which has its own ...ForFilteredEcg properties.
        /// </summary>
        private IEnumerable<EcgWaveformGraph> EcgGraphs => EcgWaveforms.Where(x => x != Waveform.FilteredEcg).Select(x => (EcgWaveformGraph)graphs[x]);

        private EcgWaveformGraph FilteredEcgGraph => (EcgWaveformGraph)graphs[Waveform.FilteredEcg];

        private NonEcgWaveformGraph NonEcgGraph(Waveform waveform) => (NonEcgWaveformGraph)graphs[waveform];

        /// <summary>
        /// Getters like this one read only the Ecg graph and rely on the setter having given every
        /// graph the same value.
        /// </summary>
        public DisplayMode DisplayMode
        {
            get { return graphs[Waveform.Ecg].DisplayMode; }
            set { ForEachGraph(x => x.DisplayMode = value); }
        }

        public bool ShowVitals
        {
            // Reads the Ecg graph although the setter writes all four unfiltered ECG graphs.
            get { return ((EcgWaveformGraph)graphs[Waveform.Ecg]).ShowVitals; }
            set { foreach (var g in EcgGraphs) g.ShowVitals = value; }
        }

        public bool ShowGain
        {
            get { return ((EcgWaveformGraph)graphs[Waveform.Ecg]).ShowGain; }
            set { foreach (var g in EcgGraphs) g.ShowGain = value; }
        }

        public bool ShowMode
        {
            get { return ((EcgWaveformGraph)graphs[Waveform.Ecg]).ShowMode; }
            set { foreach (var g in EcgGraphs) g.ShowMode = value; }
        }

        public bool ShowCenterlineIndicator
        {
            get { return graphs[Waveform.Ecg].ShowCenterlineIndicator; }
            set { ForEachGraph(x => x.ShowCenterlineIndicator = value); }
        }

        /// <summary>
        /// The ShowLabel properties toggle the "LabelTitle" label on a single non-ECG graph and
        /// leave the other graphs alone.
        /// </summary>
        public bool ShowLabelEtco2 { get { return IsTitleShown(Waveform.Etco2); } set { ShowTitle(Waveform.Etco2, value); } }

        public bool ShowLabelSpo2 { get { return IsTitleShown(Waveform.Spo2); } set { ShowTitle(Waveform.Spo2, value); } }

        public bool ShowLabelIbp1 { get { return IsTitleShown(Waveform.Ibp1); } set { ShowTitle(Waveform.Ibp1, value); } }

        public bool ShowLabelIbp2 { get { return IsTitleShown(Waveform.Ibp2); } set { ShowTitle(Waveform.Ibp2, value); } }

        public bool ShowLabelIbp3 { get { return IsTitleShown(Waveform.Ibp3); } set { ShowTitle(Waveform.Ibp3, value); } }

        /// <summary>
        /// The ShowWaveform properties only edit hidden, which changes what SnapShot stacks;
        /// nothing is replotted.
        /// </summary>
        public bool ShowWaveformEtco2 { get { return IsShown(Waveform.Etco2); } set { Show(Waveform.Etco2, value); } }

        public bool ShowWaveformSpo2 { get { return IsShown(Waveform.Spo2); } set { Show(Waveform.Spo2, value); } }

        public bool ShowWaveformIbp1 { get { return IsShown(Waveform.Ibp1); } set { Show(Waveform.Ibp1, value); } }

        public bool ShowWaveformIbp2 { get { return IsShown(Waveform.Ibp2); } set { Show(Waveform.Ibp2, value); } }

        public bool ShowWaveformIbp3 { get { return IsShown(Waveform.Ibp3); } set { Show(Waveform.Ibp3, value); } }

        public bool ShowWaveformCprWaveform { get { return IsShown(Waveform.CprWaveform); } set { Show(Waveform.CprWaveform, value); } }

        public bool ShowWaveformCprCompression { get { return IsShown(Waveform.CprCompression); } set { Show(Waveform.CprCompression, value); } }

        public bool ShowWaveformFilteredEcg { get { return IsShown(Waveform.FilteredEcg); } set { Show(Waveform.FilteredEcg, value); } }

        public bool ShowModeForFilteredEcg
        {
            get { return FilteredEcgGraph.ShowMode; }
            set { FilteredEcgGraph.ShowMode = value; }
        }

        public bool ShowVitalsForFilteredEcg
        {
            get { return FilteredEcgGraph.ShowVitals; }
            set { FilteredEcgGraph.ShowVitals = value; }
        }

        public bool SuppressFilteredEcgEvents
        {
            // Reports true only when both text and lines are suppressed; the setter always changes
            // both together.
            get { return FilteredEcgGraph.SuppressEventText && FilteredEcgGraph.SuppressEventLines; }
            set
            {
                FilteredEcgGraph.SuppressEventText = value;
                FilteredEcgGraph.SuppressEventLines = value;
            }
        }

        public bool Monochrome
        {
            get { return graphs[Waveform.Ecg].Monochrome; }
            set { ForEachGraph(x => x.Monochrome = value); }
        }

        public Color GridColorNormal
        {
            get { return graphs[Waveform.Ecg].GridColorNormal; }
            set { ForEachGraph(x => x.GridColorNormal = value); }
        }

        public Color SubgridColorNormal
        {
            get { return graphs[Waveform.Ecg].SubgridColorNormal; }
            set { ForEachGraph(x => x.SubgridColorNormal = value); }
        }

        public DepthUnits CprDepthUnits
        {
            get { return graphs[Waveform.Ecg].CprDepthUnits; }
            set { ForEachGraph(x => x.CprDepthUnits = value); }
        }

        /// <summary>
        /// Reaches only the primary Ecg graph, not Ecg2 to Ecg4 or the filtered one.
        /// </summary>
        public int ActiveEcgChannel
        {
            get { return ((EcgWaveformGraph)graphs[Waveform.Ecg]).ActiveEcgChannel; }
            set { ((EcgWaveformGraph)graphs[Waveform.Ecg]).ActiveEcgChannel = value; }
        }

        /// <summary>
        /// The time each graph shows.
        /// </summary>
        public TimeSpan GraphSpan
        {
            get { return graphSpan; }
            set
            {
                // Stored here and pushed to every graph, plotted or not, so graphs filled later
                // use the same span.
                graphSpan = value;
                ForEachGraph(x => x.XSpan = value);
            }
        }

        /// <summary>
        /// The width of each graph, in pixels.
        /// </summary>
        public int GraphWidth
        {
            get { return graphs[Waveform.Ecg].Width; }
            set { ForEachGraph(x => x.Width = value); }
        }

        /// <summary>
        /// The start of the shown window.
        /// </summary>
        public DateTime GraphMin
        {
            // Takes XMin from whichever plotted waveform the set yields first. All plotted graphs
            // get the same Second and span, so any one of them should do. With nothing plotted, it
            // uses the Ecg graph.
            get { return (plotted.Any() ? graphs[plotted.First()] : graphs[Waveform.Ecg]).XMin; }
        }

        /// <summary>
        /// The length of the longest plotted waveform.
        /// </summary>
        public TimeSpan IncidentLength
        {
            // Uses the longest plotted waveform, so a short SpO2 record does not cut off a longer
            // ECG. It is TimeSpan.Zero when nothing is plotted.
            get { return plotted.Any() ? plotted.Max(x => graphs[x].IncidentLength) : TimeSpan.Zero; }
        }

        /// <summary>
        /// Whether the graphs are to be replotted; the strips report turns it off while it takes a
        /// page's images.
        /// </summary>
        public bool ReplotNeeded { get; set; }

        /// <summary>
        /// The second at the middle of the shown window.
        /// </summary>
        public double Second
        {
            get { return second; }
            set
            {
                second = value;
                // Only plotted graphs are moved. Empty graphs keep their position until a later
                // Plot fills them and its closing Second = 0 reaches them.
                foreach (var waveform in plotted)
                {
                    graphs[waveform].Second = value;
                }
            }
        }

        /// <summary>
        /// The image of every waveform's graph.
        /// </summary>
        public IDictionary<Waveform, Image> SnapShots
        {
            // Includes all graphs, whether plotted, empty or hidden, keyed by waveform.
            get { return graphs.ToDictionary(x => x.Key, x => x.Value.SnapShot); }
        }

        /// <summary>
        /// The images of the shown graphs that hold data, stacked top to bottom.
        /// </summary>
        public Image SnapShot
        {
            get
            {
                // The stacking order follows the enumeration of graphs, not of plotted. The cast
                // assumes each graph's SnapShot is a Bitmap.
                var images = graphs.Where(x => plotted.Contains(x.Key) && !hidden.Contains(x.Key))
                    .Select(x => (Bitmap)x.Value.SnapShot).ToList();
                return PlotUtils.CombineBitmaps(images);
            }
        }

        public void Plot(IDefibConfig defibConfig, List<IEvent> events, List<EventType> selectedEventTypes, List<IVital> vitals,
            List<IDataSample> ecg, List<IDataSample> ecg2, List<IDataSample> ecg3, List<IDataSample> ecg4,
            List<IDataSample> etco2, List<IDataSample> spo2, List<IDataSample> ibp1, List<IDataSample> ibp2, List<IDataSample> ibp3,
            List<IDataSample> cpr, List<IVitalCprCompression> cprCompressions, List<IDataSample> filteredEcg, bool suppressEventText)
        {
            // Clearing first drops every waveform from plotted, so a waveform missing from this
            // call does not keep the data or membership from an earlier case.
            Clear();
            // Each ECG graph gets only its own channel with the other three as null, so it draws
            // one lead. Events, vitals and the event-text flag go to all four.
            PlotEcg(Waveform.Ecg, g => g.Plot(defibConfig, events, selectedEventTypes, vitals, ecg, null, null, null, suppressEventText), ecg);
            PlotEcg(Waveform.Ecg2, g => g.Plot(defibConfig, events, selectedEventTypes, vitals, null, ecg2, null, null, suppressEventText), ecg2);
            PlotEcg(Waveform.Ecg3, g => g.Plot(defibConfig, events, selectedEventTypes, vitals, null, null, ecg3, null, suppressEventText), ecg3);
            PlotEcg(Waveform.Ecg4, g => g.Plot(defibConfig, events, selectedEventTypes, vitals, null, null, null, ecg4, suppressEventText), ecg4);
            // The filtered trace uses the overload that takes a waveform and one sample list
            // instead of four channel slots.
            PlotEcg(Waveform.FilteredEcg, g => g.Plot(defibConfig, events, selectedEventTypes, vitals, Waveform.FilteredEcg, filteredEcg, suppressEventText), filteredEcg);
            // Non-ECG waveforms are skipped entirely when defibConfig is null, even if samples
            // exist.
            PlotNonEcg(defibConfig, Waveform.Etco2, etco2);
            PlotNonEcg(defibConfig, Waveform.Spo2, spo2);
            PlotNonEcg(defibConfig, Waveform.Ibp1, ibp1);
            PlotNonEcg(defibConfig, Waveform.Ibp2, ibp2);
            PlotNonEcg(defibConfig, Waveform.Ibp3, ibp3);
            PlotNonEcg(defibConfig, Waveform.CprWaveform, cpr);
            // Compressions use their own sample type and so do not go through PlotNonEcg, but they
            // follow the same rule: config present and list non-empty, otherwise the graph stays
            // cleared and unplotted.
            if (defibConfig != null && cprCompressions != null && cprCompressions.Any())
            {
                NonEcgGraph(Waveform.CprCompression).Plot(defibConfig, Waveform.CprCompression, cprCompressions);
                plotted.Add(Waveform.CprCompression);
            }
            // Runs after plotted is filled so every graph plotted in this call starts at second 0.
            Second = 0;
        }

        /// <summary>
        /// Empties every graph.
        /// </summary>
        public void Clear()
        {
            // hidden is kept, so visibility choices survive a new case.
            plotted.Clear();
            ForEachGraph(x => x.Clear());
        }

        private void PlotEcg(Waveform waveform, Action<EcgWaveformGraph> plot, List<IDataSample> samples)
        {
            // A null or empty list leaves the graph cleared from Clear and out of plotted, so it
            // is absent from SnapShot.
            if (samples == null || !samples.Any())
            {
                return;
            }
            // Any graph passed here is an ECG graph, because PlotEcg is only called with waveforms
            // from EcgWaveforms.
            plot((EcgWaveformGraph)graphs[waveform]);
            plotted.Add(waveform);
        }

        private void PlotNonEcg(IDefibConfig defibConfig, Waveform waveform, List<IDataSample> samples)
        {
            if (defibConfig == null || samples == null || !samples.Any())
            {
                return;
            }
            var graph = NonEcgGraph(waveform);
            // Only the Etco2 graph takes its units from the config, and they are set before Plot
            // so the plot uses them.
            if (waveform == Waveform.Etco2)
            {
                graph.Units = defibConfig.Etco2;
            }
            graph.Plot(defibConfig, waveform, samples);
            plotted.Add(waveform);
        }

        private bool IsShown(Waveform waveform) => !hidden.Contains(waveform);

        /// <summary>
        /// Both branches are idempotent on the set: repeating the same value changes nothing.
        /// </summary>
        private void Show(Waveform waveform, bool value)
        {
            if (value)
            {
                hidden.Remove(waveform);
            }
            else
            {
                hidden.Add(waveform);
            }
        }

        private bool IsTitleShown(Waveform waveform) => graphs[waveform].IsLabelShown("LabelTitle");

        private void ShowTitle(Waveform waveform, bool value) => graphs[waveform].ShowLabel("LabelTitle", value);

        /// <summary>
        /// Reaches all graphs regardless of plotted or hidden, so settings applied here stay
        /// consistent across graphs.
        /// </summary>
        private void ForEachGraph(Action<BaseWaveformGraph> action)
        {
            foreach (var graph in graphs.Values)
            {
                action(graph);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The graphs are never added to Controls, so base.Dispose would not reach them.
                // This control disposes them itself, before calling the base.
                ForEachGraph(x => x.Dispose());
            }
            base.Dispose(disposing);
        }
    }
}
