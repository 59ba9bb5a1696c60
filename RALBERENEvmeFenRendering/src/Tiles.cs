using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.SDK;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Utility class for generating a common subset of reference tiles from RALBEREN zcf or zrf files. Every
    /// time a tile is requested this class will generate it so caching is encouraged.
    /// </summary>
    public class Tiles : IList<ITile>, ITiles
    {
        private List<EventType> _selectedEventTypes;
        private Progress _loadProgress;
        private readonly CombinedWaveformGraph _graph = new CombinedWaveformGraph()
        {
            DisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.Tile,

            // Start with the default graph configuration
            ShowVitals = false,
            ShowGain = false,
            ShowMode = false,
            Monochrome = false,
            ShowCenterlineIndicator = false
        };

        private string _sourceFile = string.Empty;
        private readonly List<long> _loadCaseTimes = new List<long>();
        private readonly List<long> _plotTimes = new List<long>();
        private readonly List<long> _positionTimes = new List<long>();
        private readonly List<long> _snapshotTimes = new List<long>();

        /// <summary>
        /// Gets or sets the duration of time that each tile should cover. If the span is changed it may result
        /// in a different number of tiles being available from the <see cref="Tiles"/>.Count property.
        /// </summary>
        public TimeSpan TileSpan
        {
            // Changing the span changes Count and where each index starts, but tiles that were
            // already produced keep the values they had.
            get { return _graph.GraphSpan; }
            set { _graph.GraphSpan = value; }
        }

        /// <summary>
        /// Gets or sets the width of the tile. If the width is changed any subsequent tiles returned from the
        /// <see cref="Tiles"/>.Index property would have the provided width.
        /// </summary>
        public int TileWidth
        {
            get { return _graph.GraphWidth; }
            set { _graph.GraphWidth = value; }
        }

        /// <summary>
        /// Gets or sets the current display mode used to generated tiles.
        /// </summary>
#pragma warning disable 618
        [Obsolete]
        public MagnifiedEcgGraph.DisplayModeType DisplayMode
        {
            get
            {
                // Every rendering mode without a counterpart in the obsolete enum maps to Normal,
                // so a value read through this property and written back may not be the same mode.
                switch (RenderingDisplayMode)
                {
                    case RALBEREN.EvmeFen.Rendering.DisplayMode.Zoomed:
                        return MagnifiedEcgGraph.DisplayModeType.Zoomed;
                    case RALBEREN.EvmeFen.Rendering.DisplayMode.Extended:
                        return MagnifiedEcgGraph.DisplayModeType.Extended;
                    case RALBEREN.EvmeFen.Rendering.DisplayMode.SnapshotReport:
                        return MagnifiedEcgGraph.DisplayModeType.SnapshotReport;
                    case RALBEREN.EvmeFen.Rendering.DisplayMode.StripsReport:
                        return MagnifiedEcgGraph.DisplayModeType.StripsReport;
                    case RALBEREN.EvmeFen.Rendering.DisplayMode.Tile:
                        return MagnifiedEcgGraph.DisplayModeType.Tile;
                    default:
                        return MagnifiedEcgGraph.DisplayModeType.Normal;
                }
            }
            set
            {
                switch (value)
                {
                    case MagnifiedEcgGraph.DisplayModeType.Zoomed:
                        RenderingDisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.Zoomed;
                        break;
                    case MagnifiedEcgGraph.DisplayModeType.Extended:
                        RenderingDisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.Extended;
                        break;
                    case MagnifiedEcgGraph.DisplayModeType.SnapshotReport:
                        RenderingDisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.SnapshotReport;
                        break;
                    case MagnifiedEcgGraph.DisplayModeType.StripsReport:
                        RenderingDisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.StripsReport;
                        break;
                    case MagnifiedEcgGraph.DisplayModeType.Tile:
                        RenderingDisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.Tile;
                        break;
                    default:
                        RenderingDisplayMode = RALBEREN.EvmeFen.Rendering.DisplayMode.Normal;
                        break;
                }
            }
        }
#pragma warning restore 618

        /// <summary>
        /// Gets or sets the current tile rendering mode.
        /// </summary>
        public DisplayMode RenderingDisplayMode
        {
            get { return _graph.DisplayMode; }
            set { _graph.DisplayMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether modes should be displayed on the rendering.
        /// </summary>
        public bool ShowMode
        {
            get { return _graph.ShowMode; }
            set { _graph.ShowMode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CO2 waveform should be displayed on the rendering.
        /// </summary>
        public bool ShowWaveformEtco2
        {
            get { return _graph.ShowWaveformEtco2; }
            set { _graph.ShowWaveformEtco2 = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the SpO2 waveform should be displayed on the rendering.
        /// </summary>
        public bool ShowWaveformSpo2
        {
            get { return _graph.ShowWaveformSpo2; }
            set { _graph.ShowWaveformSpo2 = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether numeric values should be displayed in the vitals section
        /// of the rendering.
        /// </summary>
        public bool ShowVitals
        {
            get { return _graph.ShowVitals; }
            set { _graph.ShowVitals = value; }
        }

        /// <summary>
        /// Gets or sets the normal color for the major ECG grid lines.
        /// </summary>
        public System.Drawing.Color GridColorNormal
        {
            get { return _graph.GridColorNormal; }
            set { _graph.GridColorNormal = value; }
        }

        /// <summary>
        /// Gets or sets the normal color for the minor ECG grid lines.
        /// </summary>
        public System.Drawing.Color SubgridColorNormal
        {
            get { return _graph.SubgridColorNormal; }
            set { _graph.SubgridColorNormal = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to render the tile in monochrome.
        /// </summary>
        public bool Monochrome
        {
            get { return _graph.Monochrome; }
            set { _graph.Monochrome = value; }
        }

        /// <summary>
        /// Gets or sets the list of <see cref="EventType">EventTypes</see> that will be drawn on the
        /// rendering. If null, all events will be plotted (default and inital behavior). If a value passed
        /// to this variable mirrors anything other than the list of errors, warnings, and annotations below,
        /// the original behavior will drop back into play with all events being plotted.
        /// <code>
        /// new List&lt;EventType>
        /// {
        ///     EventType.DeviceError,
        ///     EventType.MinorError,
        ///     EventType.SoftError,
        ///     EventType.Warning,
        ///     EventType.Annotation
        /// };
        /// </code>
        /// </summary>
        public List<EventType> SelectedEventTypes
        {
            get { return _selectedEventTypes; }
            set { _selectedEventTypes = value; }
        }

        /// <summary>
        /// Gets or sets the source file for which tiles will be drawn. This can be either a .zcf or a .zrf file.
        /// </summary>
        public string SourceFile
        {
            get { return _sourceFile; }
            set
            {
                // The path is normalised before it is stored and the file is loaded right away. If
                // loading throws, _sourceFile already holds the new path.
                _sourceFile = VerifyPath.File(value);
                LoadSourceFile(_sourceFile);
            }
        }

        /// <summary>
        /// Generates a <see cref="ITile"/> for the specified <see cref="SourceFile"/> which starts at the
        /// specified time. This does not perform any caching. Each time this method is called the tile is
        /// generated. If you need to save it off to a file use the <see cref="Image"/> property of the tile
        /// to manipulate the generated tile image.
        /// </summary>
        /// <param name="second">
        /// The starting second of the data that should be plotted into the given tile.
        /// </param>
        /// <returns>
        /// A <see cref="ITile"/> that represents the data which begins at the specified <see cref="TileSpan"/>.
        /// </returns>
        public ITile Generate(double second)
        {
            // Before any file has been loaded, and after Clear has run, there is nothing to draw,
            // so null is returned instead of a tile.
            if (_sourceFile == string.Empty)
            {
                return null;
            }

            Stopwatch watch = new Stopwatch();
            watch.Reset();
            watch.Start();
            // Setting Second positions the graph, and SnapShot then draws at that position. This
            // order matters because the graph is shared by every caller, so calls into Generate
            // from more than one thread can interleave between these two steps.
            _graph.Second = second + TileSpan.TotalSeconds / 2;
            watch.Stop();
            _positionTimes.Add(watch.ElapsedMilliseconds);

            watch.Reset();
            watch.Start();
            Image image = _graph.SnapShot;
            watch.Stop();
            _snapshotTimes.Add(watch.ElapsedMilliseconds);

            // The tile takes its start and span from the graph after it has been positioned, so
            // GraphMin may differ from the requested second if the graph moves or clamps it.
            return new Tile2(image, _graph.GraphMin, _graph.GraphSpan);
        }

        /// <summary>
        /// This event will be raised while the <see cref="SourceFile"/> is being loaded.
        /// The int parameter is simply the percent complete.
        /// </summary>
        public event Progress LoadProgress
        {
            // The handler is added through a compare-and-swap loop so that concurrent subscribers
            // do not lose each other's additions. The loop retries until the field still holds the
            // value it started from.
            add
            {
                Progress previous;
                Progress current = _loadProgress;
                do
                {
                    previous = current;
                    Progress combined = (Progress)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _loadProgress, combined, previous);
                } while (current != previous);
            }
            remove
            {
                Progress previous;
                Progress current = _loadProgress;
                do
                {
                    previous = current;
                    Progress remaining = (Progress)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _loadProgress, remaining, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Raises the <see cref="LoadProgress"/> event.
        /// </summary>
        /// <param name="percent">
        /// The percent indicating how much work has been completed during the loading process.
        /// </param>
        protected void RaiseLoadProgressEvent(int percent)
        {
            // The field is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            Progress loadProgressHandler = _loadProgress;
            loadProgressHandler?.Invoke(percent);
        }

        /// <summary>
        /// Gets the currently loaded case.
        /// </summary>
        public ICase Case { get; private set; }

        /// <summary>
        /// Sets the currently loaded case.
        /// </summary>
        /// <param name="value"></param>
        private void SetCase(ICase value)
        {
            Case = value;
        }

        /// <summary>
        /// Suggested width of a tile.
        /// </summary>
        public int GraphWidth
        {
            get { return _graph.Width; }
            set { _graph.Width = value; }
        }

        /// <summary>
        /// Suggested height of a tile.
        /// </summary>
        public int GraphHeight
        {
            get { return _graph.Height; }
            set { _graph.Height = value; }
        }

        /// <summary>
        /// Gets or sets the numeric identifier for the active ECG waveform.
        /// </summary>
        public int ActiveEcgChannel
        {
            get { return _graph.ActiveEcgChannel; }
            set { _graph.ActiveEcgChannel = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IBP1 waveform should be displayed on the rendering.
        /// </summary>
        public bool ShowWaveformIbp1
        {
            get { return _graph.ShowWaveformIbp1; }
            set { _graph.ShowWaveformIbp1 = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IBP2 waveform should be displayed on the rendering.
        /// </summary>
        public bool ShowWaveformIbp2
        {
            get { return _graph.ShowWaveformIbp2; }
            set { _graph.ShowWaveformIbp2 = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IBP3 waveform should be displayed on the rendering.
        /// </summary>
        public bool ShowWaveformIbp3
        {
            get { return _graph.ShowWaveformIbp3; }
            set { _graph.ShowWaveformIbp3 = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CPR Wave Form should be displayed on the rendering.
        /// </summary>
        public bool ShowCprWaveform
        {
            get { return _graph.ShowWaveformCprWaveform; }
            set { _graph.ShowWaveformCprWaveform = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CPR Compression Waveform should be displayed on the rendering.
        /// </summary>
        public bool ShowCprCompression
        {
            get { return _graph.ShowWaveformCprCompression; }
            set { _graph.ShowWaveformCprCompression = value; }
        }

        /// <summary>
        /// Depth Unit (i.e. millimeters or inches) to be displayed on the rendering.
        /// </summary>
        public DepthUnits CprDepthUnits
        {
            get { return _graph.CprDepthUnits; }
            set { _graph.CprDepthUnits = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether modes should be displayed on the rendering for the Filtered ECG waveform.
        /// </summary>
        public bool ShowModeForFilteredEcg
        {
            get { return _graph.ShowModeForFilteredEcg; }
            set { _graph.ShowModeForFilteredEcg = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether numeric values should be displayed in the vitals section
        /// of the rendering for the Filtered ECG waveform.
        /// </summary>
        public bool ShowVitalsForFilteredEcg
        {
            get { return _graph.ShowVitalsForFilteredEcg; }
            set { _graph.ShowVitalsForFilteredEcg = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Filtered ECG should be displayed on the rendering.
        /// </summary>
        public bool ShowWaveformFilteredEcg
        {
            get { return _graph.ShowWaveformFilteredEcg; }
            set { _graph.ShowWaveformFilteredEcg = value; }
        }

        /// <summary>
        /// Gets or sets the suppression of event rendering in the Filtered ECG waveform.
        /// </summary>
        public bool SuppressFilteredEcgEvents
        {
            get { return _graph.SuppressFilteredEcgEvents; }
            set { _graph.SuppressFilteredEcgEvents = value; }
        }


        #region IList<ITile> Members

        /// <inheritdoc />
        public ITile this[int index]
        {
            get
            {
                // Each read builds a fresh tile by moving the shared graph to index * TileSpan
                // seconds, so two reads of one index never return the same object. Example: index
                // 3 with a 10 s span starts at second 30.
                return Generate(index * TileSpan.TotalSeconds);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <inheritdoc />
        public int IndexOf(ITile item)
        {
            // Count is read again on every pass and every candidate tile is rendered before Equals
            // is called, so a search costs one full render per index until a match is found.
            // Whether a match is ever found depends on how the tile type defines Equals.
            for (int index = 0; index < Count; index++)
            {
                if (this[index].Equals(item))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <inheritdoc />
        public void Insert(int index, ITile item)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollection<ITile> Members

        /// <inheritdoc />
        public int Count
        {
            get
            {
                // Tiles are counted by rounding the case length to the nearest whole span, so a
                // trailing part of at least half a span gets its own tile and a shorter one is
                // dropped. Example: a 95 s case with a 10 s span gives floor((95 + 5) / 10) = 10
                // tiles, and a 94 s case gives floor(99 / 10) = 9. A zero TileSpan makes the
                // division non-finite, and the int cast of such a value is not a usable count.
                return (int)Math.Floor((_graph.IncidentLength.TotalSeconds + (TileSpan.TotalSeconds /  2.0d)) / TileSpan.TotalSeconds);
            }
        }

        /// <inheritdoc />
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <inheritdoc />
        public void Add(ITile item)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Clearing empties the path and loads it, which clears the graph and the case; the
            // path check of SourceFile would refuse an empty path.
            _sourceFile = string.Empty;
            LoadSourceFile(_sourceFile);
        }

        /// <inheritdoc />
        public bool Contains(ITile item)
        {
            return IndexOf(item) > -1;
        }

        /// <inheritdoc />
        public void CopyTo(ITile[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            int count = Count;
            // The array must be one-dimensional and have room for Count tiles starting at
            // arrayIndex. Count is read once here and reused in the loop so the check and the copy
            // agree.
            if ((array.Rank > 1) || ((array.Length - arrayIndex) < count))
            {
                throw new ArgumentOutOfRangeException("arrayIndex");
            }

            for (int index = 0; index < count; index++)
            {
                // Each tile is rendered now and cloned before it is stored, so the array entries
                // do not share an object with anything the indexer hands out later.
                array[arrayIndex + index] = (ITile)this[index].Clone();
            }
        }

        /// <inheritdoc />
        public bool Remove(ITile item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable<ITile> Members

        /// <inheritdoc />
        public IEnumerator<ITile> GetEnumerator()
        {
            // Count is read on every step, so changing TileSpan or SourceFile while enumerating
            // changes how many tiles are produced. Each yielded tile is rendered at the moment it
            // is requested.
            for (int index = 0; index < Count; index++)
            {
                yield return this[index];
            }
        }

        /// <inheritdoc />
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<ITile>)this).GetEnumerator();
        }

        #endregion

        private void LoadSourceFile(string path)
        {
            // The license is checked before anything is cleared, so a failed check leaves the
            // previously loaded case and plot untouched.
            License.License.RequireMinimumLicense(License.LicenseType.Standard);
            // The graph is cleared before the path is checked, so a missing file or an unsupported
            // format leaves no plot while Case still holds the earlier case until SetCase(null)
            // below.
            _graph.Clear();

            if (string.IsNullOrEmpty(path))
            {
                SetCase(null);
                return;
            }

            string fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("The source file could not be found.", fullPath);
            }

            Stopwatch watch = new Stopwatch();
            // Case is reset first so that an exception further on never leaves the previous case
            // visible alongside the new file.
            SetCase(null);
            // Files with the .zcf extension load through Case itself. Every other extension goes
            // through a parser.
            if (VerifyPath.Extension(fullPath, null) == ".zcf")
            {
                watch.Restart();
                SetCase(new Case());
                // The handler is attached only for the duration of this load. If Load throws, the
                // detach below never runs and the handler stays on that Case object.
                Case.LoadProgress += RaiseLoadProgressEvent;
                Case.Load(fullPath, string.Empty);
                Case.LoadProgress -= RaiseLoadProgressEvent;
                watch.Stop();
                _loadCaseTimes.Add(watch.ElapsedMilliseconds);
            }
            else
            {
                watch.Restart();
                IDefibParser parser = new ParserFactory().CreateParser(fullPath);
                // Realtime files, and parsers that do not offer the extended interface, are
                // rejected before the cast below, so that cast cannot fail.
                if (parser.IsRealtimeFile(fullPath) || !(parser is IDefibParserExtended))
                {
                    throw new NotSupportedException("The source file format is not supported.");
                }

                IDefibParserExtended extendedParser = (IDefibParserExtended)parser;
                ParseResults results = ParseResults.All;
                // Unlike the .zcf path, this handler is never detached, so the parser keeps a
                // reference to this object for as long as the parser itself is reachable.
                extendedParser.ParseProgress += RaiseLoadProgressEvent;
                extendedParser.Parse(fullPath, ref results);
                SetCase(new Case()
                {
                    DefibConfig = results.DefibConfig,
                    RunNumber = results.RunNumber,
                    Events = results.Events,
                    Vitals = results.Vitals,
                    DataSamplesEcg = results.Ecg,
                    DataSamplesEcg2 = results.Ecg2,
                    DataSamplesEcg3 = results.Ecg3,
                    DataSamplesEcg4 = results.Ecg4,
                    DataSamplesEtco2 = results.Etco2,
                    DataSamplesSpo2 = results.Spo2,
                    DataSamplesIbp1 = results.Ibp1,
                    DataSamplesIbp2 = results.Ibp2,
                    DataSamplesIbp3 = results.Ibp3,
                    DataSamplesCpr = results.Cpr,
                    DataSamplesFilteredEcg = results.FilteredEcg
                });
                watch.Stop();
                _loadCaseTimes.Add(watch.ElapsedMilliseconds);
            }

            // Both branches either set Case or throw, so this return only guards against Case
            // being null.
            if (Case == null)
            {
                return;
            }

            watch.Restart();
            _graph.Plot(
                Case.DefibConfig,
                Case.Events,
                SelectedEventTypes,
                Case.Vitals,
                Case.DataSamplesEcg,
                Case.DataSamplesEcg2,
                Case.DataSamplesEcg3,
                Case.DataSamplesEcg4,
                Case.DataSamplesEtco2,
                Case.DataSamplesSpo2,
                Case.DataSamplesIbp1,
                Case.DataSamplesIbp2,
                Case.DataSamplesIbp3,
                Case.DataSamplesCpr,
                Case.Vitals == null ? null : Case.Vitals.OfType<IVitalCprCompression>().ToList(),
                Case.DataSamplesFilteredEcg,
                false);
            watch.Stop();
            _plotTimes.Add(watch.ElapsedMilliseconds);
        }

        private string GetRenderingTimes()
        {
            // Each average falls back to 0 when nothing has been recorded yet, because Average
            // throws on an empty sequence. These lists only ever grow.
            double loadCase = _loadCaseTimes.Any() ? _loadCaseTimes.Average() : 0.0d;
            double generatePlot = _plotTimes.Any() ? _plotTimes.Average() : 0.0d;
            double generateRendering = _positionTimes.Any() ? _positionTimes.Average() : 0.0d;
            double saveRendering = _snapshotTimes.Any() ? _snapshotTimes.Average() : 0.0d;

            return string.Format(
                @"Rendering Times:
*(Load Case): {0}
*(Generate Plot): {1}
*(Generate Rendering): {2}
*(Save Rendering): {3}",
                loadCase,
                generatePlot,
                generateRendering,
                saveRendering);
        }
    }

}
