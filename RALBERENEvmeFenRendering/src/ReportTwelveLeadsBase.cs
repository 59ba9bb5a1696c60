/*
 * Builds a paged twelve-lead ECG report with MigraDoc. The constructor sets the page layout, and
 * the header and footer overrides write the title, demographics and page numbering. BuildContent
 * goes through TwelveLeads in order. For each reading it writes an optional status line, a
 * three-part metadata table, ACI-TIPI and TPI study text, the lead images from the derived class,
 * an optional measurements table and a disclaimer, with page breaks between readings. Three
 * helpers fill one shared string grid for the metadata table. The columnCount field is reset and
 * then advanced while that table is built, so those calls must keep their order.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// Abstract class for a Twelve Lead report.
    /// </summary>
    internal abstract class ReportTwelveLeadsBase : ReportBuilderBase
    {
        #region Fields

        /// <summary>
        /// Readings to render, read by position in BuildContent; it must hold a collection before
        /// rendering, because BuildContent calls Any() on it directly.
        /// </summary>
        private IEnumerable<IVitalTwl> twelveLeads;
        /// <summary>
        /// Optional trends, paired with readings by index only when both collections have the same
        /// count.
        /// </summary>
        private IEnumerable<ITrend> trends;
        private bool showStatusPages = true;
        /// <summary>
        /// Title override set through SetReportTitle; while it is null, GetReportTitle builds the
        /// title from the report source.
        /// </summary>
        private string reportName;
        private TwelveLeadReportSource reportSource;
        private string deviceModelNumber;
        private string deviceSerialNumber;
        /// <summary>
        /// Running index into GetColumnWidths(), shared between RenderReadingMetadataTable, which
        /// resets it to 0, and RenderTableBody, which advances it by one per added column.
        /// </summary>
        private int columnCount;
        /// <summary>
        /// Font size for the measurements table and its three styles.
        /// </summary>
        private int readingsWithMetadataFontSize = 10;
        /// <summary>
        /// Readings shown in the measurements table; each value is cast to int and used as an index
        /// into VitalTwlEnumNames.ReadingNames and into each lead's Readings array.
        /// </summary>
        private Reading[] printReadings = { Reading.Hr };
        /// <summary>
        /// Leads shown in the measurements table, by default all twelve in order; each value is
        /// cast to int and used as an index into LeadNames and Measurements.Leads.
        /// </summary>
        private TwelveLeadType[] printLeads =
        {
            TwelveLeadType.I, TwelveLeadType.II, TwelveLeadType.III, TwelveLeadType.AVR, TwelveLeadType.AVL,
            TwelveLeadType.AVF, TwelveLeadType.V1, TwelveLeadType.V2, TwelveLeadType.V3, TwelveLeadType.V4, TwelveLeadType.V5, TwelveLeadType.V6
        };
        /// <summary>
        /// Selects the layout of the measurements table: true puts leads across the top and
        /// readings down the side, false puts readings across and leads down.
        /// </summary>
        private bool printReadingsTable = true;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTwelveLeadsBase"/> class.
        /// </summary>
        public ReportTwelveLeadsBase()
        {
            // The license requirement is checked before any page setup is done.
            License.License.RequireMinimumLicense(LicenseType.Community);

            // Sets a page count of 1 and narrow margins: 0.175 inch on the sides and for the
            // header and footer distance, with 0.75 inch on top to leave room for the
            // two-paragraph header.
            SetPageCount(1);
            SetLeftMargin(Unit.FromInch(0.175));
            SetRightMargin(Unit.FromInch(0.175));
            SetHeaderDistance(Unit.FromInch(0.175));
            SetFooterDistance(Unit.FromInch(0.175));
            SetTopMargin(Unit.FromInch(0.75));
            SetBottomMargin(Unit.FromInch(0.25));
        }

        #endregion


        #region Properties

        /// <summary>
        /// Renders the lead images of a reading together with its trend.
        /// </summary>
        /// <param name="document">The MigraDoc document.</param>
        /// <param name="reading">The Ecg reading.</param>
        /// <param name="trend">The trend belonging to the reading, or null.</param>
        protected abstract void AddLeadImages(Document document, IVitalTwl reading, ITrend trend);

        /// <summary>
        /// Gets the name of this type of report for UI reference.
        /// </summary>
        public override string GetReportDisplayName()
        {
            // The display name also becomes the second argument of the generated title in
            // GetReportTitle.
            return Resources.ReportNameTwelveLead;
        }

        /// <summary>
        /// Gets or sets a collection of sources of the vital data to include in the
        /// report.
        /// </summary>
        public IEnumerable<IVitalTwl> TwelveLeads
        {
            // Not null-checked here; BuildContent enumerates this value several times, through
            // Any, Count and ElementAt.
            get { return twelveLeads; }
            set { twelveLeads = value; }
        }


        /// <summary>
        /// Gets or sets a collection of sources of the trending data to include in the
        /// report.
        /// </summary>
        public IEnumerable<ITrend> Trends
        {
            // May be null; BuildContent then passes a null trend to AddLeadImages for every
            // reading.
            get { return trends; }
            set { trends = value; }
        }
        


        /// <summary>
        /// Gets or sets a value indicating whether to show status pages.
        /// </summary>
        public bool ShowStatusPages
        {
            // When false, RenderReadingIndexText writes nothing, so multi-reading reports lose
            // their "n of m" lines.
            get { return showStatusPages; }
            set { showStatusPages = value; }
        }


        /// <summary>
        /// Gets a string version of standard demographic information.
        /// </summary>
        private string PatientStandardDemographicsString
        {
            get
            {
                // Joins the header's name, age and gender with single spaces. Name and age are
                // skipped when absent, and gender is always appended. For example, with no name
                // and no date of birth, only the gender text remains.
                var s = new StringBuilder();

                if (!string.IsNullOrEmpty(GetHeaderData().PatientName))
                {
                    s.Append(GetHeaderData().PatientName);
                    s.Append(' ');
                }

                // The age is written only when a date of birth is present, even though the age
                // itself comes from PatientAge.
                if (GetHeaderData().PatientDOB.HasValue)
                {
                    s.Append(GetHeaderData().PatientAge);
                    s.Append(' ');
                }

                s.Append(GetHeaderData().PatientGender);

                return s.ToString();
            }
        }


        /// <summary>
        /// Gets a string version of other demographic information.
        /// </summary>
        private string PatientOtherDemographicsString
        {
            get
            {
                // Builds the second demographic line from the device serial, patient ID and report
                // owner, in that order. Empty serial or ID values are skipped together with their
                // trailing space, and the owner is always appended.
                var s = new StringBuilder();

                if (!string.IsNullOrEmpty(GetDeviceSerialNumber()))
                {
                    s.Append(GetDeviceSerialNumber());
                    s.Append(' ');
                }

                if (!string.IsNullOrEmpty(GetHeaderData().PatientID))
                {
                    s.Append(GetHeaderData().PatientID);
                    s.Append(' ');
                }

                s.Append(GetReportOwner());

                return s.ToString();
            }
        }


        /// <summary>
        /// Adds a header of the report.
        /// </summary>
        /// <param name="section">The MigraDoc section the header will be part of.</param>
        protected override void SetupHeader(Section section)
        {
            // When a subject override exists, the base header replaces this custom one entirely
            // and none of the styles below are created.
            if (HasSubjectOverride())
            {
                base.SetupHeader(section);
                return;
            }

            // Create style
            var titleStyle = section.Document.Styles.AddStyle(StyleNames.Title, StyleNames.DefaultNormal);
            // The right-aligned tab stop at the full content width pushes whatever follows a tab
            // to the right edge. The acquired-by label and the facility name use it to sit
            // opposite the title and demographics.
            titleStyle.ParagraphFormat.AddTabStop(GetContentWidth(section), TabAlignment.Right);
            titleStyle.ParagraphFormat.Font.Bold = true;
            // This style is referenced by name in the AddFormattedText calls below, so it must be
            // added before they run.
            var subHeaderStyle = section.Document.Styles.AddStyle(StyleNames.HeaderSubTitles, StyleNames.DefaultNormal);
            subHeaderStyle.ParagraphFormat.Font.Bold = true;
            subHeaderStyle.ParagraphFormat.Font.Italic = true;
            subHeaderStyle.ParagraphFormat.Font.Size = 10;
            subHeaderStyle.ParagraphFormat.Font.Color = Colors.Gray;

            section.Headers.Primary.Format.Font.Bold = true;
            // Add header style text to first header paragraph.
            var header = new Paragraph();
            header.Style = StyleNames.Title;
            header.AddText(GetReportTitle());

            // If facility name is specified, add the tab and the acquired-by text.
            if (!string.IsNullOrEmpty(GetHeaderData().OwningTenantName))
            {
                header.AddTab();
                header.AddFormattedText(Resources.ReportTwelveLeadAcquiredBy,
                    StyleNames.HeaderSubTitles);

            }

            // Create secondary header paragraph
            var paragraph = new Paragraph() { Style = StyleNames.Title };
            // The secondary paragraph uses the Title style for its tab stop but drops its size to
            // 10 points.
            paragraph.Format.Font.Size = 10;
            paragraph.AddText(PatientStandardDemographicsString);

            // Add the name of the facility as secondary header text, if one is specified
            if (!string.IsNullOrEmpty(GetHeaderData().OwningTenantName))
            {
                paragraph.AddTab();
                paragraph.AddFormattedText(GetHeaderData().OwningTenantName, StyleNames.HeaderSubTitles);
            }

            // The line break puts the serial, ID and owner line under the standard demographics
            // inside the same paragraph.
            paragraph.AddLineBreak();
            paragraph.AddText(PatientOtherDemographicsString);

            // Put the header texts on the document
            section.Headers.Primary.Add(header);
            section.Headers.Primary.Add(paragraph);
        }


        /// <summary>
        /// Renders the footer of the report.
        /// </summary>
        /// <param name="section">The MigraDoc section the footer will be part of.</param>
        protected override void SetupFooter(Section section)
        {
            // Create a paragraph and set styles, tabstops, and colors
            var footerParagraph = new Paragraph() { Format = { Alignment = ParagraphAlignment.Left, 
                                                                       Font = { Italic = true } } };
            // Two tab stops: one at the left-margin distance and one right-aligned at the content
            // width.
            footerParagraph.Format.AddTabStop(section.PageSetup.LeftMargin);
            footerParagraph.Format.AddTabStop(GetContentWidth(section), TabAlignment.Right);
            // Output current page and number of pages used by this report
            footerParagraph.AddText(Resources.ReportPage);
            footerParagraph.AddPageField();
            footerParagraph.AddText(Resources.ReportOf);
            // The page and total-pages fields are filled in by MigraDoc at render time, so the
            // footer shows "page x of y" on every page.
            footerParagraph.AddNumPagesField();
            // This tab moves the footer text to the next tab stop after the page text.
            footerParagraph.AddTab();
            // Output the date and time that the report is produced
            footerParagraph.AddText(GetFooterText());
            section.Footers.Primary.Add(footerParagraph);
        }
        

        /// <summary>
        /// Renders the title of the report.
        /// </summary>
        /// <returns>The name of the report as listed in the title of the report header.</returns>
        public override string GetReportTitle()
        {
            // An explicit title from SetReportTitle always wins over the generated one.
            if (reportName != null) return reportName;
            // Device and MultiPoint sources put GetReportName() in front of the display name.
            // Every other source uses RenderDeviceModel, which may be null if it was never set.
            if (ReportSource == TwelveLeadReportSource.Device || ReportSource == TwelveLeadReportSource.MultiPoint)
                return string.Format(Resources.ReportTitle, GetReportName(), GetReportDisplayName());
            else
            {
                return string.Format(Resources.ReportTitle, RenderDeviceModel, GetReportDisplayName());
            }
        }

        /// <summary>
        /// Sets the title of the report.
        /// </summary>
        /// <param name="title">The title to use instead of the generated one.</param>
        public override void SetReportTitle(string title)
        {
            // Setting null restores the generated title.
            reportName = title;
        }
        

        /// <summary>
        /// Gets or sets the report source.
        /// </summary>
        public TwelveLeadReportSource ReportSource
        {
            // Decides which name GetReportTitle puts in front of the display name.
            get { return reportSource; }
            set { reportSource = value; }
        }


        /// <summary>
        /// Gets the serial number of the device that took the 12-leads.
        /// </summary>
        public string GetDeviceSerialNumber()
        {
            // Read by PatientOtherDemographicsString for the header; an empty or null value is
            // left out there.
            return deviceSerialNumber;
        }

        public void SetDeviceSerialNumber(string value)
        {
            // Stored as given; null and empty values are both accepted.
            deviceSerialNumber = value;
        }

        /// <summary>
        /// Gets or sets the device model number.
        /// </summary>
        public virtual string RenderDeviceModel
        {
            // Virtual so derived reports can supply the model name that GetReportTitle uses for
            // non-device sources.
            get { return deviceModelNumber; }
            set { deviceModelNumber = value; }
        }

        /// <summary>
        /// Invoked when the document is rendered.
        /// </summary>
        /// <param name="document">The MigraDoc document.</param>
        protected override void BuildContent(Document document)
        {
            // CreateSection is called first so that document.LastSection exists for every
            // paragraph and table added below.
            CreateSection(ref document);

            // With no readings, a single no-data paragraph is the whole body and progress jumps
            // straight to 100.
            if (!TwelveLeads.Any())
            {
                // There were no twelve leads to render.
                document.LastSection.AddParagraph(Resources.ReportTwelveLeadNoData);
            }
            else
            {
                // The sub-header style and its four tab stops (1.15, 2.75, 3.7 and 4.6 inches)
                // must exist before any reading is rendered. The status line, metadata tables and
                // study text all use this style, and the study text uses the tabs to place its
                // paired values.
                var figureStyle = document.Styles.AddStyle(StyleNames.TwelveLeadReportSubHeader, StyleNames.DefaultNormal);
                figureStyle.Font.Size = 10;
                figureStyle.ParagraphFormat.AddTabStop(Unit.FromInch(1.15));
                figureStyle.ParagraphFormat.AddTabStop(Unit.FromInch(2.75)); 
                figureStyle.ParagraphFormat.AddTabStop(Unit.FromInch(3.7));
                figureStyle.ParagraphFormat.AddTabStop(Unit.FromInch(4.6));

                // Each reading takes an equal share of 0 to 100 percent, split into six steps. For
                // 2 readings, offset = 100 / 2 / 6 ≈ 8.33, so reading 1 starts at 50 and reports
                // 58, 66, 75, 83 and 91 after the casts to int.
                int readingCount = TwelveLeads.Count();
                double offset = 100.0 / readingCount / 6.0;
                for (int i = 0; i < readingCount; i++)
                {
                    double percent = 100.0 * i / readingCount;

                    var rdng = TwelveLeads.ElementAt(i);
                    // A trend is passed only when Trends holds exactly one entry per reading. Any
                    // count mismatch gives null for every reading instead of partial pairing.
                    var trd = (Trends != null && Trends.Count() == readingCount) ? Trends.ElementAt(i) : null;

                    // A single reading gets no "n of m" line.
                    if (readingCount > 1)
                        RenderReadingIndexText(document, i, readingCount);

                    percent += offset;
                    ReportProgress((int)percent);
                    RenderReadingMetadataTable(document, rdng);

                    percent += offset;
                    ReportProgress((int)percent);
                    RenderTwelveLeadStudyInformation(document, rdng);

                    percent += offset;
                    ReportProgress((int)percent);
                    AddLeadImages(document, rdng, trd);

                    percent += offset;
                    ReportProgress((int)percent);
                    // The measurements table is skipped when the reading does not ask for it or is
                    // non-interpretive.
                    if (rdng.PrintMeasurements && !rdng.IsNonInterpretive)
                    {
                        // Render Twelve Lead Measurements Table
                        AddFigureMeasurementsTableInMargins(document, rdng);
                    }

                    percent += offset;
                    ReportProgress((int)percent);
                    RenderReadingDisclaimers(document);

                    percent += offset;
                    ReportProgress((int)percent);
                    // No page break follows the last reading, so no blank trailing page is
                    // created.
                    if (i < (readingCount - 1))
                    {
                        document.LastSection.AddPageBreak();
                    }
                }
            }

            // Always ends at 100, whether or not any readings were rendered.
            ReportProgress(100);
        }

        /// <summary>
        /// Renders the text used to inform the user which index the reading being
        /// displayed corresponds to in the queue.
        /// </summary>
        /// <param name="document">MigraDoc document object.</param>
        /// <param name="index">The index of the reading being rendered.</param>
        /// <param name="count">The total number of readings being rendered.</param>
        private void RenderReadingIndexText(Document document, int index, int count)
        {
            if (!ShowStatusPages)
                return;

            var paragraph = document.LastSection.AddParagraph();
            paragraph.Style = StyleNames.TwelveLeadReportSubHeader;
            // The index is zero-based internally and shown one-based, so index 0 of 3 prints as 1
            // of 3.
            paragraph.AddText(string.Format(Resources.ReportTwelveLeadStatus, index + 1, count));
            paragraph.AddLineBreak();
        }



        /// <summary>
        /// Renders the patient, measurement and device metadata table
        /// </summary>
        private void RenderReadingMetadataTable(Document document, IVitalTwl vital)
        {
            // One grid of rows and columns filled by three helpers. Columns 0–1 hold patient and
            // device labels and values, columns 2–3 hold measurement labels and values, and column
            // 4 holds the interpretation lines.
            List<List<string>> tableData = new List<List<string>>();
            RenderTwelveLeadInformation(vital, tableData);
            RenderTwelveLeadMetadata(vital, tableData);
            RenderTwelveLeadDeviceInformation(vital, tableData);

            var metaTable = document.LastSection.AddTable();
            metaTable.Style = StyleNames.TwelveLeadReportSubHeader;
            metaTable.Borders.Width = 1;            
            metaTable.Borders.Visible = false;

            // Resetting the shared cursor is required because RenderTableBody reads widths
            // starting from it. The outer columns sum the widths of the inner pairs 0+1 and 2+3,
            // and use width 4 alone, to match.
            columnCount = 0;
            metaTable.AddColumn(Unit.FromMillimeter(GetColumnWidths()[0] + GetColumnWidths()[1]));   // Information
            metaTable.AddColumn(Unit.FromMillimeter(GetColumnWidths()[2] + GetColumnWidths()[3]));   // Data
            metaTable.AddColumn(Unit.FromMillimeter(GetColumnWidths()[4])); // 12-lead Interpretation

            metaTable.AddRow();

            // Each cell of the single outer row holds its own nested table, so the three column
            // groups can have different row counts and heights.
            Table metaTable0 = metaTable[0, 0].Elements.AddTable();
            Table metaTable1 = metaTable[0, 1].Elements.AddTable();
            Table metaTable2 = metaTable[0, 2].Elements.AddTable();

            // These calls must run in this order. RenderTableBody consumes GetColumnWidths()
            // entries 0–1, then 2–3, then 4 through columnCount.
            RenderTableBody(metaTable0, tableData, 0, 1);
            RenderTableBody(metaTable1, tableData, 2, 3);
            RenderTableBody(metaTable2, tableData, 4, 4);
        }
        /**
             * Render the Twelve Lead Information part of Metadata Table
             */
        private void RenderTwelveLeadInformation(IVitalTwl data, List<List<String>> tableData)
        {
            // Fills rows 0–3 of columns 0–1. Each value comes from a report-level override first
            // (suffix, header note, category, code), then from the patient data, and is
            // uppercased.
            if (data != null && data.PatientInfo != null)
            {
                var patientInfo = data.PatientInfo;
                // Makes sure rows 0–3 exist and every row has columns 0 and 1.
                AllocateTableFrame(tableData, 3, 1);
                tableData[0][0] = Resources.ReportTwelveLeadPatientName;
                String name = null;
                if (!string.IsNullOrEmpty(GetReportSuffix()))
                {
                    name = GetReportSuffix();
                }
                else if (!string.IsNullOrEmpty(patientInfo.Name))
                {
                    name = patientInfo.Name;
                }
                else
                {
                    // The blank placeholder avoids calling ToUpper on null when neither an
                    // override nor a name exists. The patient ID below falls back to the same
                    // resource.
                    name = Resources.ReportTwelveLeadPatientNameBlank;
                }
                tableData[0][1] = name.ToUpper();
                
                tableData[1][0] = Resources.ReportTwelveLeadPatientId;

                String pid = null;
                if (!string.IsNullOrEmpty(GetHeaderNote()))
                {
                    pid = GetHeaderNote();
                }
                else if (!string.IsNullOrEmpty(patientInfo.PatientId))
                {
                    pid = patientInfo.PatientId;
                }
                else
                {
                    pid = Resources.ReportTwelveLeadPatientNameBlank;
                }
                tableData[1][1] = pid.ToUpper();

                tableData[2][0] = Resources.ReportTwelveLeadPatientAge;

                String age = null;
                if (!string.IsNullOrEmpty(GetReportCategory()))
                {
                    age = GetReportCategory();
                }
                else
                {
                    // Without a category override, the age is formatted with the resource culture.
                    age = patientInfo.Age.ToString(Resources.Culture);
                }
                tableData[2][1] = age.ToUpper();

                tableData[3][0] = Resources.ReportTwelveLeadPatientSex;
                String gen = null;
                if (!string.IsNullOrEmpty(GetReportCode()))
                {
                    gen = GetReportCode();
                }
                else
                {
                    // The gender enum is shown through its description text unless a report code
                    // overrides it.
                    gen = EnumUtils.Description(patientInfo.Gender);
                }
                tableData[3][1] = gen.ToUpper();
            }
        }
        

        /**
         * Render the Twelve Lead Metadata part of Metadata Table
         */
        private void RenderTwelveLeadMetadata(IVitalTwl data, List<List<String>> tableData)
        {
            // Fills columns 2–3 with measurement rows starting at row 0, and column 4 with
            // interpretation lines. A reading without a Version gets the heart-rate layout;
            // otherwise it gets the ventricular-rate layout with an extra P-duration row.
            if (data != null && data.PatientData != null)
            {

                var patientData = data.PatientData;

                bool showDemographics = (data.Version == null);
                int row = 0;

                // With row 0 this pads every existing row to columns 0–3 and creates row 0 if the
                // grid is still empty.
                AllocateTableFrame(tableData, row, 3);

                if (showDemographics)
                {
                    tableData[row][2] = Resources.ReportTwelveLeadHeartRate;
                    // Report names containing "1RM-" show InitialHeartRate instead of VentRate. In
                    // both cases -1 marks a missing value and prints as Invalid.
                    if (GetReportName().Contains("1RM-"))
                    {
                        tableData[row][3] = patientData.InitialHeartRate != -1 ? String.Format(Resources.ReportTwelveLeadHeartRateBPM, patientData.InitialHeartRate) : Resources.Invalid;
                    }
                    else
                    {
                        tableData[row][3] = patientData.VentRate != -1 ? String.Format(Resources.ReportTwelveLeadHeartRateBPM, patientData.VentRate) : Resources.Invalid;
                    }
                }
                else
                {
                    tableData[row][2] = Resources.ReportTwelveLeadVentRate;
                    // In the versioned layout the rate is printed as a bare number without the BPM
                    // format.
                    tableData[row][3] = patientData.VentRate != -1 ? patientData.VentRate.ToString(Resources.Culture) : Resources.Invalid;
                }

                if(!data.IsNonInterpretive)
                {
                    // Rows up to 4 are needed for PR, QRS, QT/QTc and axis after row 0. The
                    // versioned layout needs row 5 for its extra P-duration row. The
                    // pre-increments then fill rows 1–4, or 1–5.
                    AllocateTableFrame(tableData, 4, 3);

                    if (!showDemographics)
                    {
                        AllocateTableFrame(tableData, 5, 3);
                        // P duration has no -1 check and is always formatted as a duration.
                        tableData[++row][2] = Resources.ReportTwelveLeadPDuration;
                        tableData[row][3] = String.Format(Resources.ReportTwelveLeadValueDuration, patientData.PDuration);
                    }
                    tableData[++row][2] = Resources.ReportTwelveLeadPrInterval;
                    tableData[row][3] = patientData.PrInterval != -1 ? String.Format(Resources.ReportTwelveLeadValueDuration, patientData.PrInterval) : Resources.Invalid;

                    tableData[++row][2] = Resources.ReportTwelveLeadQrsDuration;
                    tableData[row][3] = patientData.QrsDuration != -1 ? String.Format(Resources.ReportTwelveLeadValueDuration, patientData.QrsDuration) : Resources.Invalid;

                    tableData[++row][2] = Resources.ReportTwelveLeadQtQtc;
                    // Only QtcDuration is checked for -1; when it is valid, both QT and QTc are
                    // printed in one value.
                    tableData[row][3] = patientData.QtcDuration != -1 ? String.Format(
                        Resources.ReportTwelveLeadValueQtQtc, patientData.QtDuration, 
                        patientData.QtcDuration) : Resources.Invalid;

                    tableData[++row][2] = Resources.ReportTwelveLeadPrtAxis;
                    // long.MinValue marks a missing axis. Each of P, R and T falls back to
                    // NotApplicable separately, so one missing axis does not hide the others.
                    tableData[row][3] = String.Format(Resources.ReportTwelveLeadValuePrtAxis,
                        (patientData.PAxis != long.MinValue ? patientData.PAxis.ToString(Resources.Culture) : Resources.NotApplicable),
                        (patientData.RAxis != long.MinValue ? patientData.RAxis.ToString(Resources.Culture) : Resources.NotApplicable),
                        (patientData.TAxis != long.MinValue ? patientData.TAxis.ToString(Resources.Culture) : Resources.NotApplicable));

                    // The analysis text is split on the interpretive delimiter constant, keeping
                    // empty pieces. When PrintAnalysis is false, the empty array leaves column 4
                    // blank.
                    var lines = data.PrintAnalysis ? patientData.Analyses.Split(new string[] { InterpretiveDecodeConstants.INTERPRETIVE_DECODE_MD }, StringSplitOptions.None) : new string[0];

                    // Render Analysis
                    AllocateTableFrame(tableData, lines.Length, 4);
                    for (var i = 0; i < lines.Length; i++)
                    {
                        // Interpretation lines start at row 0 alongside the measurements and are
                        // trimmed of surrounding whitespace.
                        tableData[i][4] = lines[i].Trim();
                    }

                }
            }

        }

        /**
         * Render the device id and recorded date part of Metadata Table
         */
        private void RenderTwelveLeadDeviceInformation(IVitalTwl data, List<List<String>> tableData)
        {
            // Writes rows 4 and 5 of columns 0–1, below the four patient rows written by
            // RenderTwelveLeadInformation.
            if (data != null && data.PatientInfo != null)
            {
                var patientInfo = data.PatientInfo;
                // Ensures rows up to 5 exist and pads every row to at least columns 0 and 1.
                AllocateTableFrame(tableData, 5, 1);
                tableData[4][0] = Resources.ReportTwelveLeadDeviceId;
                tableData[4][1] = patientInfo.DeviceId;
                tableData[5][0] = Resources.ReportTwelveLeadRecorded;
                tableData[5][1] = patientInfo.RecordDate;
            }
        }

        /**
         * Render the Twelve Lead study results.
         */
        private void RenderTwelveLeadStudyInformation(Document document, IVitalTwl vitalTwl)
        {
            // Writes up to three paragraphs in the sub-header style: study inputs, ACI-TIPI
            // results and TPI results. Each is written only when its data is present.
            if (vitalTwl == null)
                return;

            var info = vitalTwl.AciPatientInfo;
            if (info != null)
            {
                Paragraph paragraph = document.LastSection.AddParagraph();
                paragraph.Style = StyleNames.TwelveLeadReportSubHeader;

                // Tabs and line breaks pair the values two per line (age with gender, heart rate
                // with blood pressure, diabetes with hypertension), aligned on the sub-header
                // style's tab stops.
                String content = String.Format(Resources.ReportTwelveLeadStudyAge, info.Age);
                paragraph.AddText(content);
                paragraph.AddTab();

                content = String.Format(Resources.ReportTwelveLeadStudyGender, info.Gender);
                paragraph.AddText(content);
                paragraph.AddLineBreak();

                content = String.Format(Resources.ReportTwelveLeadStudyHeartRate, info.HeartRate);
                paragraph.AddText(content);
                paragraph.AddTab();

                content = String.Format(Resources.ReportTwelveLeadStudyNibp, info.BloodPressureSystolic, info.BloodPressureDiastolic);
                paragraph.AddText(content);
                paragraph.AddLineBreak();

                content = String.Format(Resources.ReportTwelveLeadStudyChestPain, info.ChestPain);
                paragraph.AddText(content);
                paragraph.AddLineBreak();

                content = String.Format(Resources.ReportTwelveLeadStudyTimeSinceOnset, info.MinutesSinceOnset);
                paragraph.AddText(content);
                paragraph.AddLineBreak();

                content = String.Format(Resources.ReportTwelveLeadStudyHistoryOfDiabetes, info.HistoryOfDiabetes);
                paragraph.AddText(content);
                paragraph.AddTab();

                content = String.Format(Resources.ReportTwelveLeadStudyHistoryOfHypertension, info.HistoryOfHypertension);
                paragraph.AddText(content);
                paragraph.AddLineBreak();
            }

            var aciResult = vitalTwl.AciTipiResults;
            if (aciResult != null)
            {
                Paragraph paragraph = document.LastSection.AddParagraph();
                paragraph.Style = StyleNames.TwelveLeadReportSubHeader;
                // The score text is written only when both error codes are zero. Otherwise the
                // else branch lists the recognised error reasons.
                if (aciResult.Error1 == 0 && aciResult.Error2 == 0)
                {
                    string text = String.Format(Resources.ReportTwelveLeadStudyAciTipiScore, aciResult.AciTipiScore);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    string gender = aciResult.GenderMale != 0 ? Resources.ReportTwelveLeadStudyGenderMale : Resources.ReportTwelveLeadStudyGenderFemale;
                    string age = String.Empty;
                    // Age40 is checked before Age50, so when both flags are set the 41–50 text
                    // wins. When neither is set, the age part is an empty string.
                    if (aciResult.Age40 != 0)
                    {
                        age = Resources.ReportTwelveLeadStudyAge41To50;
                    }
                    else if (aciResult.Age50 != 0)
                    {
                        age = Resources.ReportTwelveLeadStudyAge50OrMore;
                    }
                    text = String.Format(Resources.ReportTwelveLeadStudyGenderAndAge, gender, age);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    string complaint;
                    // A zero ChestPain flag means no complaint whatever the primary flag says.
                    // Otherwise the primary flag chooses between primary and secondary.
                    if (aciResult.ChestPain == 0)
                    {
                        complaint = Resources.ReportTwelveLeadStudyComplainNone;
                    }
                    else if (aciResult.ChestPainPrimaryComplaint != 0)
                    {
                        complaint = Resources.ReportTwelveLeadStudyComplaintPrimary;
                    }
                    else
                    {
                        complaint = Resources.ReportTwelveLeadStudyComplaintSecondary;
                    }
                    text = String.Format(Resources.ReportTwelveLeadStudyChestPain, complaint);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    // Collects the findings that are absent, joined with the Or text. For example,
                    // AbnormalQWaves = 0, any ST flag set, and both T-wave flags = 0 gives the
                    // Q-wave text + Or + T-wave text. The combined sentence is printed only if at
                    // least one finding was absent.
                    string disclaimer = String.Empty;
                    if (aciResult.AbnormalQWaves == 0)
                    {
                        disclaimer += Resources.ReportTwelveLeadStudySignificantQWaves;
                    }
                    if (aciResult.StDepression == 0 && aciResult.StElevation == 0)
                    {
                        if (disclaimer != String.Empty)
                        {
                            disclaimer += Resources.ReportTwelveLeadStudyOr;
                        }
                        disclaimer += Resources.ReportTwelveLeadStudyPrimaryStSegment;
                    }
                    if (aciResult.HyperacuteTWaves == 0 && aciResult.InvertedTWaves == 0)
                    {
                        if (disclaimer != String.Empty)
                        {
                            disclaimer += Resources.ReportTwelveLeadStudyOr;
                        }
                        disclaimer += Resources.ReportTwelveLeadStudyTWaves;
                    }
                    if (disclaimer != String.Empty)
                    {
                        // TrimEnd removes trailing whitespace before the collected text is
                        // inserted into the sentence.
                        text = String.Format(Resources.ReportTwelveLeadStudyNoXAbnormalitiesDetected, disclaimer.TrimEnd());
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    // Each nonzero finding flag adds its own line, in this fixed order, after the
                    // absent-findings sentence.
                    if (aciResult.AbnormalQWaves != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyAbnormalQWaves;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.InvertedTWaves != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyInvertedTWaves;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.HyperacuteTWaves != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyHyperacuteTWaves;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.StDepression != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyStDepression;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.StElevation != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyStElevation;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.Lvh != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyLvh;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.Rbbb != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyRbbb;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.Lbbb != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyLbbb;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.Pacemaker != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyPacemaker;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.EarlyRepol != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyEarlyRepol;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    if (aciResult.Pericarditis != 0)
                    {
                        text = Resources.ReportTwelveLeadStudyPericarditis;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();
                    }

                    // The review notice and the probability line are always written whenever a
                    // score was calculated.
                    text = Resources.ReportTwelveLeadStudyMdMustReviewUnconfirmedEcg;
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = string.Format (Resources.ReportTwelveLeadStudyAciTipiProbability, aciResult.PreCode1, aciResult.PreCode5, aciResult.PreCode9);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();
                }
                else
                {
                    List<string> errorList = new List<string>();
                    // Only the listed codes of each error field produce a reason. The two switches
                    // are independent, so both fields can add lines.
                    switch (aciResult.Error1)
                    {
                        case 1:
                            errorList.Add(Resources.ReportTwelveLeadStudyErrorAciTipiPatientUnder18);
                            break;
                        case 2:
                            errorList.Add(Resources.ReportTwelveLeadStudyErrorAciTipiDataNotEntered);
                            break;
                    }

                    switch (aciResult.Error2)
                    {
                        case 1672:
                        case 1673:
                            errorList.Add(Resources.ReportTwelveLeadStudyErrorAciTipiLeadReversedMissingOrSignalArtifacts);
                            break;
                        case 2046:
                            errorList.Add(Resources.ReportTwelveLeadStudyErrorAciTipiAnalysisHalted);
                            break;
                    }

                    // If neither error code is recognised, no reason text is added, and the
                    // paragraph added above stays empty.
                    if (errorList.Count > 0)
                    {
                        String text = Resources.ReportTwelveLeadStudyAciTipiScoreNotCalculatedBecause;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();

                        foreach (String error in errorList)
                        {
                            paragraph.AddText(error);
                            paragraph.AddLineBreak();
                        }
                    }
                }
            }

            var tpiResult = vitalTwl.TpiResults;
            if (tpiResult != null)
            {
                Paragraph paragraph = document.LastSection.AddParagraph();
                paragraph.Style = StyleNames.TwelveLeadReportSubHeader;
                // As with ACI-TIPI, the probability table is written only when both error codes
                // are zero.
                if (tpiResult.Error1 == 0 && tpiResult.Error2 == 0)
                {
                    String text;
                    text = Resources.ReportTwelveLeadStudyTpiProbabilities;
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    // The header line and each outcome line use tabs to line up a label, the value
                    // without thrombolysis and the value with thrombolysis on the sub-header tab
                    // stops.
                    text = Resources.ReportTwelveLeadStudyTpiPredictedOutcomes;
                    paragraph.AddText(text);
                    paragraph.AddTab();

                    text = Resources.ReportTwelveLeadStudyTpiWithout;
                    paragraph.AddText(text);
                    paragraph.AddTab();

                    text = Resources.ReportTwelveLeadStudyTpiWithThrombolysis;
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = Resources.ReportTwelveLeadStudyTpiThirtyDayMortality;
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.TpiThirtyDayMortality);
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.TpiThirtyDayMortalityWithThrombolysis);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = Resources.ReportTwelveLeadStudyTpiOneYearMortality;
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.TpiOneYearMortality);
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.TpiOneYearMortalityWithThrombolysis);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = Resources.ReportTwelveLeadStudyTpi48HourCardiacArrest;
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.Tpi48HourCardiacArrest);
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.Tpi48HourCardiacArrestWithThrombolysis);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    // Intracranial hemorrhage and major bleed each have a single value, with no
                    // without/with pair.
                    text = Resources.ReportTwelveLeadStudyTpiIntracranialHemorrhage;
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.TpiIntracranialHemorrhage);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = Resources.ReportTwelveLeadStudyTpiMajorBleed;
                    paragraph.AddText(text);
                    paragraph.AddTab();
                    text = String.Format(Resources.ReportTwelveLeadStudyTpiValuePercent, tpiResult.TpiMajorBleed);
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = Resources.ReportTwelveLeadStudyTpiNoteContraindications;
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();

                    text = Resources.ReportTwelveLeadStudyTpiNotePreliminary;
                    paragraph.AddText(text);
                    paragraph.AddLineBreak();
                }
                else
                {
                    var msg = new System.Collections.ArrayList();

                    // Only Error1 = 2 is recognised; any other error leaves this paragraph empty.
                    if (tpiResult.Error1 == 2)
                        msg.Add(Resources.ReportTwelveLeadStudyErrorTpiDataNotEntered);

                    if (msg.Count > 0)
                    {
                        var text = Resources.ReportTwelveLeadStudyTpiScoreNotCalculatedBecause;
                        paragraph.AddText(text);
                        paragraph.AddLineBreak();

                        foreach (string line in msg)
                        {
                            paragraph.AddText(line);
                            paragraph.AddLineBreak();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Gets or sets the font size of the rendered report.
        /// </summary>
        public int ReadingsWithMetadataFontSize
        {
            // Applied to the measurements table font and its three styles each time that table is
            // built.
            get { return readingsWithMetadataFontSize; }
            set { readingsWithMetadataFontSize = value; }
        }

        /// <summary>
        /// Gets or sets the reading(s) to include in the table printed below the ecg.
        /// </summary>
        public Reading[] PrintReadings
        {
            // Setting an empty array leaves the measurements table with only its header row or
            // header column.
            get { return printReadings; }
            set { printReadings = value; }
        }


        /// <summary>
        /// Gets or sets the lead(s) to include in the table printed below the ecg.
        /// </summary>
        public TwelveLeadType[] PrintLeads
        {
            // The order of this array sets the order of the lead columns or rows in the
            // measurements table.
            get { return printLeads; }
            set { printLeads = value; }
        }

        /// <summary>
        /// Gets or sets whether there should be a table of the printed readings.
        /// </summary>
        public bool PrintReadingsTable
        {
            // Chooses between the two layouts in AddFigureMeasurementsTableInMargins; the default
            // true puts leads across the top.
            get { return printReadingsTable; }
            set { printReadingsTable = value; }
        }

        #endregion

        #region Render Methods
        /// <summary>
        /// An empty paragraph serves as a spacer before the disclaimer. The disclaimer uses the
        /// default style rather than the sub-header style, so it keeps the base font size.
        /// </summary>
        private void RenderReadingDisclaimers(Document document)
        {
            document.LastSection.AddParagraph(string.Empty);

            var disclaimer = document.LastSection.AddParagraph();
            disclaimer.Style = StyleNames.DefaultNormal;
            disclaimer.AddText(Resources.TwelveLeadPulseCalibrationDisclaimer);
        }
        /// <summary>
        /// Renders a range of columns of the table data into the table.
        /// </summary>
        /// <param name="table">The table to fill.</param>
        /// <param name="tableData">The rows of the table data.</param>
        /// <param name="startIndex">The index within the table to begin.</param>
        /// <param name="endIndex">The last index within the table to be included on one row. </param>
        private void RenderTableBody(Table table, IEnumerable<List<string>> tableData, int startIndex, int endIndex)
        {
            // Copies the grid's columns startIndex through endIndex into this nested table. It
            // adds one row for every grid row, even rows whose cells in this range are all empty.
            table.Style = StyleNames.TwelveLeadReportSubHeader;
            table.Borders.Width = 1;
            table.LeftPadding = 0;
            table.Borders.Visible = false;

            for (int j = startIndex; j <= endIndex; j++)
            {
                // Each added column consumes the next width through the shared columnCount cursor.
                // For the range 2–3 after 0–1 has run, this reads widths 2 and 3.
                table.AddColumn(Unit.FromMillimeter(GetColumnWidths()[columnCount++]));
            }
            foreach (IList<String> items in tableData)
            {
                Row row = table.AddRow();
                for (int j = startIndex; j <= endIndex; j++)
                {
                    Cell cell = row.Cells[j - startIndex];
                    // Short rows and null entries both become empty cells, so rows of uneven
                    // length render without index errors.
                    String content = items.Count > j ? (items[j] != null ? items[j] : String.Empty) : String.Empty;
                    cell.AddParagraph(content);
                }
            }
        }

        /// <summary>
        /// Render the Twelve Lead Measurements
        /// </summary>
        /// <param name="document">The target document.</param>
        /// <param name="reading">The Ecg reading.</param>
        private void AddFigureMeasurementsTableInMargins(Document document, IVitalTwl reading)
        {
            // Nothing is written without measurement data, not even the spacer paragraph.
            if (reading == null || reading.Measurements == null)
                return;

            // The spacer paragraph is added only under the default culture.
            if (UsesDefaultCulture())
                document.LastSection.AddParagraph(string.Empty);

            var table = document.LastSection.AddTable();
            table.Borders.Visible = false;
            table.Format.Alignment = ParagraphAlignment.Center;
            table.Format.Font.Size = readingsWithMetadataFontSize;

            int j;
            // The column count comes from the number of known reading names plus one label column.
            // The width divides the content width by one more than that. For example, with 5
            // reading names there are 6 columns, each value column gets one-seventh of the width,
            // and the label column keeps its default width.
            int read = VitalTwlEnumNames.ReadingNames.Length;
            int cols = read + 1;
            float printableWidth = (float)GetContentWidth(document.LastSection) / (cols + 1);

            // The three styles are created before the columns and rows that refer to them by name.
            var leadHeaderStyle = document.Styles.AddStyle(StyleNames.TwelveLeadReportLeadHeader, StyleNames.DefaultNormal);
            leadHeaderStyle.Font.Bold = true;
            leadHeaderStyle.Font.Size = readingsWithMetadataFontSize;
            leadHeaderStyle.ParagraphFormat.Alignment = ParagraphAlignment.Right;

            var readingHeaderStyle = document.Styles.AddStyle(StyleNames.TwelveLeadReportReadingHeader, StyleNames.DefaultNormal);
            readingHeaderStyle.Font.Bold = true;
            readingHeaderStyle.Font.Size = readingsWithMetadataFontSize;
            readingHeaderStyle.ParagraphFormat.Alignment = ParagraphAlignment.Center;

            var valueLocationStyle = document.Styles.AddStyle(StyleNames.TwelveLeadReportValueOrLocation, StyleNames.DefaultNormal);
            valueLocationStyle.Font.Bold = false;
            valueLocationStyle.Font.Size = readingsWithMetadataFontSize;
            valueLocationStyle.ParagraphFormat.Alignment = ParagraphAlignment.Right;

            var column = table.AddColumn();
            column.Style = StyleNames.TwelveLeadReportReadingHeader;
            for (j = 0; j < read; j++)
            {
                var selectedColumn = table.AddColumn();
                selectedColumn.Width = printableWidth;
                selectedColumn.Style = StyleNames.TwelveLeadReportValueOrLocation;
            }

            // In this layout the header row lists the selected leads after an empty corner cell.
            // Each following row starts with a reading name, and its cells hold that reading for
            // each lead.
            if (printReadingsTable)
            {
                var secondRow = table.AddRow();
                secondRow.VerticalAlignment = VerticalAlignment.Top;
                secondRow.Style = StyleNames.TwelveLeadReportLeadHeader;

                int start = 0;
                secondRow.Cells[start++].AddParagraph(string.Empty);

                foreach (var lead in printLeads)
                {
                    secondRow.Cells[start++].AddParagraph(VitalTwlEnumNames.LeadNames[(int)lead]);
                }

                foreach (var printReading in printReadings)
                {
                    int readingIndex = (int)printReading;

                    var firstRow = table.AddRow();

                    int firstRowNumber = 0;
                    firstRow.Cells[firstRowNumber++].AddParagraph(VitalTwlEnumNames.ReadingNames[readingIndex]);

                    // Raw values are divided by 100 before printing, so a stored 7250 prints as
                    // 72.5 in the resource culture.
                    foreach (var value in printLeads.Select(lead => reading.Measurements.Leads[(int)lead].Readings[readingIndex]).Select(raw => raw / 100.0))
                    {
                        firstRow.Cells[firstRowNumber++].AddParagraph(value.ToString(Resources.Culture));
                    }
                }
            }
            else
            {
                // In this layout the header row lists the reading names, and each following row is
                // one lead. Here the values are printed as stored, without the division by 100.
                var firstRow = table.AddRow();
                firstRow.VerticalAlignment = VerticalAlignment.Top;
                firstRow.Style = StyleNames.TwelveLeadReportLeadHeader;

                int firstRowNumber = 0;
                firstRow.Cells[firstRowNumber++].AddParagraph(string.Empty);

                foreach (var i in printReadings)
                {
                    firstRow.Cells[firstRowNumber++].AddParagraph(VitalTwlEnumNames.ReadingNames[(int)i]);
                }

                foreach (var lead in printLeads)
                {
                    var secondRow = table.AddRow();

                    int secondRowNumber = 0;
                    secondRow.Cells[secondRowNumber++].AddParagraph(VitalTwlEnumNames.LeadNames[(int)lead]);

                    foreach (var i in printReadings)
                    {
                        secondRow.Cells[secondRowNumber++].AddParagraph(reading.Measurements.Leads[(int)lead].Readings[(int)i].ToString(Resources.Culture));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Ensures the table data has at least the given rows and columns.
        /// </summary>
        /// <param name="tableData">The table.</param>
        /// <param name="row">The last row index that must exist.</param>
        /// <param name="columns">The last column index that must exist in every row.</param>
        private static void AllocateTableFrame(List<List<String>> tableData, int row, int columns)
        {
            // Appends empty rows until index row exists. For example, an empty grid with row = 3
            // gets four rows.
            while (tableData.Count <= row)
            {
                tableData.Add(new List<String>());
            }

            // Pads every row, including rows created earlier, with empty strings until index
            // columns exists. Existing content is never removed or shortened.
            foreach(List<String> data in tableData)
            {
                while (data.Count <= columns)
                {
                    data.Add(String.Empty);
                }
            }

        }
    }
}
