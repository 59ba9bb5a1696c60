/*
 * Builds a PDF-style incident log report for one defibrillator case using the MigraDoc document
 * model. SetReportPath loads the case first, either from the native case format through Case.Load
 * or through a parser that is mapped into a new Case. BuildContent then assembles two sections
 * from it: the first has device, patient, case and event timeline tables, and the second has
 * incident comments and signature lines. The case, the title and subject overrides, and the font
 * fields are shared state read by every table builder. SetReportPath must run before building,
 * since the builders call GetCase() without null checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;

using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.SDK;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.License;

namespace RALBEREN.EvmeFen.Rendering
{
    internal sealed class ReportIncidentLog : ReportBuilderBase
    {
        /// <summary>
        /// Report colours, parsed once from the shared colour constants; the header, title and
        /// border code pick them up through these fields.
        /// </summary>
        private readonly Color _black = Color.Parse(Constants.k_Red);
        private readonly Color _blue = Color.Parse(Constants.k_Blue);
        private readonly Color _grey = Color.Parse(Constants.k_Grey);

        //################################################################################################
        private ICase _case = null;
        /// <summary>
        /// A null value makes GetReportTitle build the default title; a non-null value replaces it
        /// as given.
        /// </summary>
        private string _defaultHeader = null;
        /// <summary>
        /// A null value makes GetSubject build the case-date subtitle; a non-null value replaces
        /// it.
        /// </summary>
        private string _headerSubtitle = null;
        //################################################################################################
        
        private Font _font1 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(20));
        /// <summary>
        /// These initial fonts are replaced and styled at the start of every BuildContent run, so
        /// changes to size or colour belong there.
        /// </summary>
        private Font _font2 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(16));
        private Font _font3 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(18));
        private Font _font4 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(10));
        /// <summary>
        /// _font5_bold stays null until BuildContent clones it from _font5, so Set(Table, ...) can
        /// only be used once a build has started.
        /// </summary>
        private Font _font5 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(12)), _font5_bold;
        //################################################################################################
        private string _reportPath = null;
        /// <summary>
        /// Assembly whose embedded resources hold the report icons loaded by GetResourceStream.
        /// </summary>
        private readonly Assembly _assembly = typeof(ReportIncidentLog).Assembly;
        //################################################################################################

        /// <summary>
        /// Class Constructor
        /// </summary>
        public ReportIncidentLog() : base() { }
        //################################################################################################

        /// <summary>
        /// Gets the Case
        /// </summary>
        public ICase GetCase()
        {
            return _case;
        }

        /// <summary>
        /// Sets the Case
        /// </summary>
        public void SetCase(ICase value)
        {
            _case = value;
        }
        //################################################################################################

        /// <summary>
        /// Gets the unique model name of the reporting object.
        /// </summary>
        public override string GetReportDisplayName()
        {
            return Resources.ReportNameIncidentLog;
        }
        //################################################################################################

        /// <summary>
        /// Gets if the report should be in landscape mode or not.
        /// </summary>
        public override bool IsLandscape()
        {
            return false;
        }
        //################################################################################################

        /// <summary>
        /// Gets the file name associated with the report.
        /// </summary>
        public string GetReportPath()
        {
            return _reportPath;
        }
        /// <summary>
        /// The file is loaded before the path is stored, so an exception from SetData leaves the
        /// previous path in place.
        /// </summary>
        public void SetReportPath(string filename)
        {
            // If the file does not exist, SetData returns before clearing the case, so the
            // previously loaded case stays while the path is still updated.
            SetData(filename);
            _reportPath = filename;
        }
        /// <summary>
        /// Runs the license check, resolves the full path, then picks a loader by extension; on
        /// success the report name is set from the device model of the loaded case.
        /// </summary>
        private void SetData(string filename)
        {

            //test for license
            RALBEREN.EvmeFen.License.License.RequireMinimumLicense(RALBEREN.EvmeFen.License.LicenseType.TX3);

            //1. check for valid file name
            var fn = Path.GetFullPath(filename);
            // A missing file returns silently rather than throwing.
            if (!File.Exists(fn))
                return;
            //2.Reset the stored case;
            SetCase(null);
            //2. check for an ecg file type, else invalid
            var extension = Path.GetExtension(fn);
            // A file without an extension leaves the case reset to null.
            if (string.IsNullOrEmpty(extension))
                return;
            // Lowercased so the comparison with the native extension constant ignores case.
            extension = extension.ToLower();
            // Native case files are loaded directly into an SDK Case; every other extension goes
            // through the parser factory.
            if (extension == Constants.k_cdf)
            {

                // The case is set before Load so that GetCase() below returns the instance being
                // filled.
                SetCase(new RALBEREN.EvmeFen.SDK.Case());

                //register to the LoadProgress
                GetCase().LoadProgress += ReportProgress;
                // The progress handler is attached only for the length of the load, so later loads
                // do not report through it.
                GetCase().Load(fn, string.Empty);

                //unregister the LoadProgress
                GetCase().LoadProgress -= ReportProgress;
            }
            else // import OTHER file formats
            {
                //build the parser factory
                var factory = new ParserFactory();

                //create a parser of the correct type.
                var parser = factory.CreateParser(fn);

                //test if file is of the correct type
                if (parser.IsRealtimeFile(fn) || !(parser is IDefibParserExtended))
                    throw new NotSupportedException(Resources.ReportThermalRowInvalid);

                // Safe cast because the check above has already thrown for any parser that does
                // not implement IDefibParserExtended.
                var parserExtended = (IDefibParserExtended)parser;

                // Events is given an empty list up front so the parser has a collection to fill
                // through the ref argument.
                ParseResults parseResults = new ParseResults() { Events = new List<IEvent>() };

                //register to the parsing progress
                parserExtended.ParseProgress += ReportProgress;
                // Parse fills parseResults in place; the progress handler is detached again once
                // it returns.
                parserExtended.Parse(fn, ref parseResults);

                //unregister the parsing progress
                parserExtended.ParseProgress -= ReportProgress;

                // Any gender value other than Female or Male, including one the switch does not
                // list, maps to Unknown.
                GenderType genderType = GenderType.Unknown;

                switch (parseResults.Gender)
                {
                    case TwelveLeadGender.Female:
                        genderType = GenderType.Female;
                        break;
                    case TwelveLeadGender.Male:
                        genderType = GenderType.Male;
                        break;
                }

                // Builds the case from the parse results; only the fields copied here are set, so
                // other case data such as the incident comment keeps whatever the new Case starts
                // with.
                SetCase(new RALBEREN.EvmeFen.SDK.Case()
                {
                    DefibConfig = parseResults.DefibConfig,
                    RunNumber = parseResults.RunNumber,
                    Vitals = parseResults.Vitals,
                    Events = parseResults.Events,
                    Patient = new RALBEREN.EvmeFen.SDK.Patient()
                    {
                        LastName = parseResults.LastName,
                        FirstName = parseResults.FirstName,
                        Middle = parseResults.MiddleName,
                        Gender = genderType
                    }
                });
            }

            // The device model's enum description becomes the report name, which later shows in
            // the title and the device-type row.
            SetReportName(RALBEREN.EvmeFen.Parser.EnumUtils.Description(GetCase().DefibConfig.Model, null));
        }
        /// <summary>
        /// The resource name is the root-namespace constant followed directly by the file name, so
        /// callers pass only the file name, for example icon_clock.png.
        /// </summary>
        private Stream GetResourceStream(string resourceName)
        {
            return _assembly.GetManifestResourceStream(Constants.k_ResourcesRootNamespace + resourceName);
        }

        /// <summary>
        /// Gets the default header text for the report.
        /// </summary>
        public override string GetReportTitle()
        {
            // For example, a report name "X" with display name "Incident Log" gives the title "X
            // Incident Log" when no override is set.
            return _defaultHeader ?? $"{GetReportName()} {GetReportDisplayName()}";
        }
        public override void SetReportTitle(string value)
        {
            _defaultHeader = value;
        }
        public override string GetSubject()
        {
            // The default subtitle joins the case-date label and the recorded date from the base
            // class, separated by one space.
            return _headerSubtitle ?? $"{Resources.ReportIncidentLog_CaseDate} {GetRecordedDate()}";
        }
        public override void SetSubjectOverride(string value)
        {
            _headerSubtitle = value;
        }

        //#region Cover Page
        protected override void SetupFooter(Section section)
        {
            // A thin border along the top of the first footer row draws the rule above the footer.
            var border = new Border() { Width = Constants.k_PointExtraThin, Color = _black };

            // The footer is a two-column table of three-inch columns: the left cell is
            // left-aligned and the right cell right-aligned.
            var table = new Table();

            table.AddColumn(Constants.k_Inch3).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch3).Format.Alignment = ParagraphAlignment.Right;

            // An empty row with an exact height of 6 points serves only to carry the top border.
            var row = Add(table, _font4.Clone());
            row.Borders.Top = border; row.HeightRule = RowHeightRule.Exactly; row.Height = 6;
            row = Add(table, _font4.Clone());
            // The left cell of the second row holds the image; the right cell holds the footer
            // text, centred vertically.
            Set(row.Cells[0], "(555) 010-0000", "w:\\ralberen_logo.png");
            row.Cells[1].AddParagraph().AddText(GetFooterText());
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            // The third row carries the "Page N of M" text, built from page and page-count fields
            // that are filled in at render time.
            row = Add(table, _font4.Clone());
            Paragraph p = row.Cells[1].AddParagraph();
            p.AddText(Resources.ReportPage);
            p.AddPageField();
            p.AddText(Resources.ReportOf);
            p.AddNumPagesField();

            // Merging rows 1 and 2 in the left column lets the image span both the footer text row
            // and the page-number row.
            table.Rows[1].Cells[0].MergeDown = 1;
            // Separate clones go to the first-page and primary footers so that each footer gets
            // its own copy of the table.
            section.Footers.FirstPage.Add(table.Clone());
            section.Footers.Primary.Add(table.Clone());
        }
        //#endregion

        //#region All Except Cover Page
        protected override void SetupHeader(Section section)
        {
            //Header Settings
            section.PageSetup.DifferentFirstPageHeaderFooter = true;
            // Because first-page headers are enabled, the title and subtitle appear only on the
            // first page, and the timeline heading table repeats on every following page.
            section.Headers.Primary.Format.Font.Bold = true;

            var p = new Paragraph();
            p.AddFormattedText(GetReportTitle(), _font1.Clone());
            // The at-least line spacing of 36 points gives the 20-point title room; the line break
            // then adds space below it.
            p.Format.LineSpacing = 36;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            p.AddLineBreak();

            var pSubTitle = new Paragraph();
            pSubTitle.AddFormattedText(GetSubject(), _font2.Clone());
            pSubTitle.Format.LineSpacing = 26;
            pSubTitle.Format.LineSpacingRule = LineSpacingRule.AtLeast;

            var border = new Border() { Width = Constants.k_PointThin, Color = _black };
            // The bottom border under the subtitle separates the first-page header from the body.
            pSubTitle.Format.Borders.Bottom = border;

            section.Headers.FirstPage.Add(p);
            section.Headers.FirstPage.Add(pSubTitle);

            var table = new Table();

            // The column widths of 1.5 and 4.5 inches match the timeline table in the body, so the
            // repeated heading lines up with the rows below it.
            table.AddColumn(Constants.k_Inch1_5).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch4_5).Format.Alignment = ParagraphAlignment.Left;
            var row = Add(table, _font3.Clone());
            Set(row.Cells[0], "icon_clock.png", "Activity");
            row.Cells[1].AddParagraph().AddFormattedText(Resources.ReportIncidentLog_TimelineHeader, _font1.Clone());
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;

            section.Headers.Primary.Add(table);
        }
        /// <summary>
        /// Sets the header for the comments section; first-page headers are turned off, so this
        /// primary header, including the comment text, appears on every page of that section.
        /// </summary>
        private void PrintGenericHeader2(Section section)
        {
            //Header Settings
            section.PageSetup.DifferentFirstPageHeaderFooter = false;
            section.Headers.Primary.Format.Font.Bold = true;

            var table = new Table();

            table.AddColumn(Constants.k_Inch1_5).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch4_5).Format.Alignment = ParagraphAlignment.Left;
            var row = Add(table, _font3.Clone());
            Set(row.Cells[0], "icon_comment.png", "Activity");
            row.Cells[1].AddParagraph().AddFormattedText(Resources.ReportIncidentLog_Comments, _font1.Clone());
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;

            row = Add(table, _font5.Clone());

            //Row Settings
            var p = row.Cells[1].AddParagraph();
            // An empty or null incident comment is replaced by the no-comments text.
            p.AddText(string.IsNullOrEmpty(GetCase().Incident.Comment) ? Resources.ReportIncidentLog_NoComments : GetCase().Incident.Comment);
            p.Format.LineSpacing = 36;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;

            section.Headers.Primary.Add(table);
        }
        //#endregion

        protected override void BuildContent(Document document)
        {
            // Progress is reported at fixed steps of 10, 25, 50 and 80, and the finally block
            // always reports 100, even when a step throws.
            try
            {
                // The fonts are rebuilt on every build, so styling from a previous run never
                // carries over.
                _font1 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(20));
                _font2 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(16));
                _font3 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(18));
                _font4 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(10));
                _font5 = new Font(Resources.ReportDefaultFont2, Unit.FromPoint(12));

                _font1.Color = _blue;
                _font1.Bold = true;
                _font3.Color = _blue;
                _font3.Bold = true;
                // The bold variant is cloned after _font5 is rebuilt, so it inherits the 12-point
                // size before bold is added.
                _font5_bold = _font5.Clone();
                _font5_bold.Bold = true;

                _font2.Color = _grey;
                _font4.Italic = true;

                //Page layout
                SetLeftMargin(Unit.FromPoint(24));
                // Margins are stored through the base class; AddSecondSection reads them back so
                // that both sections share the same layout.
                SetRightMargin(Unit.FromPoint(16.5));
                SetHeaderDistance(Unit.FromInch(0.25));
                SetFooterDistance(Unit.FromInch(0.15));
                SetTopMargin(Unit.FromPoint(40));
                SetBottomMargin(Unit.FromPoint(30));

                //Primary Device Detail
                ReportProgress(10);
                // The first section is created by the base class from the document, passed by
                // reference.
                Section section = CreateSection(ref document);
                // An empty paragraph with at-least 26-point spacing adds a gap above the device
                // table.
                Paragraph paragraph = section.AddParagraph();
                paragraph.Format.LineSpacing = 26;
                paragraph.Format.LineSpacingRule = LineSpacingRule.AtLeast;
                Table table = GetDeviceDetailTable();
                // The device table is added as a clone, so the section receives its own copy.
                section.Add(table.Clone());

                //Second table
                ReportProgress(25);
                // A one-row outer table places the patient and case tables side by side as nested
                // tables, 2.0 and 2.5 inches wide.
                Table table2 = new Table();
                table2.AddColumn(Constants.k_Inch2_0).Format.Alignment = ParagraphAlignment.Left;
                table2.AddColumn(Constants.k_Inch2_5).Format.Alignment = ParagraphAlignment.Left;
                var row = table2.AddRow();
                row.Cells[0].Elements.Add(GetPatientTable());
                row.Cells[1].Elements.Add(GetCaseTable());
                section.Add(table2);

                //Initialize timeline information
                ReportProgress(50);
                // The timeline goes at the end of the first section, so long event lists continue
                // onto pages that carry the repeated timeline header.
                section.Add(GetInitialTimelineTable());

                //Initialize incident comments
                ReportProgress(80);
                // The comments go in their own section, which starts on a new page with its own
                // header and footer.
                Section section2 = AddSecondSection(ref document);
                Paragraph paragraph2 = section2.AddParagraph();
                paragraph2.Format.LineSpacing = 26;
                paragraph2.Format.LineSpacingRule = LineSpacingRule.AtLeast;
                section2.Add(GetCommentsTable());
            }
            finally
            {
                ReportProgress(100);
            }
        }

        /// <summary>
        /// Adds a row whose font is set to the given font; callers pass clones so that rows never
        /// share a Font instance.
        /// </summary>
        private Row Add(Table table, Font font)
        {
            Row row = table.AddRow();
            row.Format.Font = font;
            return row;
        }

        /// <summary>
        /// Appends one label-and-value row that uses only the second column: the label in the
        /// regular 12-point font, a space, then the value in bold.
        /// </summary>
        private void Set(Table table, string label, string value)
        {
            Paragraph p = Add(table, _font5.Clone()).Cells[1].AddParagraph();
            p.Format.LineSpacing = 23;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            p.AddText(label);
            p.AddSpace(1);
            p.AddFormattedText(value, _font5_bold.Clone());
        }

        /// <summary>
        /// Row 0 holds the device icon and heading, rows 1 to 4 hold the four detail rows, and row
        /// 5 is an empty spacer.
        /// </summary>
        private Table GetDeviceDetailTable()
        {
            Table table = new Table();
            table.AddColumn(Constants.k_Inch2_0).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch4_5).Format.Alignment = ParagraphAlignment.Left;

            Row row = Add(table, _font3.Clone());
            // The icon file name includes the device model, so each model needs a matching
            // embedded image resource.
            Set(row.Cells[0], $"icon_defibrillator{GetCase().DefibConfig.Model}.png", Constants.k_DefibimageHeight);
            Paragraph p = row.Cells[1].AddParagraph();
            p.Format.LineSpacing = 26;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            p.AddText(Resources.ReportIncidentLog_Device);

            Set(table, Resources.ReportIncidentLog_DeviceType, GetReportName());
            Set(table, Resources.ReportIncidentLog_SerialNumber, GetCase().DefibConfig.SerialNumber);
            Set(table, Resources.ReportIncidentLog_DeviceId, GetCase().DefibConfig.UnitId);
            Set(table, Resources.ReportIncidentLog_SoftwareVersion, GetCase().DefibConfig.Software);

            Add(table, _font1.Clone());
            // MergeDown of 4 lets the icon cell of row 0 cover rows 0 to 4, beside the heading and
            // all four detail rows, but not the spacer.
            table.Rows[0].Cells[0].MergeDown = 4;
            return table;
        }
        /// <summary>
        /// When both the header note and the report suffix are empty, the patient identifier is
        /// used, then the run number, then an empty string; otherwise the two are joined with a
        /// space and a null counts as empty, so a note "A" with no suffix gives "A ".
        /// </summary>
        private string GetPatientReference()
        {
            if (string.IsNullOrEmpty(GetHeaderNote()) && string.IsNullOrEmpty(GetReportSuffix()))
            {
                if (string.IsNullOrEmpty(GetCase().Patient.Identifier))
                    return GetCase().RunNumber ?? string.Empty;

                return GetCase().Patient.Identifier;
            }

            return (GetHeaderNote() ?? string.Empty) + " " + (GetReportSuffix() ?? string.Empty); 
        }
        private Table GetPatientTable()
        {
            var table = new Table();
            table.AddColumn(Constants.k_Inch1_5).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch4_5).Format.Alignment = ParagraphAlignment.Left;

            var row = Add(table, _font3.Clone());
            Set(row.Cells[0], "icon_user.png", "Activity");
            var p = row.Cells[1].AddParagraph();
            p.Format.LineSpacing = 26;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            p.AddText(Resources.ReportIncidentLog_Patient);
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;

            Set(table, Resources.ReportIncidentLog_PatientId, GetPatientReference());
            // For the three models listed, only the patient ID row is shown; every other model
            // also gets name, gender and date of birth.
            switch (GetCase().DefibConfig.Model)
            {
                case DefibType.DfAed:
                case DefibType.DfAutoPulse:
                case DefibType.Thermogel10:
                    break;
                default:
                    // A non-empty report suffix replaces the patient name, and a non-empty report
                    // code replaces the gender.
                    Set(table, Resources.ReportIncidentLog_PatientName, string.IsNullOrEmpty(GetReportSuffix()) ? ValueOrDefault(GetCase().Patient?.Name, Resources.Unknown) : GetReportSuffix());

                    Set(table, Resources.ReportIncidentLog_PatientGender,
                        !string.IsNullOrEmpty(GetReportCode()) ? GetReportCode() : ValueOrDefault(GetCase().Patient?.Gender.ToString(), Resources.Unknown));

                    Set(table, Resources.ReportIncidentLog_PatientDob,
                        string.IsNullOrEmpty(GetCase().Patient?.DateOfBirth) ? Resources.Unknown : GetCase().Patient?.DateOfBirth);
                    break;
            }

            return table;
        }
        /// <summary>
        /// Returns the default for both null and empty values.
        /// </summary>
        private string ValueOrDefault(string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private string GetBSA(string height, string weight)
        {
            double numBsa = 0;
            if (double.TryParse(height, out numBsa))
            {
                return !(numBsa > 0) ? Resources.Unknown : height + " " + weight;
            }
            else
            {
                return Resources.Unknown;
            }
        }
        /// <summary>
        /// Every time in this table is based on the reference time when it is set and on the
        /// recorded time otherwise.
        /// </summary>
        private Table GetCaseTable()
        {
            var table = new Table();
            table.AddColumn(Constants.k_Inch1_5).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch2_5).Format.Alignment = ParagraphAlignment.Left;

            var row = Add(table, _font3.Clone());
            Set(row.Cells[0], "icon_white_file.png", "Activity");
            var p = row.Cells[1].AddParagraph();
            p.Format.LineSpacing = 26;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            p.AddText(Resources.ReportIncidentLog_Case);
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;

            Set(table, Resources.ReportIncidentLog_Date, (GetCase().DefibConfig.ReferenceDateTime ?? GetCase().DefibConfig.Recorded).ToString("d MMM yyyy").TrimEnd('Z'));
            Set(table, Resources.ReportIncidentLog_CaseStartTime, (GetCase().DefibConfig.ReferenceDateTime ?? GetCase().DefibConfig.Recorded).ToString("HH:mm:ss"));
            // The end time is the start plus the case length in seconds; a start of 10:15:00 with
            // a length of 90 gives 10:16:30.
            Set(table, Resources.ReportIncidentLog_CaseEndTime, (GetCase().DefibConfig.ReferenceDateTime ?? GetCase().DefibConfig.Recorded).AddSeconds(GetCase().DefibConfig.Length).ToString("HH:mm:ss"));
            Set(table, Resources.ReportIncidentLog_CaseDuration, GetDuration());
            // Counts only events of the ShockDelivered type; the result is "0" when there are
            // none.
            Set(table, Resources.ReportIncidentLog_CaseShocksDelivered, GetCase().Events.Count(x => x.Type == EventType.ShockDelivered).ToString());

            return table;
        }

        /// <summary>
        /// Splits the case length in seconds into parts joined with unit labels; 3725 seconds gives
        /// hours 1, minutes 2 and seconds 5. Hours use TotalHours, so lengths over a day are not
        /// wrapped.
        /// </summary>
        private string GetDuration()
        {
            TimeSpan span = new TimeSpan(0, 0, GetCase().DefibConfig.Length);
            int wholeHours = (int)span.TotalHours;
            string hours = wholeHours.ToString("");
            // A zero minute count becomes "0" when the hours part is non-empty; the seconds follow
            // the same rule against the minutes.
            string minutes = ((span.Minutes > 0) ? (hours == string.Empty) ? span.Minutes.ToString() : span.Minutes.ToString("") : (hours == string.Empty) ? "" : "0");
            string seconds = ((span.Seconds > 0) ? (minutes == string.Empty) ? span.Seconds.ToString() : span.Seconds.ToString("") : (minutes == string.Empty) ? string.Empty : "0");
            return hours + Resources.ReportIncidentLog_DataTime_Hours + minutes + Resources.ReportIncidentLog_DataTime_Minutes + seconds + Resources.ReportIncidentLog_DataTime_Seconds;
        }

        private Table GetInitialTimelineTable()
        {
            var table = new Table();

            table.AddColumn(Constants.k_Inch1_5).Format.Alignment = ParagraphAlignment.Left;
            table.AddColumn(Constants.k_Inch4_5).Format.Alignment = ParagraphAlignment.Left;

            var row = Add(table, _font3.Clone());
            Set(row.Cells[0], "icon_clock.png", "Activity");
            Paragraph p = row.Cells[1].AddParagraph();
            p.Format.LineSpacing = 26;
            p.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            p.AddText(Resources.ReportIncidentLog_EventTimeline);
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            // Event offsets are added to this base time: an event offset of 00:02:30 from 10:00:00
            // shows as 10:02:30.
            DateTime vitalTime = GetCase().DefibConfig.ReferenceDateTime ?? GetCase().DefibConfig.Recorded;

            // Each event becomes one row with its clock time as the label and the event's ToString
            // text as the bold value.
            if (GetCase().Events != null && ArrayHelpers.HasItems<IEvent>(GetCase().Events))
                foreach (EvmeFen.Parser.IEvent x in GetCase().Events)
                {
                    DateTime timestamp = vitalTime.Add(x.AsTimeSpan);
                    Set(table, $"{timestamp:HH:mm:ss}", x.ToString());
                }
            else
            {
                // When there are no events, a single row with an empty label shows the no-data
                // text.
                Set(table, string.Empty, Resources.ReportIncidentLogNoData);
            }
            return table;
        }

        private void Set(Cell cell, string path, string height)
        {
            // The image is read from the assembly's resources, under the root namespace followed
            // by the file name.
            using (Stream stream = GetResourceStream(path))
            {
                // The whole resource is copied into a byte array, which the image source's
                // delegate returns when the image data is needed.
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                Image image = cell.AddImage(ImageSource.FromBinary(path, () => bytes));
                image.Height = height;
                // With the aspect ratio locked, only the height is set and the width scales from
                // it.
                image.LockAspectRatio = true;
                // The image is positioned against the line and the margin, placed top and right,
                // and wrapped through the surrounding text, so it does not push the cell's other
                // content aside.
                image.RelativeVertical = RelativeVertical.Line;
                image.RelativeHorizontal = RelativeHorizontal.Margin;
                image.Top = ShapePosition.Top;
                image.Left = ShapePosition.Right;
                image.WrapFormat.Style = WrapStyle.Through;
            }
        }

        /// <summary>
        /// Adds a clone of the device detail table to the given section; the document argument is
        /// not read.
        /// </summary>
        private void PrintCoverPageDataDef(Document document, Section section)
        {
            Table table = GetDeviceDetailTable();
            section.Add(table.Clone());
        }

        /// <summary>
        /// This report never produces a summary; the call always throws NotSupportedException.
        /// </summary>
        public override string[] FormatSummary(string h, string r)
        {
            throw new NotSupportedException(Resources.ReportIncidentLog_ImageNotSupportedException);
        }

        /// <summary>
        /// Builds the comments section with the same page setup as the base class applies to the
        /// first section, then attaches the comments header and the shared footer.
        /// </summary>
        private Section AddSecondSection(ref Document document)
        {
            Section section = document.AddSection();
            // IsLandscape always returns false here, so the section is portrait.
            section.PageSetup.Orientation = (IsLandscape()) ? Orientation.Landscape : Orientation.Portrait;
            section.PageSetup.PageFormat = PageFormat.Letter;
            section.PageSetup.LeftMargin = GetLeftMargin();
            section.PageSetup.RightMargin = GetRightMargin();
            // The header distance is added to the top margin so the body starts below the header:
            // 0.25 inch (18 points) plus 40 points gives 58 points. The bottom margin works the
            // same way, with 10.8 plus 30 giving 40.8 points.
            section.PageSetup.TopMargin = (float)GetHeaderDistance() + (float)GetTopMargin();
            section.PageSetup.BottomMargin = (float)GetFooterDistance() + (float)GetBottomMargin();
            section.PageSetup.HeaderDistance = GetHeaderDistance();
            section.PageSetup.FooterDistance = GetFooterDistance();

            PrintGenericHeader2(section);
            SetupFooter(section);
            return section;
        }

        /// <summary>
        /// Builds the sign-off block: labels sit right-aligned in the left column, and a grey
        /// bottom border in the right column forms each signature line.
        /// </summary>
        private Table GetCommentsTable()
        {
            var table = new Table();

            table.AddColumn(Constants.k_Inch2_0).Format.Alignment = ParagraphAlignment.Right;
            table.AddColumn(Constants.k_Inch4_5).Format.Alignment = ParagraphAlignment.Left;

            var row = Add(table, _font5.Clone());
            // The empty paragraph before the label pushes it down so it sits level with the
            // signature line.
            row.Cells[0].AddParagraph();
            row.Cells[0].AddParagraph().AddText(Resources.ReportIncidentLog_PhsicianSignature);

            var border = new Border() { Width = Constants.k_PointThin, Color = _grey };

            // Each cell receives its own clone of the border.
            row.Cells[1].Borders.Bottom = border.Clone();

            row = Add(table, _font5.Clone());
            // This empty row, with at-least line spacing set by the constant, leaves vertical
            // space between the signature and print-name lines.
            row.Format.LineSpacing = Constants.k_Inch0_7;
            row.Format.LineSpacingRule = LineSpacingRule.AtLeast;

            row = Add(table, _font5.Clone());
            row.Cells[0].AddParagraph().AddText(Resources.ReportIncidentLog_PrintName);
            row.Cells[1].Borders.Bottom = border.Clone();

            return table;
        }
    }
}
