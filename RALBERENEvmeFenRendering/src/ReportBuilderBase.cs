/*
 * Abstract base that keeps a report's page layout, metadata and text settings and renders the
 * report to a PDF with MigraDocCore. SaveAsPdf creates a fresh Document with CreateDocument, lets
 * the subclass fill it through BuildContent, then renders and saves it. After a successful save,
 * CleanUp deletes the registered temp files and drops the document. Subclasses call CreateSection
 * to get a section whose margins, header and footer come from the stored settings. They report
 * progress through ReportStepProgress, which scales a percentage within one step to an overall
 * figure using the page count. Listeners are added and removed with lock-free compare-exchange
 * loops.
 */
using RALBEREN.EvmeFen.Utils;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RALBEREN.EvmeFen.Resource;
using Unit = MigraDocCore.DocumentObjectModel.Unit;

namespace RALBEREN.EvmeFen.Rendering
{
    internal abstract class ReportBuilderBase
    {
        /// <summary>
        /// Multicast progress delegate. Only the compare-exchange loops below replace it, and
        /// ReportStepProgress reads it once into a local.
        /// </summary>
        private Progress progress;

        /// <summary>
        /// Number of equal steps the overall 0–100 range is split into; ReportStepProgress divides
        /// by it, and the constructor sets it to 2.
        /// </summary>
        private int pageCount;

        private Document document;

        /// <summary>
        /// Paths that CleanUp deletes. The list also serves as CleanUp's lock object, so it must
        /// stay non-null; the constructor creates it.
        /// </summary>
        private List<string> tempFiles;

        private string reportTitle;

        private string subjectOverride;

        private Unit leftMargin;

        private Unit rightMargin;

        /// <summary>
        /// CreateSection adds this to topMargin, so topMargin is measured below the header and not
        /// from the page edge; footerDistance works the same way with bottomMargin.
        /// </summary>
        private Unit headerDistance;

        private Unit footerDistance;

        private Unit topMargin;

        private Unit bottomMargin;

        private string author;

        private string reportName;

        private string reportPrefix;

        private string reportLabel;

        private string reportSuffix;

        private string headerNote;

        private string reportCategory;

        private string reportCode;

        private string preparedDate;

        private string recordedDate;

        private bool compact;

        private string reportOwner;

        /// <summary>
        /// The constructor creates five zeros. The getter returns the array itself, so callers can
        /// fill it in place.
        /// </summary>
        private int[] columnWidths;

        private double? scale;

        /// <summary>
        /// Created on first read by GetHeaderData when unset.
        /// </summary>
        private HeaderData headerData;

        private string footerOverride;

        /// <summary>
        /// Called by SaveAsPdf on the document it has just created, before rendering; the same
        /// instance is also reachable through GetDocument.
        /// </summary>
        protected abstract void BuildContent(Document x);

        public abstract string[] FormatSummary(string x, string y);

        /// <summary>
        /// Installs the image source only when none is set yet, so one assigned before this type is
        /// first used is kept.
        /// </summary>
        static ReportBuilderBase()
        {
            // MigraDocCore reads images through this; PdfSharpCore ships the ImageSharp reader.
            if (ImageSource.ImageSourceImpl == null)
                ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
        }

        /// <summary>
        /// Left and right margins and header and footer distances keep their default Unit values
        /// until a caller sets them.
        /// </summary>
        protected ReportBuilderBase()
        {
            SetTopMargin(Unit.FromInch(0.75));
            SetBottomMargin(Unit.FromInch(0.75));
            SetPageCount(2);
            SetTempFiles(new List<string>());
            SetColumnWidths(new int[5]);
        }

        /// <summary>
        /// Delegates are immutable, so Combine builds a new list from the snapshot. The swap only
        /// succeeds if the field still holds that snapshot; otherwise the loop retries with the
        /// newer value, so no concurrent add is lost.
        /// </summary>
        public void AddProgress(Progress listener)
        {
            Progress current = progress;
            Progress previous;
            do
            {
                previous = current;
                Progress combined = (Progress)Delegate.Combine((Delegate)previous, (Delegate)listener);
                current = System.Threading.Interlocked.CompareExchange<Progress>(ref progress, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Same retry loop as AddProgress. Removing a listener that was never added leaves the list
        /// unchanged, and removing the last one sets the field to null.
        /// </summary>
        public void RemoveProgress(Progress listener)
        {
            Progress current = progress;
            Progress previous;
            do
            {
                previous = current;
                Progress remaining = (Progress)Delegate.Remove((Delegate)previous, (Delegate)listener);
                current = System.Threading.Interlocked.CompareExchange<Progress>(ref progress, remaining, previous);
            }
            while (current != previous);
        }

        protected int GetPageCount()
        {
            return pageCount;
        }

        protected void SetPageCount(int count)
        {
            pageCount = count;
        }

        /// <summary>
        /// Treats percent as progress within the first step; with the default of 2 steps, 100 here
        /// reports 50 overall.
        /// </summary>
        protected void ReportProgress(int percent)
        {
            ReportStepProgress(percent, 1);
        }

        protected void ReportStepProgress(int percent, int step)
        {
            // Copying to a local keeps a concurrent RemoveProgress from nulling the handler
            // between the null check and the call.
            Progress handler = progress;
            if (handler == null)
                return;
            double stepShare = 100.0 / (double)GetPageCount();
            // step counts from 1, percent is the part done within it. With 2 pages, step 2 at 40%
            // gives 50 * 1 + 50 * 40 / 100 = 70.
            double overall = stepShare * (double)(step - 1) + stepShare * (double)percent / 100.0;
            // The cast truncates, so 70.9 is reported as 70.
            handler((int)overall);
        }

        protected Document GetDocument()
        {
            return document;
        }

        private void SetDocument(Document x)
        {
            document = x;
        }

        protected List<string> GetTempFiles()
        {
            return tempFiles;
        }

        private void SetTempFiles(List<string> x)
        {
            tempFiles = x;
        }

        /// <summary>
        /// Runs on the finalizer thread and deletes temp files left behind when SaveAsPdf did not
        /// reach its own CleanUp.
        /// </summary>
        ~ReportBuilderBase()
        {
            CleanUp();
        }

        public virtual bool IsLandscape()
        {
            return true;
        }

        /// <summary>
        /// The name of this kind of report, as the title and the file name show it.
        /// </summary>
        public virtual string GetReportDisplayName()
        {
            return GetReportName();
        }

        public virtual string GetReportTitle()
        {
            // An explicit title wins; otherwise the localized format gets the report name and the
            // report's display name.
            return reportTitle ?? string.Format(Resources.ReportTitle, (object)GetReportName(), (object)GetReportDisplayName());
        }

        public virtual void SetReportTitle(string x)
        {
            reportTitle = x;
        }

        /// <summary>
        /// A non-empty override is returned as is. Otherwise prefix, label and suffix are joined
        /// with single spaces, and an empty prefix or suffix is skipped. The label is always
        /// appended, so prefix "A", label "B" and no suffix give "A B".
        /// </summary>
        public virtual string GetSubject()
        {
            if (HasSubjectOverride())
                return subjectOverride;
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(GetReportPrefix()))
            {
                stringBuilder.Append(GetReportPrefix());
                stringBuilder.Append(' ');
            }
            stringBuilder.Append(GetReportLabel());
            if (!string.IsNullOrEmpty(GetReportSuffix()))
            {
                stringBuilder.Append(' ');
                stringBuilder.Append(GetReportSuffix());
            }
            return stringBuilder.ToString();
        }

        public virtual void SetSubjectOverride(string x)
        {
            subjectOverride = x;
        }

        public Unit GetLeftMargin()
        {
            return leftMargin;
        }

        public void SetLeftMargin(Unit x)
        {
            leftMargin = x;
        }

        public Unit GetRightMargin()
        {
            return rightMargin;
        }

        public void SetRightMargin(Unit x)
        {
            rightMargin = x;
        }

        public Unit GetHeaderDistance()
        {
            return headerDistance;
        }

        public void SetHeaderDistance(Unit x)
        {
            headerDistance = x;
        }

        public Unit GetFooterDistance()
        {
            return footerDistance;
        }

        public void SetFooterDistance(Unit x)
        {
            footerDistance = x;
        }

        public Unit GetTopMargin()
        {
            return topMargin;
        }

        public void SetTopMargin(Unit x)
        {
            topMargin = x;
        }

        public Unit GetBottomMargin()
        {
            return bottomMargin;
        }

        public void SetBottomMargin(Unit x)
        {
            bottomMargin = x;
        }

        public string GetAuthor()
        {
            return author;
        }

        public void SetAuthor(string x)
        {
            author = x;
        }

        public virtual string GetReportName()
        {
            return reportName;
        }

        public virtual void SetReportName(string x)
        {
            reportName = x;
        }

        public virtual string GetReportPrefix()
        {
            return reportPrefix;
        }

        public virtual void SetReportPrefix(string x)
        {
            reportPrefix = x;
        }

        public virtual string GetReportLabel()
        {
            return reportLabel;
        }

        public virtual void SetReportLabel(string x)
        {
            reportLabel = x;
        }

        public virtual string GetReportSuffix()
        {
            return reportSuffix;
        }

        public virtual void SetReportSuffix(string x)
        {
            reportSuffix = x;
        }

        public string GetHeaderNote()
        {
            return headerNote;
        }

        public void SetHeaderNote(string x)
        {
            headerNote = x;
        }

        public string GetReportCategory()
        {
            return reportCategory;
        }

        public void SetReportCategory(string x)
        {
            reportCategory = x;
        }

        public string GetReportCode()
        {
            return reportCode;
        }

        public void SetReportCode(string x)
        {
            reportCode = x;
        }

        public virtual string GetPreparedDate()
        {
            return preparedDate;
        }

        public virtual void SetPreparedDate(string x)
        {
            preparedDate = x;
        }

        /// <summary>
        /// The date the source was recorded, as the caller gives it.
        /// </summary>
        public virtual string GetRecordedDate()
        {
            return recordedDate;
        }

        public virtual void SetRecordedDate(string x)
        {
            recordedDate = x;
        }

        public bool HasCompact()
        {
            return compact;
        }

        public void SetCompact(bool x)
        {
            compact = x;
        }

        public string GetReportOwner()
        {
            return reportOwner;
        }

        public void SetReportOwner(string x)
        {
            reportOwner = x;
        }

        public int[] GetColumnWidths()
        {
            return columnWidths;
        }

        private void SetColumnWidths(int[] x)
        {
            columnWidths = x;
        }

        public double? GetScale()
        {
            return scale;
        }

        public void SetScale(double? x)
        {
            scale = x;
        }

        /// <summary>
        /// Setting null through SetHeaderData makes the next read create a new, empty instance.
        /// </summary>
        public HeaderData GetHeaderData()
        {
            return headerData ?? (headerData = new HeaderData());
        }

        public void SetHeaderData(HeaderData x)
        {
            headerData = x;
        }

        public string GetFooterOverride()
        {
            return footerOverride;
        }

        public void SetFooterOverride(string x)
        {
            footerOverride = x;
        }

        /// <summary>
        /// Order matters: the document must exist before BuildContent, and CleanUp must follow
        /// Save, because it removes files the renderer may still read.
        /// </summary>
        public void SaveAsPdf(string x)
        {
            VerifyPath.File(x, "The output file path is null.");
            SetDocument(this.CreateDocument());
            this.BuildContent(GetDocument());
            // The true argument asks PdfSharpCore for Unicode text encoding.
            PdfDocumentRenderer pdfDocumentRenderer = new PdfDocumentRenderer(true);
            pdfDocumentRenderer.Document = GetDocument();
            pdfDocumentRenderer.RenderDocument();
            pdfDocumentRenderer.PdfDocument.Save(x);
            // Reached only when nothing above throws; otherwise temp files wait for the finalizer
            // and the document stays referenced.
            CleanUp();
        }

        /// <summary>
        /// Holds the list's lock while deleting, so no path is added to it partway through.
        /// Afterwards GetDocument returns null until the next SaveAsPdf.
        /// </summary>
        private void CleanUp()
        {
            lock (GetTempFiles())
            {
                GetTempFiles().ForEach(new Action<string>(File.Delete));
                GetTempFiles().Clear();
            }
            SetDocument((Document)null);
        }

        /// <summary>
        /// The title metadata is set only when IsLatinCulture is false, that is for cultures other
        /// than fr, en, es and de or when no culture is set. The Normal style's font from resources
        /// at 12 pt is the base for all other styles.
        /// </summary>
        private Document CreateDocument()
        {
            Document document = new Document();
            document.Info.Subject = GetSubject();
            document.Info.Author = GetAuthor();
            if (!IsLatinCulture())
                document.Info.Title = GetReportTitle();
            Style style = document.Styles["Normal"];
            style.Font.Name = Resources.ReportDefaultFont;
            style.Font.Size = 12.0;
            return document;
        }

        /// <summary>
        /// Each call adds a new section numbered from page 1 on Letter paper, in the orientation
        /// IsLandscape gives.
        /// </summary>
        protected Section CreateSection(ref Document x)
        {
            Section section = x.AddSection();
            section.PageSetup.StartingNumber = 1;
            section.PageSetup.Orientation = IsLandscape() ? Orientation.Landscape : Orientation.Portrait;
            section.PageSetup.PageFormat = PageFormat.Letter;
            section.PageSetup.LeftMargin = GetLeftMargin();
            section.PageSetup.RightMargin = GetRightMargin();
            // The body margin is the header distance plus the top margin, so body text starts
            // below the header instead of overlapping it.
            section.PageSetup.TopMargin = (Unit)((float)GetHeaderDistance() + (float)GetTopMargin());
            section.PageSetup.BottomMargin = (Unit)((float)GetFooterDistance() + (float)GetBottomMargin());
            section.PageSetup.HeaderDistance = GetHeaderDistance();
            section.PageSetup.FooterDistance = GetFooterDistance();
            SetupHeader(section);
            this.SetupFooter(section);
            return section;
        }

        /// <summary>
        /// Header is bold, with the title and subject on two lines.
        /// </summary>
        protected virtual void SetupHeader(Section x)
        {
            x.Headers.Primary.Format.Font.Bold = true;
            Paragraph paragraph = new Paragraph();
            paragraph.AddText(GetReportTitle());
            paragraph.AddLineBreak();
            paragraph.AddText(GetSubject());
            x.Headers.Primary.Add(paragraph);
        }

        /// <summary>
        /// The first paragraph holds page and total-page fields that MigraDoc fills in at render
        /// time, giving text like "Page 3 of 7". The second paragraph is italic and holds the
        /// footer text after a blank line.
        /// </summary>
        protected virtual void SetupFooter(Section x)
        {
            Paragraph paragraph1 = new Paragraph();
            paragraph1.Format.Alignment = ParagraphAlignment.Center;
            paragraph1.Format.Font.Bold = true;
            paragraph1.AddText(Resources.ReportPage);
            paragraph1.AddPageField();
            paragraph1.AddText(Resources.ReportOf);
            paragraph1.AddNumPagesField();
            x.Footers.Primary.Add(paragraph1);
            Paragraph paragraph2 = new Paragraph();
            paragraph2.Format.Alignment = ParagraphAlignment.Center;
            paragraph2.Format.Font.Italic = true;
            paragraph2.AddLineBreak();
            paragraph2.AddText(GetFooterText());
            x.Footers.Primary.Add(paragraph2);
        }

        /// <summary>
        /// Priority: a non-blank override, then the author with the date, then the date alone. The
        /// date is the prepared date if set, otherwise the current time when the section is built.
        /// Whitespace-only values count as unset here, unlike the subject override, which only
        /// checks for empty.
        /// </summary>
        protected virtual string GetFooterText()
        {
            if (!string.IsNullOrWhiteSpace(GetFooterOverride()))
                return GetFooterOverride();
            string str = string.IsNullOrWhiteSpace(GetPreparedDate()) ? DateTime.Now.ToString(Resources.DateTimeFormat) : GetPreparedDate();
            if (!string.IsNullOrWhiteSpace(GetAuthor()))
                return string.Format(Resources.ReportPreparedBy, GetAuthor(), (object)str);
            return str;
        }

        /// <summary>
        /// GetPageSize returns the format's portrait size, so landscape uses the height as width.
        /// For Letter landscape with half-inch side margins this is 11 − 0.5 − 0.5 = 10 inches.
        /// </summary>
        protected Unit GetContentWidth(Section x)
        {
            Unit width;
            Unit height;
            PageSetup.GetPageSize(x.PageSetup.PageFormat, out width, out height);
            return (Unit)((float)(IsLandscape() ? height : width) - (float)x.PageSetup.LeftMargin - (float)x.PageSetup.RightMargin);
        }

        /// <summary>
        /// The section's top and bottom margins already include the header and footer distances
        /// added in CreateSection, so they are not subtracted a second time.
        /// </summary>
        protected Unit GetContentHeight(Section x)
        {
            Unit width;
            Unit height;
            PageSetup.GetPageSize(x.PageSetup.PageFormat, out width, out height);
            return (Unit)((float)(IsLandscape() ? width : height) - (float)x.PageSetup.TopMargin - (float)x.PageSetup.BottomMargin);
        }

        protected bool HasSubjectOverride()
        {
            return !string.IsNullOrEmpty(subjectOverride);
        }

        /// <summary>
        /// True when no culture is set or its language is not English; for example "fr" gives true
        /// and "en" gives false.
        /// </summary>
        internal bool UsesDefaultCulture()
        {
            return Resources.Culture == null || Resources.Culture.TwoLetterISOLanguageName.ToLowerInvariant() != "en";
        }

        /// <summary>
        /// Only fr, en, es and de return true; a null culture or any other language, such as "it",
        /// returns false.
        /// </summary>
        internal bool IsLatinCulture()
        {
            string lower = Resources.Culture?.TwoLetterISOLanguageName.ToLowerInvariant();
            if (string.IsNullOrWhiteSpace(lower))
                return false;
            if (!(lower == "fr") && !(lower == "en") && !(lower == "es"))
                return lower == "de";
            return true;
        }
    }
}
