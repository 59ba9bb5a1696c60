/*
 * Renders twelve-lead ECG recordings, either into a document or as image files. Every instance
 * shares a single static TwelveLeadEcgGraph, so the extended-ECG settings exposed here change it
 * for all reports. Each rendering locks the graph so that configuring, plotting and taking the
 * snapshot happen as one unit. AddLeadImages places one twelve-lead per call and reuses stored
 * image bytes when they are present, while FormatSummary always plots each twelve-lead and moves
 * the picture into the target directory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Rendering
{
    internal sealed class TwelveLeadReport : ReportTwelveLeadsBase
    {
        public TwelveLeadReport()
        {
        }

        /// <summary>
        /// This graph is shared by all instances, so a setting made through one report stays in
        /// effect for the next.
        /// </summary>
        protected static readonly TwelveLeadEcgGraph EcgGraph = new TwelveLeadEcgGraph();

        public bool ShowExtendedEcg()
        {
            return EcgGraph.ShowExtendedEcg;
        }

        public void ShowExtendedEcg(bool value)
        {
            EcgGraph.ShowExtendedEcg = value;
        }

        public TwelveLeadType ExtendedEcgLead()
        {
            return EcgGraph.ExtendedEcgLead;
        }

        public void ExtendedEcgLead(TwelveLeadType value)
        {
            EcgGraph.ExtendedEcgLead = value;
        }

        /// <summary>
        /// Adds the image of a 12-lead to the document, plotting it when no stored image is available
        /// </summary>
        protected override void AddLeadImages(Document document, IVitalTwl tl, ITrend trend)
        {
            if (UsesDefaultCulture())
            {
                document.LastSection.AddParagraph(String.Empty);
            }

            // The temporary file is registered with GetTempFiles and referenced by the document
            // image, so it has to outlive this method.
            string tempFileName = SafeFileOperations.GetTempFileNameWithExtension(StringDecoder.DecodeString(1904285186));
            GetTempFiles().Add(tempFileName);

            // A missing or empty stored image means the twelve-lead has to be drawn. Otherwise,
            // the stored bytes are written to the file unchanged.
            if (tl.TwelveLeadImage == null || !ArrayHelpers.HasContent<byte>(tl.TwelveLeadImage))
            {
                lock (EcgGraph)
                {
                    // Monochrome follows HasCompact and paper speed follows GetScale. Lead fault
                    // labels appear only for twelve-leads that have no version.
                    EcgGraph.Monochrome = HasCompact();
                    EcgGraph.PaperSpeedMultiplier = GetScale();
                    EcgGraph.ShowLeadFaultLabel = tl.Version == null;

                    string recorded = tl.PatientInfo == null ? GetRecordedDate() : tl.PatientInfo.RecordDate;
                    // When there is an owner, the title combines the owner and the recording date
                    // through TwelveLeadIdAtTime; otherwise it is the date alone. The date comes
                    // from the patient info when that is present.
                    string titleWithID = !String.IsNullOrEmpty(GetReportOwner()) ? System.String.Format(Resources.TwelveLeadIdAtTime, GetReportOwner(), recorded) : recorded;

                    EcgGraph.SetTrend(trend);
                    EcgGraph.Plot(tl, titleWithID);

                    // The snapshot is disposed right after saving, which leaves the file as the
                    // only copy kept.
                    using (System.Drawing.Image renderedTile = EcgGraph.SnapShot)
                    {
                        renderedTile.Save(tempFileName);
                    }
                }
            }
            else
            {
                using (FileStream stream = File.Create(tempFileName))
                {
                    stream.Write(tl.TwelveLeadImage, 0, tl.TwelveLeadImage.Length);
                }
            }

            MigraDocCore.DocumentObjectModel.Shapes.Image image = document.LastSection.AddImage(ImageSource.FromFile(tempFileName));
            image.LockAspectRatio = true;
            // With the aspect ratio locked, the height follows the width, which is set to the
            // section's content width. Top-bottom wrapping keeps text off the sides of the image.
            image.Width = GetContentWidth(document.LastSection);
            image.WrapFormat.Style = MigraDocCore.DocumentObjectModel.Shapes.WrapStyle.TopBottom;
        }

        /// <summary>
        /// Generates a TwelveLeadReport as images and returns their file names
        /// </summary>
        public override string[] FormatSummary(string format, string path)
        {
            double progress = 0;
            System.Drawing.Image renderedTile;
            var tiles = new List<string>();
            string tempFileName, recorded;

            // Progress is reported after each twelve-lead, so three twelve-leads give 33, 66 and
            // 100.
            foreach (IVitalTwl tl in TwelveLeads)
            {
                tempFileName = SafeFileOperations.GetTempFileName();

                lock (EcgGraph)
                {
                    EcgGraph.Monochrome = HasCompact();
                    EcgGraph.PaperSpeedMultiplier = GetScale();
                    EcgGraph.ShowLeadFaultLabel = tl.Version == null;

                    recorded = tl.PatientInfo == null ? GetRecordedDate() : tl.PatientInfo.RecordDate;
                    string titleWithID = !String.IsNullOrEmpty(GetReportOwner()) ? System.String.Format(Resources.TwelveLeadIdAtTime, GetReportOwner(), recorded) : recorded;

                    EcgGraph.Plot(tl, titleWithID);

                    using (renderedTile = EcgGraph.SnapShot)
                    {
                        renderedTile.Save(tempFileName);
                    }

                    // The move happens while the lock is still held, and the name SafeMove returns
                    // is what goes into the result.
                    tiles.Add(SafeFileOperations.SafeMove(tempFileName, path, format));
                }

                // Update the progress meter
                this.ReportProgress((int)((100.0 * ++progress) / TwelveLeads.Count()));
            }

            return tiles.ToArray();
        }
    }
}
