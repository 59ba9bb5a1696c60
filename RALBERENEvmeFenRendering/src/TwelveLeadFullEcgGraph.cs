using System.Windows.Forms;

using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Rendering
{
    using System;
    using System.Drawing;

    using RALBEREN.EvmeFen.Parser;

    /// <summary>
    /// This class defines a visual control that plots one lead of a 12-lead ECG.
    /// </summary>
    public partial class TwelveLeadFullEcgGraph : UserControl
    {
        /// <summary>
        /// Calibration pulse width; the trace starts one squareSize after the x-axis minimum, so
        /// the pulse sits ahead of it.
        /// </summary>
        private TimeSpan squareSize = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Lead-name and fault labels are shifted right by this amount.
        /// </summary>
        private readonly TimeSpan circleSize = TimeSpan.FromMilliseconds(20);

        private float fontSize;

        private string fontName;

        private FontStyle fontStyle;

        private bool showGraphInfo;

        private double? paperSpeedMultiplier;

        private bool showLeadFaultLabel;

        /// <summary>
        /// Initialize a new instance of the <see cref="TwelveLeadFullEcgGraph"/> class.
        /// </summary>
        public TwelveLeadFullEcgGraph()
        {
            const string key = "IOCOMP_LICENSE_KEY_PLACEHOLDER";

            Iocomp.Licensing.IocompLicenseProvider.AddLicenseKey(typeof(Iocomp.Instrumentation.Plotting.Plot), key);


            this.FontSize = 16f;
            this.FontName = Resources.ReportDefaultFont;
            this.FontStyle = FontStyle.Regular;

            // Fonts and flags are set before InitializeComponent so they hold values before any
            // designer-created control is used; Plot and Clear later build label and plot fonts
            // from FontName, FontSize and FontStyle.
            this.InitializeComponent();

            this.plot.AutoSize = false;

            this.ShowLeadFaultLabel = true;
        }
    }
}
