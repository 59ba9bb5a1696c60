using System;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Rendering;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.SDK;
using RALBEREN.EvmeFen.Utils;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;

/// <summary>
///     This is the report when the admin exports the discloureds for the call to print/pdf.
/// </summary>
internal sealed class HipaaDisclosureReport : ReportBuilderBase
{
    #region Consts

    /// <summary>
    ///     This is the default border color.
    /// </summary>
    // MigraDocCore's Color.Parse reads 0xAARRGGBB, not #RRGGBB.
    private readonly Color m_HeaderBlue = Color.Parse("0xFF0063B0");

    /// <summary>
    ///     This is the brigher blue.
    /// </summary>
    private readonly Color m_HeaderBlue2 = Color.Parse("0xFF00B5E2");

    /// <summary>
    ///     This is the default header blue color.
    /// </summary>
    private readonly Color m_HeaderBlue3 = Color.Parse("0xFF003F75");

    /// <summary>
    ///     This is the lighter blue font color.
    /// </summary>
    private readonly Color m_HeaderBlue4 = Color.Parse("0xFF33CCFF");

    /// <summary>
    ///     The default header font that overrides the constructor.
    /// </summary>
    private Font m_HeaderBlue_Font = new Font(Resources.ReportDefaultFont2, 20);

    /// <summary>
    ///     The default font for the date on the first page.
    /// </summary>
    private Font m_HeaderBlue_FontBlue4 = new Font(Resources.ReportDefaultFont2, 16);

    /// <summary>
    ///     The default font highlighted blue is this font.
    /// </summary>
    private Font m_HeaderBlue_FontHighlight = new Font(Resources.ReportDefaultFont2, 18);

    /// <summary>
    ///     This is the default small font for the footer.
    /// </summary>
    private Font m_HeaderBlue_FontSmall = new Font(Resources.ReportDefaultFont2, 10);

    /// <summary>
    ///     This is the defailt font for the header.
    /// </summary>
    private Font m_HeaderBlue_FontSmall2 = new Font(Resources.ReportDefaultFont2, 12);

    /// <summary>
    ///     This is the resource assembly.
    /// </summary>
    private readonly System.Reflection.Assembly m_ResourceAssembly = typeof(HipaaDisclosureReport).Assembly;

    /// <summary>
    ///     This is the Unicode Soft Hyphen mainly for the PDF.
    /// </summary>
    private readonly char m_UnicodeSoftHyphen = '\xAD';

    #endregion

    /// <summary>
    ///     This is the patient of the incident.
    /// </summary>
    private IPatient m_Patient;

    /// <summary>
    ///     This is the hipaa disclosures.
    /// </summary>
    private IHipaaEvents m_HipaaEvents;

    /// <summary>
    ///     This is the defibrillator configuration file.
    /// </summary>
    private IDefibConfig m_DefibConfig;

    /// <summary>
    ///     This is the footer text of the report.
    /// </summary>
    private string m_FooterText;

    /// <summary>
    ///     This is the header text of the report.
    /// </summary>
    private string m_HeaderText;

    /// <summary>
    /// Assigned only in ConfigureStyles. It is the bold 12pt font for the column-label rows.
    /// </summary>
    private Font m_HeaderBlue_BoldSmall2;

    /// <summary>
    /// Assigned only in ConfigureStyles. It is cloned for each underline under a disclosure row.
    /// </summary>
    private Border m_LineBlue;

    /// <summary>
    /// The last path given to SetSourcePath, recorded even when no file was loaded from it.
    /// </summary>
    private string m_OutputPath;

    /// <summary>
    ///     Gets the patient.
    /// </summary>
    public IPatient GetPatient()
    {
        return m_Patient;
    }

    /// <summary>
    ///     Sets the patient.
    /// </summary>
    public void SetPatient(IPatient value)
    {
        m_Patient = value;
    }

    /// <summary>
    ///     Gets the hipaa disclosures.
    /// </summary>
    public IHipaaEvents GetHipaaEvents()
    {
        return m_HipaaEvents;
    }

    /// <summary>
    ///     Sets the hipaa disclosures.
    /// </summary>
    public void SetHipaaEvents(IHipaaEvents value)
    {
        m_HipaaEvents = value;
    }

    /// <summary>
    ///     Gets the defibrillator configuration file.
    /// </summary>
    public IDefibConfig GetDefibConfig()
    {
        return m_DefibConfig;
    }

    /// <summary>
    ///     Sets the defibrillator configuration file.
    /// </summary>
    public void SetDefibConfig(IDefibConfig value)
    {
        m_DefibConfig = value;
    }

    /// <summary>
    ///     This is the name of the report.
    /// </summary>
    public override string GetReportName()
    {
        return Resources.ReportNameHipaaDisclosure;
    }

    /// <summary>
    ///     Gets whether the report is landscape.
    /// </summary>
    public override bool IsLandscape()
    {
        return false;
    }

    /// <summary>
    ///     Gets the output file path.
    /// </summary>
    public string GetSourcePath()
    {
        return m_OutputPath;
    }

    /// <summary>
    ///     Sets the output file path.
    /// </summary>
    public void SetSourcePath(string value)
    {
        // SetPath runs first so that if it throws (license or unsupported extension), m_OutputPath
        // keeps its old value.
        SetPath(value);
        m_OutputPath = value;
    }

    private void SetPath(string path)
    {
        // The license check runs before the path is even resolved, so an insufficient license
        // fails for missing files as well as real ones.
        License.RequireMinimumLicense(LicenseType.OPDMS);
        var filePath = Path.GetFullPath(path);
        // A missing file returns quietly and keeps whatever patient, events and config were set
        // before. SetSourcePath still records the path in that case.
        if (!File.Exists(filePath)) return;
        var extension = Path.GetExtension(filePath);
        // A path with no extension loads nothing and throws nothing. Any other extension than .cdc
        // throws. The ToLower makes ".CDC" match as well.
        if (!string.IsNullOrEmpty(extension))
        {
            extension = extension.ToLower();
            if (extension == ".cdc")
            {
                var caseFile = new Case();
                caseFile.Load(filePath, null);
                SetPatient(caseFile.Patient);
                SetHipaaEvents(caseFile.HipaaEvents);
                SetDefibConfig(caseFile.DefibConfig);
            }
            else
                throw new NotSupportedException("The file '" + extension + "' is not supported.");
        }
    }

    /// <summary>
    ///     Gets the resource stream.
    /// </summary>
    /// <param name="rcource"></param>
    /// <returns></returns>
    private Stream GetResourceStream(string rcource)
    {
        // Resource names are looked up under the "Report.Images." prefix in this assembly.
        return m_ResourceAssembly.GetManifestResourceStream("Report.Images." + rcource);
    }

    /// <summary>
    ///     Gets the header text of the report.
    /// </summary>
    public override string GetReportTitle()
    {
        // Only null falls back to the report name. A title set to an empty string is kept as
        // empty.
        return m_HeaderText ?? GetReportName();
    }

    /// <summary>
    ///     Sets the header text of the report.
    /// </summary>
    public override void SetReportTitle(string value)
    {
        m_HeaderText = value;
    }

    /// <summary>
    ///     Gets the footer text of the report.
    /// </summary>
    public override string GetSubject()
    {
        // Only null falls back to the case date line. An empty override is kept.
        return m_FooterText ?? Resources.ReportIncidentLog_CaseDate + ": " + GetRecordedDate();
    }

    /// <summary>
    ///     Sets the footer text of the report.
    /// </summary>
    public override void SetSubjectOverride(string value)
    {
        m_FooterText = value;
    }

    /// <summary>
    ///     Configures the footer.
    /// </summary>
    /// <param name="section"></param>
    protected override void SetupFooter(Section section)
    {
        var lineBlue = new Border
        {
            Width = 2,
            Color = m_HeaderBlue
        };
        var table = new Table();
        table.AddColumn(400).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(150).Format.Alignment = ParagraphAlignment.Right;
        // This first row is only 6pt high and has a top border, so it draws the rule above the
        // footer text.
        var row = AddRow(table, m_HeaderBlue_FontSmall.Clone());
        row.Borders.Top = lineBlue;
        row.HeightRule = RowHeightRule.Exactly;
        row.Height = 6;
        row = AddRow(table, m_HeaderBlue_FontSmall.Clone());
        row.Cells[0].AddParagraph().AddText(GetSubject());
        row.Cells[0].AddParagraph().AddText("Copyright © 2007-2021 RALBEREN Medical Corporation, All Rights Reserved");
        row.Cells[1].AddParagraph().AddText(GetFooterText());
        row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
        row = AddRow(table, m_HeaderBlue_FontSmall.Clone());
        var paragraph = row.Cells[1].AddParagraph();
        paragraph.AddText(Resources.ReportPage);
        paragraph.AddPageField();
        paragraph.AddText(Resources.ReportOf);
        paragraph.AddNumPagesField();
        // This merge must come after the third row exists. It makes the text cell of row
        // 1 span the page-number row below it.
        table.Rows[1].Cells[0].MergeDown = 1;

        // The two footers each get their own clone because a MigraDoc element can belong to only
        // one parent. The first page and every other page show the same footer.
        section.Footers.FirstPage.Add(table.Clone());
        section.Footers.Primary.Add(table.Clone());
    }

    /// <summary>
    ///     Configures the header.
    /// </summary>
    /// <param name="section"></param>
    protected override void SetupHeader(Section section)
    {
        // With a separate first page, the first page gets the large title and subject block, and
        // later pages get the compact table below with the column labels repeated.
        section.PageSetup.DifferentFirstPageHeaderFooter = true;
        section.Headers.Primary.Format.Font.Bold = true;
        // Page Header
        var paragraph = new Paragraph();
        paragraph.AddFormattedText(GetReportTitle(), m_HeaderBlue_Font.Clone());
        // AtLeast spacing of 36pt lets a larger title grow the line, but never shrinks it below
        // two lines of 18pt.
        paragraph.Format.LineSpacing = Unit.FromPoint(18 * 2);
        paragraph.Format.LineSpacingRule = LineSpacingRule.AtLeast;
        paragraph.AddLineBreak();
        var paragraph2 = new Paragraph();
        paragraph2.AddFormattedText(GetSubject(), m_HeaderBlue_FontBlue4.Clone());
        paragraph2.Format.LineSpacing = Unit.FromPoint(13 * 2);
        paragraph2.Format.LineSpacingRule = LineSpacingRule.AtLeast;
        var line = new Border
        {
            Width = 1,
            Color = m_HeaderBlue
        };
        paragraph2.Format.Borders.Bottom = line;

        section.Headers.FirstPage.Add(paragraph);
        section.Headers.FirstPage.Add(paragraph2);

        // Secondary header. Will show up on other pages with just the title
        var table = new Table();
        table.AddColumn(140).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(80).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(110).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(165).Format.Alignment = ParagraphAlignment.Left;
        var secondaryHeadingRow = AddRow(table, m_HeaderBlue_FontHighlight.Clone());
        table.Rows.VerticalAlignment = VerticalAlignment.Center;
        AddImage(secondaryHeadingRow.Cells[0], Resources.ReportName_FieldDisplayName, Resources.ReportName);
        secondaryHeadingRow.Cells[1].AddParagraph().AddFormattedText(Resources.ReportHipaaDisclosure_PrimaryHeader, m_HeaderBlue_Font.Clone());
        secondaryHeadingRow.Cells[1].VerticalAlignment = VerticalAlignment.Center;
        secondaryHeadingRow.Cells[1].MergeRight = 2;
        // These labels use the same four column widths as RenderHipaaSummaryTableContents
        // (140/80/110/165), so the repeated header lines up with the data rows.
        // m_HeaderBlue_BoldSmall2 is only assigned in ConfigureStyles.
        AddDataRow(table, Resources.ReportHipaaDisclosure_Date, Resources.ReportHipaaDisclosure_User, Resources.ReportHipaaDisclosure_Detail, m_HeaderBlue_BoldSmall2, 3, false);

        section.Headers.Primary.Add(table);
    }

    /// <summary>
    ///     Does the actual rendering of markup.
    /// </summary>
    /// <param name="document"></param>
    protected override void BuildContent(MigraDocCore.DocumentObjectModel.Document document)
    {
        try
        {
            // ConfigureStyles must run first. It rebuilds the fonts, the bold font and m_LineBlue
            // that every later row uses, and it sets the margins.
            ConfigureStyles();

            ReportProgress(10);
            var section = CreateSection(ref document);
            var patRow = section.AddParagraph();
            patRow.Format.LineSpacing = Unit.FromPoint(12);
            patRow.Format.LineSpacingRule = LineSpacingRule.AtLeast;
            section.Add(RenderPatientAndRescuerInfoParts());
            ReportProgress(30);
            section.Add(RenderHipaaSummaryTableContents());
            ReportProgress(70);
        }
        finally
        {
            // Progress always reaches 100, even when building throws. The exception still
            // propagates.
            ReportProgress(100);
        }
    }

    /// <summary>
    ///     Sets the text row contents.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="font"></param>
    /// <returns></returns>
    private Row AddRow(Table table, Font font)
    {
        var tr = table.AddRow();
        tr.Format.Font = font;
        return tr;
    }

    /// <summary>
    ///     This will add a row with the label and the value in the second column.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="label"></param>
    /// <param name="value"></param>
    private void SetTextRowContents(Table table, string label, string value)
    {
        var row = AddRow(table, m_HeaderBlue_FontSmall2.Clone());
        var paragraph = row.Cells[1].AddParagraph();
        paragraph.Format.LineSpacing = Unit.FromPoint(11.5 * 2);
        paragraph.Format.LineSpacingRule = LineSpacingRule.AtLeast;
        paragraph.AddText(label);
        paragraph.AddSpace(1);
        paragraph.AddText(value);
    }

    /// <summary>
    ///     Adds a data row to the report.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="date"></param>
    /// <param name="rescuerId"></param>
    /// <param name="details"></param>
    /// <param name="font"></param>
    /// <param name="topPadding"></param>
    private void AddDataRow(Table table, string date, string rescuerId, string details, Font font, int topPadding, bool borders)
    {
        var row = AddRow(table, font.Clone());
        row.Cells[1].AddParagraph(date);
        row.Cells[2].AddParagraph(GetUnicodeFormattedString(rescuerId));
        row.Cells[3].AddParagraph(GetUnicodeFormattedString(details));
        row.VerticalAlignment = VerticalAlignment.Bottom;
        row.TopPadding = topPadding;

        if (borders)
        {
            var i = 1;
            // Only columns 1 to 3 get the underline. Column 0 is the image column and stays
            // unbordered.
            while (i < 4)
            {
                row.Cells[i++].Borders.Bottom = m_LineBlue.Clone();
            }
        }
    }

    /// <summary>
    ///     This update the string.
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private string GetUnicodeFormattedString(string text)
    {
        // Each underscore and en dash becomes a soft hyphen, so a long user name or detail can
        // break there instead of overflowing the narrow column. For example "john_doe" becomes
        // "john" + U+00AD + "doe". The text must not be null, because Select on a null string
        // throws ArgumentNullException.
        return string.Concat(text.Select(t => t == '_' || t == '–' ? m_UnicodeSoftHyphen.ToString() : t.ToString()));
    }

    /// <summary>
    ///     Gets the patient identifier.
    /// </summary>
    /// <returns></returns>
    private string GetPatientIdentifier()
    {
        if (string.IsNullOrEmpty(GetHeaderNote()) && string.IsNullOrEmpty(GetReportSuffix()))
        {
            // When both the header note and the last name are empty, the patient's Identifier is
            // used. If the Identifier is empty too, the result is an empty string.
            return string.IsNullOrEmpty(GetPatient()?.Identifier) ? GetReportSuffix() ?? string.Empty : GetPatient().Identifier;
        }

        // Otherwise both are joined with a space, even when one is missing. For example, a note
        // "A" and no last name give "A ".
        return (GetHeaderNote() ?? string.Empty) + " " + (GetReportSuffix() ?? string.Empty);
    }

    /// <summary>
    ///     Sets the patient and rescuer information report section part.
    /// </summary>
    /// <returns></returns>
    private Table RenderPatientAndRescuerInfoParts()
    {
        // second header lines
        var table = new Table();
        table.AddColumn(140).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(435).Format.Alignment = ParagraphAlignment.Left;

        var healthProviderSection = AddRow(table, m_HeaderBlue_FontHighlight.Clone());
        AddImage(healthProviderSection.Cells[0], Resources.ReportIncidentLog_FieldDisplayName, Resources.ReportIncidentLog);
        var patientSection = healthProviderSection.Cells[1].AddParagraph();
        patientSection.Format.LineSpacing = Unit.FromPoint(13 * 2);
        patientSection.Format.LineSpacingRule = LineSpacingRule.AtLeast;
        patientSection.AddText(Resources.ReportIncidentLog_Patient);
        healthProviderSection.Cells[1].VerticalAlignment = VerticalAlignment.Center;

        SetTextRowContents(table, Resources.ReportIncidentLog_PatientId, GetPatientIdentifier());
        // A non-empty report suffix replaces the patient's name. GetReportCode does the same for
        // gender on the next line.
        SetTextRowContents(table, Resources.ReportIncidentLog_PatientName, string.IsNullOrEmpty(GetReportSuffix()) ? Value(GetPatient()?.Name, Resources.Unknown) : GetReportSuffix());
        SetTextRowContents(table, Resources.ReportIncidentLog_PatientGender, string.IsNullOrEmpty(GetReportCode()) ? Value(GetPatient()?.Gender.ToString(), Resources.Unknown) : GetReportCode());
        SetTextRowContents(table, Resources.ReportIncidentLog_PatientDob, string.IsNullOrEmpty(GetPatient()?.DateOfBirth) ? Resources.Unknown : GetPatient()?.DateOfBirth);
        // CheckZero shows the value only when it parses as a number greater than zero. For example
        // "72.5" with its unit gives "72.5 " + unit, while "0", "-1" or "abc" give Unknown.
        // Parsing follows the current culture.
        SetTextRowContents(table, Resources.ReportIncidentLog_PatientWeight, string.IsNullOrEmpty(GetPatient()?.Weight) ? Resources.Unknown : CheckZero(GetPatient()?.Weight, GetPatient()?.WeightUnits.ToString()));
        SetTextRowContents(table, Resources.ReportIncidentLog_PatientHeight, string.IsNullOrEmpty(GetPatient()?.Height) ? Resources.Unknown : CheckZero(GetPatient()?.Height, GetPatient()?.HeightUnits.ToString()));
        // This empty row in the large font adds space before the disclosure table.
        AddRow(table, m_HeaderBlue_Font.Clone());
        return table;
    }

    private string Value(string value, string defaultValue)
    {
        return !string.IsNullOrEmpty(value) ? value : defaultValue;
    }

    /// <summary>
    /// Returns the value followed by the unit only for a positive number. Any other input returns
    /// Resources.Unknown.
    /// </summary>
    private string CheckZero(string value, string unit)
    {
        double result = 0;
        if (double.TryParse(value, out result))
        {
            if (result > 0)
            {
                return value + " " + unit;
            }

            return Resources.Unknown;
        }

        return Resources.Unknown;
    }

    /// <summary>
    ///     Sets the patient and rescuer information report section part.
    /// </summary>
    /// <returns></returns>
    private Table RenderHipaaSummaryTableContents()
    {
        // second header lines
        var table = new Table();
        table.AddColumn(140).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(80).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(110).Format.Alignment = ParagraphAlignment.Left;
        table.AddColumn(165).Format.Alignment = ParagraphAlignment.Left;

        var healthProviderSection = AddRow(table, m_HeaderBlue_FontHighlight.Clone());
        AddImage(healthProviderSection.Cells[0], Resources.ReportIncidentLog_FieldDisplayName, Resources.ReportIncidentLog);
        var notesSection = healthProviderSection.Cells[1].AddParagraph(Resources.ReportHipaaDisclosure_HipaaNotes);
        notesSection.Format.LineSpacing = Unit.FromPoint(13 * 2);
        notesSection.Format.LineSpacingRule = LineSpacingRule.AtLeast;
        healthProviderSection.Cells[1].VerticalAlignment = VerticalAlignment.Center;
        healthProviderSection.Cells[1].MergeRight = 2;
        // With null events or an empty item list, a single centered no-data row replaces the
        // column labels and the rows.
        if (GetHipaaEvents() != null && ArrayHelpers.HasItems(GetHipaaEvents().Items))
        {
            // A top padding of 5 keeps the label row close to the section heading, while data rows
            // below use 10.
            AddDataRow(table, Resources.ReportHipaaDisclosure_Date, Resources.ReportHipaaDisclosure_User, Resources.ReportHipaaDisclosure_Detail, m_HeaderBlue_BoldSmall2, 5, false);

            // Rows
            foreach (var hipaaEvent in GetHipaaEvents().Items)
            {
                // Rows keep the order of Items. Username and Details must not be null, because
                // they go through GetUnicodeFormattedString.
                AddDataRow(table, hipaaEvent.DateTime.ToString(Resources.ReportHipaaDisclosure_NotesDateTimeFormat), hipaaEvent.Username, hipaaEvent.Details, m_HeaderBlue_FontSmall2, 10, borders: true);
            }
        }
        else
        {
            RenderHipaaNotHyperlinked(table);
        }

        return table;
    }

    private void RenderHipaaNotHyperlinked(MigraDocCore.DocumentObjectModel.Tables.Table table)
    {
        var row = AddRow(table, m_HeaderBlue_BoldSmall2.Clone());
        row.Cells[0].AddParagraph(Resources.ReportHipaaDisclosure_NoData);
        row.VerticalAlignment = VerticalAlignment.Bottom;
        row.TopPadding = 50;
        // The merge spans all four columns, so the message centers across the full table width.
        row.Cells[0].MergeRight = 3;
        row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
    }


    /// <summary>
    ///     Adds the image.
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="resource"></param>
    /// <param name="height"></param>
    private void AddImage(Cell cell, string resource, string height)
    {
        // The image's bytes are read here, so the stream is only needed here and is disposed right
        // after.
        using (var logoStream = GetResourceStream(resource))
        {
            var bytes = new byte[logoStream.Length];
            logoStream.Read(bytes, 0, bytes.Length);
            var image = cell.AddImage(ImageSource.FromBinary(resource, () => bytes));
            // Height arrives as a string and is read as a MigraDoc unit string.
            image.Height = height;
            image.LockAspectRatio = true;
            image.RelativeVertical = MigraDocCore.DocumentObjectModel.Shapes.RelativeVertical.Line;
            image.RelativeHorizontal = MigraDocCore.DocumentObjectModel.Shapes.RelativeHorizontal.Margin;
            image.Top = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Top;
            // Positioned at the right of its margin and placed through the text, so the image does
            // not push the cell text aside.
            image.Left = MigraDocCore.DocumentObjectModel.Shapes.ShapePosition.Right;
            image.WrapFormat.Style = MigraDocCore.DocumentObjectModel.Shapes.WrapStyle.Through;
        }
    }

    /// <summary>
    ///     This will render the excepiton warning.
    /// </summary>
    /// <param name="exceptionSummary"></param>
    /// <param name="exceptions"></param>
    public override string[] FormatSummary(string exceptionSummary, string exceptions)
    {
        // This report never supports a summary, so the method always throws.
        throw new NotSupportedException("Hospital discharge reports are not supported.");
    }

    /// <summary>
    ///     This will configure the styles.
    /// </summary>
    private void ConfigureStyles()
    {
        // The fonts are recreated on every build, so bold, color and italic settings never carry
        // over from an earlier run.
        m_HeaderBlue_Font = new Font(Resources.ReportDefaultFont2, 20);
        m_HeaderBlue_FontBlue4 = new Font(Resources.ReportDefaultFont2, 16);
        m_HeaderBlue_FontHighlight = new Font(Resources.ReportDefaultFont2, 18);
        m_HeaderBlue_FontSmall = new Font(Resources.ReportDefaultFont2, 10);
        m_HeaderBlue_FontSmall2 = new Font(Resources.ReportDefaultFont2, 12);

        m_HeaderBlue_Font.Color = m_HeaderBlue3; // blue used for first page large header and all page headers
        m_HeaderBlue_Font.Bold = true;
        m_HeaderBlue_FontHighlight.Color = m_HeaderBlue3; // Added for secondary report title header
        m_HeaderBlue_FontHighlight.Bold = true; // Added for secondary report title header
        // The bold small font is a clone, so making it bold leaves m_HeaderBlue_FontSmall2
        // unchanged for the detail rows.
        m_HeaderBlue_BoldSmall2 = m_HeaderBlue_FontSmall2.Clone();
        m_HeaderBlue_BoldSmall2.Bold = true;
        m_HeaderBlue_FontBlue4.Color = m_HeaderBlue4; // blue used for date on first page header
        m_HeaderBlue_FontSmall.Italic = true;

        m_LineBlue = new Border
        {
            Width = 2,
            Color = m_HeaderBlue2 // Line under each disclosure row
        };

        // Some values
        SetLeftMargin(Unit.FromPoint(24));
        // Margins are in points. The right margin is narrower than the left one, and the content
        // tables are sized to these margins.
        SetRightMargin(Unit.FromPoint(16.5));
        SetHeaderDistance(Unit.FromInch(.25));
        SetFooterDistance(Unit.FromInch(.15));
        SetTopMargin(Unit.FromPoint(57));
        SetBottomMargin(Unit.FromPoint(30));
    }
}
