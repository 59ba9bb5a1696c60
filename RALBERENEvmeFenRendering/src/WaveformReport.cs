using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.SDK;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A base report that renders waveform strips of a case.
    /// </summary>
    internal abstract class WaveformReport : ReportBuilderBase
    {
        #region Fields

        /// <summary>
        /// The extension of the strip images, which are saved as PNG.
        /// </summary>
        public const string ImageFileExtension = ".png";

        /// <summary>
        /// Holds the path given to SetSourcePath, and is stored only after LoadCase returns.
        /// </summary>
        string _filePath;
        List<Waveform> _enabledWaveforms;
        ICase _case;
        int? _stripStart;
        int? _stripStop;
        /// <summary>
        /// This list is passed to the plot as the event-type filter in each Plot call, and is never
        /// null once the constructor has run.
        /// </summary>
        List<RALBEREN.EvmeFen.Parser.EventType> _EventsToSuppress;
        bool _includeVitals;
        bool _inline;
        /// <summary>
        /// One graph holds the data that was plotted at load time. Each page image is then taken
        /// from it by setting Second.
        /// </summary>
        readonly CombinedWaveformGraph _plot =
            new CombinedWaveformGraph
            {
                DisplayMode = DisplayMode.StripsReport,
                ShowVitals = true,
                ShowGain = true,
                ShowMode = false,
                ShowCenterlineIndicator = false,
                ShowLabelEtco2 = true,
                ShowLabelSpo2 = true,
                ShowLabelIbp1 = true,
                ShowLabelIbp2 = true,
                ShowLabelIbp3 = true,
                GridColorNormal = System.Drawing.Color.Red,
                SubgridColorNormal = System.Drawing.Color.Red
            };
        #endregion Fields

        /// <summary>
        /// Renders the body of the report into the current section.
        /// </summary>
        protected abstract void BuildBody();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformReport"/> class.
        /// </summary>
        protected WaveformReport()
        {
            // The license is checked when the report is built and again on each load, so an
            // unlicensed caller cannot even create the report.
            License.License.RequireMinimumLicense(LicenseType.Professional);

            // The page count is fixed at 2 here. Derived bodies add their own pages after this.
            SetPageCount(2);

            SetLeftMargin(Unit.FromInch(0.25));
            SetRightMargin(Unit.FromInch(0.25));
            SetHeaderDistance(Unit.FromInch(0.25));
            SetFooterDistance(Unit.FromInch(0.05));
            // Margins are read from resource strings with the invariant culture, so a value like
            // "0.5" parses the same under a comma-decimal locale.
            SetTopMargin(Unit.FromInch(double.Parse(Resources.ReportStripsHeaderSize, CultureInfo.InvariantCulture)));
            SetBottomMargin(Unit.FromInch(double.Parse(Resources.ReportStripsFooterSize, CultureInfo.InvariantCulture)));

            // The default waveform list is built before any load, because LoadCase reads
            // GetWaveforms to decide which sample lists to allocate.
            if (GetWaveforms() == null)
                SetWaveforms(EnumUtils.Values<Waveform>(Waveform.Ecg).ToList());

            if (GetEventTypes() == null)
                SetEventTypes(new List<RALBEREN.EvmeFen.Parser.EventType>());
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a list of <see cref="Waveform"/> to be plotted in the report.
        /// </summary>
        /// <returns>The enabled <see cref="Waveform"/>.</returns>
        public List<Waveform> GetWaveforms()
        {
            return _enabledWaveforms;
        }

        /// <summary>
        /// Sets a list of <see cref="Waveform"/> to be plotted in the report.
        /// </summary>
        /// <param name="value">The enabled <see cref="Waveform"/>.</param>
        public void SetWaveforms(List<Waveform> value)
        {
            _enabledWaveforms = value;
        }

        /// <summary>
        /// Gets a value indicating whether the report is laid out in landscape.
        /// </summary>
        /// <returns>Always <c>false</c>.</returns>
        public override bool IsLandscape() { return false; }

        /// <summary>
        /// Gets the name of the file that was used to render the report.
        /// </summary>
        /// <returns>The name of the file that was used to render the report</returns>
        public string GetSourcePath() { return _filePath; }

        /// <summary>
        /// Sets the name of the file that is used to render the report and loads the case from it.
        /// </summary>
        /// <param name="value">The name of the file that is used to render the report</param>
        public void SetSourcePath(string value)
        {
            LoadCase(value);
            _filePath = value;
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <returns>The ICase source for this report.</returns>
        public ICase GetCase() { return _case; }

        /// <summary>
        /// Sets the source.
        /// </summary>
        /// <param name="value">The ICase source for this report.</param>
        public void SetCase(ICase value) { _case = value; }

        /// <summary>
        /// Gets the <c>RunNumber</c> of the case.
        /// </summary>
        /// <returns>The run number.</returns>
        public override string GetReportPrefix()
        {
            // A value set on the base takes precedence, and the case's run number is used only
            // when that value is null or empty.
            if (!string.IsNullOrEmpty(base.GetReportPrefix()))
                return base.GetReportPrefix();
            if (GetCase() == null)
                return null;
            return GetCase().RunNumber;
        }

        /// <summary>
        /// Gets the patient name.
        /// </summary>
        /// <returns>The patient name.</returns>
        public override string GetReportSuffix()
        {
            // The patient name is used as the suffix only when no explicit suffix is set and the
            // case has patient data; otherwise this returns null.
            if (!string.IsNullOrEmpty(base.GetReportSuffix()))
                return base.GetReportSuffix();
            if (GetCase() == null || GetCase().Patient == null)
                return null;
            return GetCase().Patient.Name;
        }

        /// <summary>
        /// Gets the defibrillator model.
        /// </summary>
        /// <returns>The defibrillator model.</returns>
        public override string GetReportName()
        {
            if (!string.IsNullOrEmpty(base.GetReportName()))
                return base.GetReportName();

            if (GetCase() == null || GetCase().DefibConfig == null)
                return null;
            return EnumUtils.Description(GetCase().DefibConfig.Model);
        }

        /// <summary>
        /// Gets the date time in string object format.
        /// </summary>
        /// <returns>The date time.</returns>
        public override string GetRecordedDate()
        {
            if (!string.IsNullOrEmpty(base.GetRecordedDate()))
                return base.GetRecordedDate();
            // Incident date and time take precedence over the device clock. If either part is
            // present both are joined with a CRLF, so a missing part shows as an empty line.
            if (GetCase() != null && GetCase().Incident != null && (!string.IsNullOrEmpty(GetCase().Incident.Date) || !string.IsNullOrEmpty(GetCase().Incident.Time)))
                return GetCase().Incident.Date + "\r\n" + GetCase().Incident.Time;
            if (GetCase() != null && GetCase().DefibConfig != null && (!string.IsNullOrEmpty(GetCase().DefibConfig.Date) || !string.IsNullOrEmpty(GetCase().DefibConfig.Time)))
                return GetCase().DefibConfig.Date + "\r\n" + GetCase().DefibConfig.Time;
            return null;
        }

        /// <summary>
        /// Gets the earliest elapsed time which is included in the report.
        /// </summary>
        /// <returns>The earliest elapsed time which is included in the report.</returns>
        public int? GetRangeStart() { return _stripStart; }

        /// <summary>
        /// Sets the earliest elapsed time which is included in the report.
        /// </summary>
        /// <param name="value">The earliest elapsed time which is included in the report.</param>
        public void SetRangeStart(int? value) { _stripStart = value; }

        /// <summary>
        /// Gets the latest elapsed time which is included in the report.
        /// </summary>
        /// <returns>The latest elapsed time which is included in the report.</returns>
        public int? GetRangeEnd() { return _stripStop; }

        /// <summary>
        /// Sets the latest elapsed time which is included in the report.
        /// </summary>
        /// <param name="value">The latest elapsed time which is included in the report.</param>
        public void SetRangeEnd(int? value) { _stripStop = value; }

        /// <summary>
        /// Gets a list of Event Types passed to the plot.
        /// </summary>
        /// <returns>The list of event types.</returns>
        public List<RALBEREN.EvmeFen.Parser.EventType> GetEventTypes() { return _EventsToSuppress; }

        /// <summary>
        /// Sets a list of Event Types passed to the plot.
        /// </summary>
        /// <param name="value">The list of event types.</param>
        public void SetEventTypes(List<RALBEREN.EvmeFen.Parser.EventType> value) { _EventsToSuppress = value; }

        /// <summary>
        /// Gets the flag passed as the last option to the plot.
        /// </summary>
        /// <returns>The flag value.</returns>
        public bool GetIncludeVitals() { return _includeVitals; }

        /// <summary>
        /// Sets the flag passed as the last option to the plot.
        /// </summary>
        /// <param name="value">The flag value.</param>
        public void SetIncludeVitals(bool value) { _includeVitals = value; }

        /// <summary>
        /// Gets the time range, in seconds, for each graph in the report
        /// </summary>
        /// <returns>The time range, in seconds, for each graph in the report.</returns>
        protected int GetGraphSpanSeconds() { return _plot.GraphSpan.Seconds; }

        /// <summary>
        /// Gets a value indicating whether all waveforms of a page are combined into a single image.
        /// </summary>
        /// <returns><c>true</c> if the waveforms are combined into a single image; otherwise, <c>false</c>.</returns>
        public bool IsInline() { return _inline; }

        /// <summary>
        /// Sets a value indicating whether all waveforms of a page are combined into a single image.
        /// </summary>
        /// <param name="value"><c>true</c> to combine the waveforms into a single image; otherwise, <c>false</c>.</param>
        public void SetInline(bool value) { _inline = value; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Loads the case from the Path to a EvmeFen TXTA or other supported file and plots it.
        /// If <paramref name="value"/> does not point to an existing file, nothing is changed.
        /// </summary>
        /// <param name="value">The path to the file that will be used to populate the report.</param>
        void LoadCase(string value)
        {
            License.License.RequireMinimumLicense(LicenseType.Professional);
            // A missing file leaves both the case and the plot as they were, because the method
            // returns before the plotting step at the end.
            string filepath = Path.GetFullPath(value);
            if (!File.Exists(filepath))
                return;

            SetCase(null);

            string ext = Path.GetExtension(filepath);
            if (!string.IsNullOrEmpty(ext))
            {
                ext = ext.ToLower();

                if (ext == ".txta")
                {
                    SetCase(new Case());
                    GetCase().LoadProgress += ReportProgress;
                    GetCase().Load(filepath, string.Empty);
                    GetCase().LoadProgress -= ReportProgress;
                }
                else
                {
                    var defibParser = new ParserFactory().CreateParser(filepath);
                    if (defibParser.IsRealtimeFile(filepath) || !(defibParser is IDefibParserExtended))
                        throw new System.NotSupportedException(Resources.RealtimeFilesNotSupportedByReport);

                    var parser = defibParser as IDefibParserExtended;
                    // Sample lists are created only for the waveforms that are enabled at the time
                    // of loading. Waveforms enabled later have null data, so HasWaveformData
                    // returns false for them.
                    var results = new ParseResults
                                      {
                                          Events = new List<IEvent>(),
                                          Vitals = new List<IVital>(),
                                          Ecg = GetWaveforms().Contains(Waveform.Ecg) ? new List<IDataSample>() : null,
                                          Ecg2 = GetWaveforms().Contains(Waveform.Ecg2) ? new List<IDataSample>() : null,
                                          Ecg3 = GetWaveforms().Contains(Waveform.Ecg3) ? new List<IDataSample>() : null,
                                          Ecg4 = GetWaveforms().Contains(Waveform.Ecg4) ? new List<IDataSample>() : null,
                                          Etco2 = GetWaveforms().Contains(Waveform.Etco2) ? new List<IDataSample>() : null,
                                          Spo2 = GetWaveforms().Contains(Waveform.Spo2) ? new List<IDataSample>() : null,
                                          Ibp1 = GetWaveforms().Contains(Waveform.Ibp1) ? new List<IDataSample>() : null,
                                          Ibp2 = GetWaveforms().Contains(Waveform.Ibp2) ? new List<IDataSample>() : null,
                                          Ibp3 = GetWaveforms().Contains(Waveform.Ibp3) ? new List<IDataSample>() : null,
                                          Trends = new List<ITrend>(),
                                          Cpr = GetWaveforms().Contains(Waveform.CprWaveform) ? new List<IDataSample>() : null,
                                          FilteredEcg = GetWaveforms().Contains(Waveform.FilteredEcg) ? new List<IDataSample>() : null
                                      };
                    parser.ParseProgress += ReportProgress;
                    parser.Parse(filepath, ref results);
                    parser.ParseProgress -= ReportProgress;

                    SetCase(new Case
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
                }
            }

            // The plot is built once, at load time, with the current event types and vitals flag.
            // Changing those afterwards has no effect until the file is loaded again.
            if (GetCase() != null)
            {
                _plot.Plot(GetCase().DefibConfig,
                           GetCase().Events,
                           GetEventTypes(),
                           GetCase().Vitals,
                           GetCase().DataSamplesEcg,
                           GetCase().DataSamplesEcg2,
                           GetCase().DataSamplesEcg3,
                           GetCase().DataSamplesEcg4,
                           GetCase().DataSamplesEtco2,
                           GetCase().DataSamplesSpo2,
                           GetCase().DataSamplesIbp1,
                           GetCase().DataSamplesIbp2,
                           GetCase().DataSamplesIbp3,
                           GetCase().DataSamplesCpr,
                           GetCase().Vitals == null ? null : GetCase().Vitals.OfType<IVitalCprCompression>().ToList(),
                           GetCase().DataSamplesFilteredEcg,
                           GetIncludeVitals());
                return;
            }

            // An existing file whose extension is empty leaves no case, so the plot is cleared
            // rather than keep the previous file's data.
            _plot.Clear();
        }

        /// <summary>
        /// Renders a report calling operations as needed for the <see cref="ReportBuilderBase"/> base class to function properly.  This is 
        /// the heart of how a derived report doc is rendered.
        /// </summary>
        /// <param name="document">The MigraDoc document object model to which the report will be rendered.</param>
        protected override void BuildContent(Document document)
        {
            // The range bounds are checked only when a case with its DefibConfig is present. A
            // bound equal to Length is allowed, and negative or reversed bounds are not rejected
            // here.
            if (GetCase() != null && GetCase().DefibConfig != null)
            {
                if (GetRangeStart() != null && GetRangeStart() > GetCase().DefibConfig.Length)
                    throw new System.ArgumentException(Resources.InvalidTimeRange);

                if (GetRangeEnd() != null && GetRangeEnd() > GetCase().DefibConfig.Length)
                    throw new System.ArgumentException(Resources.InvalidTimeRange);
            }

            // The margins are set again before the section is created, which reapplies the
            // resource values in case they were changed after the constructor ran.
            SetTopMargin(Unit.FromInch(double.Parse(Resources.ReportStripsHeaderSize, CultureInfo.InvariantCulture)));
            SetBottomMargin(Unit.FromInch(double.Parse(Resources.ReportStripsFooterSize, CultureInfo.InvariantCulture)));

            CreateSection(ref document);

            // A centered paragraph is left as the last paragraph, because AddWaveformImages
            // appends its images to LastParagraph.
            var para = GetDocument().LastSection.AddParagraph();
            para.Format.Alignment = ParagraphAlignment.Center;

            BuildBody();
        }

        /// <summary>
        /// Determines if the specified waveform has enough data to render the waveform
        /// </summary>
        /// <param name="waveform">The waveform for which to check if there is enough data</param>
        /// <returns>True if the waveform has enough data to plot; otherwise false</returns>
        protected bool HasWaveformData(Waveform waveform)
        {
            // Any waveform not named in the switch is reported as having no data.
            var result = false;
            switch (waveform)
            {
                case Waveform.Ecg:
                    result = ContainsDataSamples(GetCase().DataSamplesEcg);
                    break;
                case Waveform.Ecg2:
                    result = ContainsDataSamples(GetCase().DataSamplesEcg2);
                    break;
                case Waveform.Ecg3:
                    result = ContainsDataSamples(GetCase().DataSamplesEcg3);
                    break;
                case Waveform.Ecg4:
                    result = ContainsDataSamples(GetCase().DataSamplesEcg4);
                    break;
                case Waveform.Spo2:
                    result = ContainsDataSamples(GetCase().DataSamplesSpo2);
                    break;
                case Waveform.Etco2:
                    result = ContainsDataSamples(GetCase().DataSamplesEtco2);
                    break;
                case Waveform.Ibp1:
                    result = ContainsDataSamples(GetCase().DataSamplesIbp1);
                    break;
                case Waveform.Ibp2:
                    result = ContainsDataSamples(GetCase().DataSamplesIbp2);
                    break;
                case Waveform.Ibp3:
                    result = ContainsDataSamples(GetCase().DataSamplesIbp3);
                    break;
                case Waveform.CprWaveform:
                    result = ContainsDataSamples(GetCase().DataSamplesCpr);
                    break;
                case Waveform.CprCompression:
                    // Compression data comes from the vitals, not from a sample list, and this
                    // throws if the case has no vitals list.
                    result = ContainsDataSamples(GetCase().Vitals.OfType<IVitalCprCompression>());
                    break;
                case Waveform.FilteredEcg:
                    result = ContainsDataSamples(GetCase().DataSamplesFilteredEcg);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Determines whether <paramref name="sampleList"/> contains any elements.
        /// </summary>
        /// <param name="sampleList">The sample list.</param>
        /// <returns><c>true</c> if <paramref name="sampleList"/> contains any elements; otherwise, <c>false</c>.</returns>
        private static bool ContainsDataSamples(IEnumerable<IData> sampleList)
        {
            return sampleList != null && sampleList.Any();
        }

        /// <summary>
        /// Adds the images of the waveforms with data for a page to the last paragraph.
        /// </summary>
        /// <param name="no">The page number.</param>
        protected void AddWaveformImages(int no)
        {
            // A null or empty waveform list adds nothing, and the replot flag is left unchanged.
            if(GetWaveforms() == null || !GetWaveforms().Any())
                return;

            // Replotting is switched off while this page's images are taken and switched back on
            // afterwards; it stays off if rendering throws.
            _plot.ReplotNeeded = false;

            // The filter is lazy and is evaluated again on each enumeration inside
            // RenderWaveformImages.
            var waveforms = GetWaveforms().Where(HasWaveformData);

            var snapShots = RenderWaveformImages(no, SafeFileOperations.DefaultTempFolder, "width{0}{1}.png", waveforms);
            foreach (var waveform in snapShots)
            {
                GetTempFiles().Add(waveform);
                GetDocument().LastSection.LastParagraph.AddImage(ImageSource.FromFile(waveform));
            }

            // Turn the replot necessity back on
            _plot.ReplotNeeded = true;

        }

        /// <summary>
        /// Renders the waveform images for a page and saves them to files.
        /// </summary>
        /// <param name="pageNo">The page number.</param>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="fileNameTemplate">The file name template.</param>
        /// <param name="waveforms">The waveforms.</param>
        /// <returns>The paths of the saved images.</returns>
        protected IEnumerable<string> RenderWaveformImages(int pageNo, string folderPath, string fileNameTemplate, IEnumerable<Waveform> waveforms)
        {
            // Setting Second chooses the page of the plot that SnapShots returns, so pageNo is
            // also the first format argument of the file names.
            _plot.Second = pageNo;
            var imagesByWaveform = _plot.SnapShots;

            // The separate-image path is lazy, so nothing is saved until the caller enumerates it,
            // and each enumeration saves the files again.
            if (!IsInline())
                return waveforms.Select(w => new { Waveform = w, Image = imagesByWaveform[w] })
                    .Select(pair => new
                     {
                         Pair = pair,
                         FileName = PlotUtils.SaveImageAndMove(pair.Image, folderPath, string.Format(fileNameTemplate, pageNo, pair.Waveform))
                     })
                    .Select(a => a.FileName);

            // In inline mode the waveform part of the name is empty. For example,
            // "width{0}{1}.png" for page 3 becomes "width3.png".
            var fileName = string.Format(fileNameTemplate, pageNo, string.Empty);
            var combined = PlotUtils.SaveImageAndMove(
                PlotUtils.CombineBitmaps(waveforms.Select(w => (System.Drawing.Bitmap)imagesByWaveform[w]).ToList()),
                folderPath,
                fileName);
            return new[] { combined };
        }

        /// <summary>
        /// Gets the units of the CPR depth measurements shown by the plot.
        /// </summary>
        /// <returns>The CPR depth units.</returns>
        public DepthUnits GetCprDepthUnits() { return _plot.CprDepthUnits; }

        /// <summary>
        /// Sets the units of the CPR depth measurements shown by the plot.
        /// </summary>
        /// <param name="value">The CPR depth units.</param>
        public void SetCprDepthUnits(DepthUnits value) { _plot.CprDepthUnits = value; }

        /// <summary>
        /// Gets a value indicating whether or not a graph of filtered ECG is displayed.
        /// </summary>
        /// <returns><c>true</c> if the filtered ECG graph is displayed; otherwise, <c>false</c>.</returns>
        public bool GetShowFilteredEcg() { return _plot.ShowWaveformFilteredEcg; }

        /// <summary>
        /// Sets a value indicating whether or not a graph of filtered ECG is displayed.
        /// </summary>
        /// <param name="value"><c>true</c> to display the filtered ECG graph; otherwise, <c>false</c>.</param>
        public void SetShowFilteredEcg(bool value) { _plot.ShowWaveformFilteredEcg = value; }

        /// <summary>
        /// Gets a value indicating whether or not a mode band is displayed for filtered ECG.
        /// </summary>
        /// <returns><c>true</c> to display mode for filtered ECG; otherwise, <c>false</c>.</returns>
        public bool GetShowModeForFilteredEcg() { return _plot.ShowModeForFilteredEcg; }

        /// <summary>
        /// Sets a value indicating whether or not a mode band is displayed for filtered ECG.
        /// </summary>
        /// <param name="value"><c>true</c> to display mode for filtered ECG; otherwise, <c>false</c> to omit.</param>
        public void SetShowModeForFilteredEcg(bool value) { _plot.ShowModeForFilteredEcg = value; }

        /// <summary>
        /// Gets a value indicating whether to show vitals for the filtered ECG waveform
        /// </summary>
        /// <returns><c>true</c> to show vitals for the filtered ECG waveform; otherwise, <c>false</c>.</returns>
        public bool GetShowVitalsForFilteredEcg() { return _plot.ShowVitalsForFilteredEcg; }

        /// <summary>
        /// Sets a value indicating whether to show vitals for the filtered ECG waveform
        /// </summary>
        /// <param name="value"><c>true</c> to show vitals for the filtered ECG waveform; otherwise, <c>false</c>.</param>
        public void SetShowVitalsForFilteredEcg(bool value) { _plot.ShowVitalsForFilteredEcg = value; }

        /// <summary>
        /// Gets a value indicating whether or not events are suppressed for the filtered ECG graph.
        /// </summary>
        /// <returns><c>true</c> if events are suppressed for the filtered ECG graph; otherwise, <c>false</c>.</returns>
        public bool GetSuppressFilteredEcgEvents() { return _plot.SuppressFilteredEcgEvents; }

        /// <summary>
        /// Sets a value indicating whether or not events are suppressed for the filtered ECG graph.
        /// </summary>
        /// <param name="value"><c>true</c> to suppress events for the filtered ECG graph; otherwise, <c>false</c>.</param>
        public void SetSuppressFilteredEcgEvents(bool value) { _plot.SuppressFilteredEcgEvents = value; }

        #endregion Methods

    }
}
