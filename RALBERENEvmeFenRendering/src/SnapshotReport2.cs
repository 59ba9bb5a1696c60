using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Globalization;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.SDK;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// A report that renders each snapshot of a case on its own page.
    /// </summary>
    internal sealed class SnapshotReport2 : ReportBuilderBase
    {
        #region Fields

        /// <summary>
        /// Null until a case is loaded or set; GetSnapshots then yields no pages and the report
        /// prints the no-data paragraph.
        /// </summary>
        ICase _case;
        string _filePath;
        string _overrideTitle;
        /// <summary>
        /// One graph instance is reused for every snapshot, so font size and width per second are
        /// set again before each Plot call.
        /// </summary>
        readonly SnapshotWaveformGraph _plot = new SnapshotWaveformGraph
                                               {
                                                   AlignFirstGraphTopLabelToDataViewOuter = true
                                               };

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshotReport2"/> class.
        /// </summary>
        public SnapshotReport2 ()
        {
            // Narrow side margins in landscape leave the widest content area for the snapshot
            // images that RenderSnapshots scales to fit.
            SetLeftMargin(Unit.FromInch(0.175));
            SetRightMargin(Unit.FromInch(0.175));
            SetHeaderDistance(Unit.FromInch(0.175));
            SetFooterDistance(Unit.FromInch(0));
            SetTopMargin(Unit.FromInch(0.4));
            SetBottomMargin(Unit.FromInch(0.4));
        }

        #endregion Constructors

        #region Properties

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
        /// Gets a value indicating whether the report is laid out in landscape.
        /// </summary>
        /// <returns>Always <c>true</c>.</returns>
        public override bool IsLandscape() { return true; }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        /// <returns>The name of the report.</returns>
        public override string GetReportDisplayName() { return Resources.ReportNameSnapshot; }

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
            // The case is loaded before the path is stored, so if loading throws, GetSourcePath
            // still returns the previous path.
            LoadCase(value);
            _filePath = value;
        }

        /// <summary>
        /// Gets the override/custom title to use instead of the default, shown in the page Footer.  If no
        /// override is set the default title is used.
        /// </summary>
        /// <returns>The title.</returns>
        public override string GetReportTitle()
        {
            // Without an override, this reads GetCase().DefibConfig.Model, so a case with its
            // DefibConfig must be set before the title is asked for.
            return _overrideTitle ?? String.Format(Resources.ReportTitle, EnumUtils.Description(GetCase().DefibConfig.Model), GetReportDisplayName());
        }

        /// <summary>
        /// Sets the override/custom title.  Setting this to null will result in usage of the default title.
        /// </summary>
        /// <param name="value">The override title.</param>
        public override void SetReportTitle(string value)
        {
            _overrideTitle = value;
        }
        #endregion Properties

        #region Methods

        // Protected Methods

        /// <summary>
        /// Renders a report calling operations as needed for the <see cref="ReportBuilderBase"/> base class to function properly.  This is 
        /// the heart of how a derived report doc is rendered.
        /// </summary>
        /// <param name="document">The MigraDoc document object model to which the report will be rendered.</param>
        protected override void BuildContent(Document document)
        {
            // The section must exist before RenderSnapshots, which writes into
            // GetDocument().LastSection and measures its content area.
            CreateSection(ref document);
            RenderSnapshots();
        }

        // Public Methods

        /// <summary>
        /// Saves the image of every snapshot and moves it to <paramref name="folder"/>.
        /// </summary>
        /// <param name="fileName">The name of the target file.</param>
        /// <param name="folder">The target folder.</param>
        /// <returns>The paths of the saved images.</returns>
        public override string[] FormatSummary(string fileName, string folder)
        {
            var files = new List<string>();
            foreach (SnapshotPage snapshot in GetSnapshots())
            {
                // Each snapshot is saved to its own temp file and then moved, so a page that fails
                // to save leaves no partial file in the target folder.
                string tempFileName = SafeFileOperations.GetTempFileName();
                snapshot.Snapshot.Save(tempFileName);
                files.Add(SafeFileOperations.SafeMove(tempFileName, folder, fileName));
            }
            return files.ToArray();
        }

        // Private Methods

        private void RenderSnapshots()
        {
            // The list is materialized once because each enumeration of GetSnapshots plots every
            // snapshot again.
            var snapshots = GetSnapshots().ToList();
            if (snapshots.Count() == 0)
            {
                GetDocument().LastSection.AddParagraph(Resources.ReportSnapshotNoData);
                return;
            }

            // Only 92% of the content height is given to the image, which leaves room for the type
            // and description lines above it on the same page.
            const float COEFFICIENT = 0.92f;

            double DATA_VIEW_OUTER_WIDTH = GetContentWidth(GetDocument().LastSection).Inch;
            double DATA_VIEW_OUTER_HEIGHT = GetContentHeight(GetDocument().LastSection).Inch * COEFFICIENT;

            bool firstSnapshot = true;
            foreach (var snapshot in snapshots)
            {
                // The page break goes before every snapshot except the first, so there is never a
                // blank leading or trailing page.
                if (firstSnapshot)
                    firstSnapshot = false;
                else
                    GetDocument().LastSection.AddPageBreak();

                var addedParagraph = GetDocument().LastSection.AddParagraph();
                addedParagraph.Format.Alignment = ParagraphAlignment.Left;
                // The text is printed only when non-empty, so no blank line is added; a null value
                // would throw here.
                if (snapshot.SnapshotTypeDescription.Any())
                {
                    addedParagraph.AddText(snapshot.SnapshotTypeDescription);
                    addedParagraph.AddLineBreak();
                }
                if (snapshot.Description.Any())
                {
                    AddFormattedText(addedParagraph, snapshot.Description);
                    addedParagraph.AddLineBreak();
                }

                // MigraDoc reads the image from disk, so the file is registered with GetTempFiles
                // and must still exist when the document is rendered.
                string tempFileName = SafeFileOperations.GetTempFileNameWithExtension("png");
                GetTempFiles().Add(tempFileName);
                snapshot.Snapshot.Save(tempFileName);
                var img = addedParagraph.AddImage(ImageSource.FromFile(tempFileName));
                // Pixels divided by DPI gives the size in inches, the same unit as the content
                // area; for example 1920 px at 96 DPI is 20 in.
                float imgWidth = snapshot.Snapshot.Width/snapshot.Snapshot.HorizontalResolution;
                float imgHeight = snapshot.Snapshot.Height/snapshot.Snapshot.VerticalResolution;
                double xScale = DATA_VIEW_OUTER_WIDTH/imgWidth;
                double yScale = DATA_VIEW_OUTER_HEIGHT/imgHeight;
                // Images are only ever scaled down, never enlarged. The smaller ratio wins so that
                // both sides fit; for example xScale 0.5 with yScale 0.8 sets ScaleWidth to 0.5.
                if (xScale < 1 || yScale < 1)
                {
                    // With the aspect ratio locked, setting one scale also scales the other side,
                    // so the image keeps its proportions.
                    img.LockAspectRatio = true;
                    if (xScale < yScale)
                        img.ScaleWidth = xScale;
                    else
                        img.ScaleHeight = yScale;
                }
            }
        }

        /// <summary>
        /// If a line contains a caret mark, its text before the first mark is printed bold and
        /// underlined, and its text after the last mark is printed plain. Text between two marks is
        /// dropped.
        /// </summary>
        private static void AddFormattedText(Paragraph addedParagraph, string description)
        {
            if (description.Contains("^") || description.Contains("˅"))
            {
                // Empty lines are removed, and every kept line ends with a CRLF. Text that has no
                // marks is added unchanged instead.
                string[] descriptionLines = description.Split(new[] { "\r\n" },
                                                              StringSplitOptions.RemoveEmptyEntries);
                foreach (string descriptionLine in descriptionLines)
                {
                    string[] textToCaret = descriptionLine.Split('^', '˅');
                    // A line without a mark splits into one piece, so First and Last are that same
                    // piece and it is printed only once, in plain text.
                    if (textToCaret.Length > 1)
                        addedParagraph.AddFormattedText(textToCaret.First(), TextFormat.Bold | TextFormat.Underline);

                    addedParagraph.AddText(textToCaret.Last() + "\r\n");
                }
            }
            else
                addedParagraph.AddText(description);
        }

        private static string UpperCaseFirstLetter(string source)
        {
            string result = source;
            // Only the first character is uppercased, and the rest is kept as it is; null and
            // whitespace-only input are returned unchanged.
            if (!String.IsNullOrWhiteSpace(result))
                result = result[0].ToString(CultureInfo.InvariantCulture).ToUpper() + source.Substring(1);
            return result;
        }

        private IEnumerable<SnapshotPage> GetSnapshots()
        {
            var snapshots = new List<SnapshotPage>();

            // if the Case is null, return an empty List
            if (GetCase() == null)
                return snapshots;

            foreach (ISnapshot snapshotDescription in GetCase().Snapshots)
            {
                // Shorter snapshots get a smaller font and a wider graph per second, because they
                // have fewer seconds to spread across the page.
                _plot.FontSize = SnapshotFontSize(snapshotDescription.Length);
                _plot.GraphWidthPerSecond = DetermineGraphWidth(snapshotDescription.Length);
                _plot.Plot(GetCase().DefibConfig, snapshotDescription);
                // Snapshot holds the graph's SnapShot right after this Plot call, and it is taken
                // before the next snapshot is plotted.
                snapshots.Add(new SnapshotPage
                              {
                                  Snapshot = _plot.SnapShot,
                                  Description =
                                      String.Format(Resources.SnapshotReportDescriptor,
                                                    UpperCaseFirstLetter(
                                                        EnumUtils.Description(snapshotDescription.SnapshotType)),
                                                    snapshotDescription.Recorded),
                                  SnapshotTypeDescription = snapshotDescription.Trend.ToString()
                              });
            }
            return snapshots;
        }

        static float SnapshotFontSize(TimeSpan length)
        {
            // TotalSeconds is truncated here, so 14.9 s counts as 14 and falls in the under-15
            // band.
            var seconds = (int)length.TotalSeconds;
            if (seconds < 15)
                return 12;
            if (seconds < 24)
                return 15;
            return 18;
        }

        static int DetermineGraphWidth(TimeSpan length)
        {
            // Width per second falls as the length grows. For example, 10 s at 88 gives 880, and
            // 30 s at 60 gives 1800.
            var seconds = (int)length.TotalSeconds;
            if (seconds < 9)
                return 95;
            if (seconds < 15)
                return 88;
            if (seconds < 24)
                return 80;
            return 60;
        }

        /// <summary>
        /// Sets the case based on the Path to a EvmeFen TXTA or other supported file.  
        /// If <paramref name="value"/> points to
        /// an existing file a new instance of <see cref="ICase"/> is allocated and populated, otherwise, the
        /// case is left unchanged.
        /// </summary>
        /// <param name="value">The path to the file that will be used to populate the case.</param>
        void LoadCase(string value)
        {
            // The license check runs even when the file does not exist.
            License.License.RequireMinimumLicense(LicenseType.Professional);
            string filepath = Path.GetFullPath(value);
            // A path that does not exist leaves the current case in place, with no error;
            // GetFullPath still throws on an invalid path.
            if (!File.Exists(filepath))
                return;

            // The case is cleared before parsing. If parsing throws, or the file has no extension,
            // the report is left with no case.
            SetCase(null);

            string ext = Path.GetExtension(filepath);
            if (!String.IsNullOrEmpty(ext))
            {
                ext = ext.ToLower();

                // The extension was lowercased above, so ".TXTA" also loads through Case.Load.
                if (ext == ".txta")
                {
                    SetCase(new Case());
                    GetCase().LoadProgress += ReportProgress;
                    // The handler is removed after the load so repeated loads do not stack
                    // subscriptions; it stays attached if Load throws.
                    GetCase().Load(filepath, string.Empty);
                    GetCase().LoadProgress -= ReportProgress;
                }
                else
                {
                    var defibParser = new ParserFactory().CreateParser(filepath);
                    // Only parsers that support extended parsing of non-realtime files can feed
                    // this report; any other parser throws before any parsing is done.
                    if (defibParser.IsRealtimeFile(filepath) || !(defibParser is IDefibParserExtended))
                        throw new NotSupportedException(Resources.RealtimeFilesNotSupportedByReport);

                    var parser = defibParser as IDefibParserExtended;
                    // Only vitals and snapshots are requested from the parser, and the resulting
                    // case carries nothing else.
                    var results = new ParseResults
                                  {
                                      Vitals = new List<IVital>(),
                                      Snapshots = new List<ISnapshot>()
                                  };
                    parser.ParseProgress += ReportProgress;
                    parser.Parse(filepath, ref results);
                    parser.ParseProgress -= ReportProgress;

                    SetCase(new Case
                           {
                               DefibConfig = results.DefibConfig,
                               RunNumber = results.RunNumber,
                               Vitals = results.Vitals,
                               Snapshots = results.Snapshots
                           });
                }
            }
        }
        #endregion Methods

        /// <summary>
        /// This class holds a rendered snapshot, its description and its trend.
        /// </summary>
        private sealed class SnapshotPage
        {
            private Image _snapshot;
            private string _description;
            private string _snapshotTypeDescription;

            public Image Snapshot { get { return _snapshot; } set { _snapshot = value; } }
            public string Description { get { return _description; } set { _description = value; } }
            public string SnapshotTypeDescription { get { return _snapshotTypeDescription; } set { _snapshotTypeDescription = value; } }
        }
    }
}
