/*
 * Renders each twelve-lead record one lead at a time through a single shared
 * TwelveLeadFullEcgGraph. FormatSummary stitches a text header and the twelve lead strips into one
 * image file per record, while AddLeadImages inserts each lead as its own image in a MigraDoc
 * document. The graph's settings are assigned before each Plot and read by Snapshot, so that whole
 * sequence runs under a lock on the graph.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;

namespace RALBEREN.EvmeFen.Rendering
{
    internal sealed class ReportFullTwelveLeads : ReportTwelveLeadsBase
    {
        /// <summary>
        /// This order sets both the top-to-bottom order of the stitched image and the order of the
        /// images in the document.
        /// </summary>
        private static readonly TwelveLeadType[] Leads =
        {
            TwelveLeadType.I,
            TwelveLeadType.II,
            TwelveLeadType.III,
            TwelveLeadType.AVR,
            TwelveLeadType.AVL,
            TwelveLeadType.AVF,
            TwelveLeadType.V1,
            TwelveLeadType.V2,
            TwelveLeadType.V3,
            TwelveLeadType.V4,
            TwelveLeadType.V5,
            TwelveLeadType.V6
        };

        private IDefibConfig _defibConfig;

        /// <summary>
        /// Reused for every lead and every record; it is locked while it is configured, plotted and
        /// snapshotted.
        /// </summary>
        private readonly TwelveLeadFullEcgGraph _report = new TwelveLeadFullEcgGraph();

        public IDefibConfig GetDefibConfig()
        {
            return _defibConfig;
        }

        public void SetDefibConfig(IDefibConfig value)
        {
            _defibConfig = value;
        }

        public override string[] FormatSummary(string ext, string dest)
        {
            var files = new List<string>();

            foreach (var vital in TwelveLeads)
            {
                var images = new List<Bitmap>();
                // Uses the record date from the patient info when present, and otherwise falls
                // back to the report's recorded date.
                var atHospital = vital.PatientInfo == null ? GetRecordedDate() : vital.PatientInfo.RecordDate;
                var hospitalAndAt = !string.IsNullOrEmpty(GetReportOwner())
                    ? string.Format(Resources.TwelveLeadIdAtTime, GetReportOwner(), atHospital)
                    : atHospital;

                // The header comes first, so it ends up at the top of the stitched image.
                images.Add(MakeMetadataBitmap(hospitalAndAt));

                foreach (var lead in Leads)
                {
                    lock (_report)
                    {
                        _report.PaperSpeedMultiplier = GetScale();
                        _report.ShowLeadFaultLabel = vital.Version == null;
                        // Only the last strip, V6, carries the graph info in the stitched image.
                        _report.ShowGraphInfo = lead == TwelveLeadType.V6;
                        _report.Plot(vital, lead);
                        // The snapshot is cast to Bitmap so CombineBitmaps can take it.
                        images.Add((Bitmap) _report.Snapshot());
                    }
                }

                var temp = SafeFileOperations.GetTempFileName();
                // images always holds the header plus twelve strips, so CombineBitmaps does not
                // return null here.
                using (var stitched = PlotUtils.CombineBitmaps(images))
                {
                    stitched.Save(temp);
                }

                files.Add(SafeFileOperations.SafeMove(temp, dest, ext));

                // The sources are disposed only after stitching, since CombineBitmaps draws from
                // them.
                images.ForEach(bm => bm.Dispose());
            }

            return files.ToArray();
        }

        private Bitmap MakeMetadataBitmap(string recordOrHospital)
        {
            var userControl = new UserControl();
            // The label is set to the graph's font and width so the header lines up with the lead
            // strips when stacked.
            var label = new Label {Text = recordOrHospital, Font = new Font(_report.FontName, _report.FontSize, _report.FontStyle)};
            userControl.Controls.Add(label);
            userControl.BackColor = Color.White;
            userControl.Width = label.Width = _report.Width;
            userControl.Height = label.Height;
            var bmp = new Bitmap(_report.Width, userControl.Height);
            userControl.DrawToBitmap(bmp, new Rectangle(0, 0, _report.Width, userControl.Height));

            return bmp;
        }

        /// <summary>
        /// Renders each lead afresh only when the record carries no stored image bytes; otherwise
        /// it writes the stored bytes to each temp file.
        /// </summary>
        protected override void AddLeadImages(Document doc, IVitalTwl vital, ITrend trend)
        {
            if (UsesDefaultCulture())
            {
                doc.LastSection.AddParagraph(string.Empty);
            }

            foreach (var lead in Leads)
            {
                var tempFile = SafeFileOperations.GetTempFileNameWithExtension(".png");
                // The temp file is recorded in GetTempFiles before it is written.
                GetTempFiles().Add(tempFile);

                if (vital.TwelveLeadImage == null || !vital.TwelveLeadImage.Any())
                {
                    lock (_report)
                    {
                        _report.PaperSpeedMultiplier = GetScale();
                        // A lead-fault label is shown when the record has no Version.
                        _report.ShowLeadFaultLabel = vital.Version == null;
                        // Graph info appears on AVF, V3 and V6, the last lead of each group of
                        // three.
                        if (lead == TwelveLeadType.AVF || lead == TwelveLeadType.V3 || lead == TwelveLeadType.V6)
                        {
                            _report.ShowGraphInfo = true;
                        }
                        else
                        {
                            _report.ShowGraphInfo = false;
                        }
                        _report.Plot(vital, lead);
                        using (var img = _report.Snapshot())
                        {
                            img.Save(tempFile);
                        }
                    }
                }
                else
                {
                    using (var file = File.Create(tempFile))
                    {
                        file.Write(vital.TwelveLeadImage, 0, vital.TwelveLeadImage.Length);
                    }
                }
                var image = doc.LastSection.AddImage(ImageSource.FromFile(tempFile));
                // Scaled to the section's content width with the aspect ratio kept, and top-bottom
                // wrapping places each lead on its own line.
                image.LockAspectRatio = true;
                image.Width = GetContentWidth(doc.LastSection);
                image.WrapFormat.Style = WrapStyle.TopBottom;
            }
        }
    }
}
