using System;
using System.Collections.Generic;
using System.Text;

namespace Domain {
    #region Class ReportSection
    /// <summary>
    /// A hierarchy of report sections that comprise an entire report.
    /// </summary>
    public class ReportSection {
        #region Class Fields
        /// <summary>
        /// String builder containing the parsed text of this report section
        /// </summary>
        private StringBuilder[] mText;
        #endregion

        #region Class Properties
        /// <summary>
        /// Gets or sets the header of this report section
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// Gets or sets the subsections of this report section
        /// </summary>
        public List<ReportSection> SubSections { get; set; }
        /// <summary>
        /// Gets or sets the (optional) waveform data that is appropriate to the data described in this section
        /// </summary>
        public List<IWaveData> WaveData { get; set; }
        /// <summary>
        /// Gets or sets the number of columns of data in this report section
        /// </summary>
        public int ColumnCount { get; set; }
        /// <summary>
        /// Prefix written before each subsection banner, letting nested headers be indented or
        /// marked.
        /// </summary>
        public string TextPrefix { get; set; }
        #endregion

        #region Class Method Get
        /// <summary>
        /// Gets the data for this report section
        /// </summary>
        public string Text {
            get {
                StringBuilder strBldr = new StringBuilder();
                // Columns are joined by newlines, and the subsections follow, each under a "-----
                // header -----" banner.
                for (int i = 0; i < mText.Length; i++) {
                    strBldr.Append(mText[i]);
                    if (i < mText.Length - 1) {
                        strBldr.AppendLine();
                    }
                }
                foreach (ReportSection reportSect in this.SubSections) {
                    strBldr.AppendLine();
                    strBldr.Append(String.Format("{1}----- {0} -----", reportSect.Header, TextPrefix));
                    strBldr.AppendLine();
                    strBldr.Append(reportSect.Text);
                }
                return strBldr.ToString();
            }
        }
        /// <summary>
        /// The column is 1-based. Subsections with fewer columns are skipped, and only column 1
        /// carries the banners, so the other columns keep a blank line in their place to stay
        /// aligned.
        /// </summary>
        public string TextColumn(int column) {
            StringBuilder strBldr = new StringBuilder();
            strBldr.Append(mText[column - 1]);
            foreach (ReportSection reportSect in this.SubSections) {
                if (column <= reportSect.ColumnCount) {
                    strBldr.AppendLine();
                    if (column == 1) {
                        strBldr.Append(String.Format("{1}----- {0} -----", reportSect.Header, TextPrefix));
                    }
                    strBldr.AppendLine();
                    strBldr.Append(reportSect.TextColumn(column));
                }
            }
            return strBldr.ToString();
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSection"/> class
        /// </summary>
        /// <param name="header">Report section header</param>
        public ReportSection(string header) : this(header, 1) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSection"/> class
        /// </summary>
        /// <param name="header">Report section header</param>
        /// <param name="columnCount">Number of columns of data for this report section</param>
        public ReportSection(string header, int columnCount) : this(header, columnCount, "") { }
        public ReportSection(string header, int columnCount, string textPrefix) {
            this.Header = header;
            this.TextPrefix = textPrefix;
            this.SubSections = new List<ReportSection>();
            this.ColumnCount = columnCount;
            // One builder per column. A column count of zero leaves no builder, so any AddText
            // call throws.
            this.mText = new StringBuilder[this.ColumnCount];
            for (int i = 0; i < this.ColumnCount; i++) {
                this.mText[i] = new StringBuilder();
            }
        }
        /// <summary>
        /// Append data to a report section
        /// </summary>
        /// <param name="text">Text to append</param>
        /// <param name="endLine">Specifies whether to end the line with a newline formatting character</param>
        public void AddText(string text, bool endLine) { AddText(text, 1, endLine); }
        /// <summary>
        /// The column is 1-based, from 1 to ColumnCount. Any other value throws IndexOutOfRange.
        /// </summary>
        public void AddText(string text, int column, bool endLine) {
            this.mText[column-1].Append(text);
            if (endLine) {
                this.mText[column-1].AppendLine();
            }
        }

        /// <summary>
        /// Prepend data to a report section
        /// </summary>
        /// <param name="text">Text to prepend</param>
        /// <param name="endLine">Specifies whether to end the line with a newline formatting character</param>
        public void PrependText(string text, bool endLine) { PrependText(text, 1, endLine); }
        public void PrependText(string text, int column, bool endLine) {
            // The newline is inserted first, then the text in front of it, which gives text
            // followed by a newline at the start of the column.
            if (endLine) {
                this.mText[column-1].Insert(0, Environment.NewLine);
            }
            this.mText[column-1].Insert(0, text);
        }
        /// <summary>
        /// Add a new line to the output
        /// </summary>
        public void NewLine() { NewLine(1); }
        public void NewLine(int column) { this.mText[column - 1].AppendLine(); }

        /// <summary>
        /// Adds a subsection to this report section
        /// </summary>
        /// <param name="header">Subsection header</param>
        /// <returns>The subsection that was added</returns>
        public ReportSection AddSubsection(string header) { return AddSubsection(header, 1); }
        public ReportSection AddSubsection(string header, int colCount) { return AddSubsection(header, colCount, ""); }
        public ReportSection AddSubsection(string header, int colCount, string textPrefix) {
            ReportSection section = new ReportSection(header, colCount, textPrefix);
            this.SubSections.Add(section);
            return section;
        }
        #endregion
    }
    #endregion
}
