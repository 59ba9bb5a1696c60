/*
 * Turns 12-lead reports that arrive in three shapes into files in the attachment manager's
 * decrypted directory, then passes each file to that manager together with the caller's callback.
 * Two paths decode Base64 content and write the bytes, while the third moves a file that already
 * exists on disk. File names use a capture timestamp in yyyy-MM-dd_HH-mm-ss form unless the report
 * supplies its own name. Each failure is logged and not rethrown, so a bad report never stops the
 * caller or the remaining loop.
 */
using VelnoTor.Lifenet;
using VelnoTor.Zentevik;
using Telranor.eNet.Messenger;
using System;
using System.IO;

namespace Telranor.eNet.Telemetry.Ralberen.Control
{
    public static class Helpers
    {
        public static void Attach12LeadReports(PatientRecord patientRecord, IAttachmentCallback attachmentCallback, AttachmentManager attachmentManager)
        {
            // Each report is handled in its own try block, so a parse, decode or write failure
            // skips only that report.
            foreach (Report report in patientRecord.Reports)
            {
                try
                {
                    string fileName = report.FileName;
                    // With no supplied name, one is built from type, parsed time and lowercased
                    // format; a format whose text is PDF yields the extension ".pdf".
                    if (string.IsNullOrEmpty(fileName))
                    {
                        string time = string.Format("{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Parse(report.Time));
                        fileName = string.Format("{0}_{1}.{2}", report.Type, time, report.Format.ToString().ToLower());
                    }
                    // The file name can come from the report itself, so it is resolved against the
                    // directory and rejected if it points outside it.
                    string attachmentPath = CombineWithinDirectory(attachmentManager.DecryptedDirectory, fileName);
                    File.WriteAllBytes(attachmentPath, Convert.FromBase64String(report.Content));
                    attachmentManager.ProcessAttachment(attachmentCallback, new Attachment(attachmentPath, false), true);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error decoding LIFENET attachment from " + report.Time + " for record id: " + patientRecord.RecordId);
                }
            }
        }

        public static void Attach12Lead(Get12LeadResponse get12LeadResponse, IAttachmentCallback attachmentCallback, AttachmentManager attachmentManager)
        {
            try
            {
                // The time is converted to the local clock before formatting, so the name shows
                // local time rather than UTC.
                string time = string.Format("{0:yyyy-MM-dd_HH-mm-ss}", get12LeadResponse.CapturedTime.ToLocalTime());
                string fileName = "12-Lead_" + time + "." + get12LeadResponse.TwelveLeadFormat.ToLower();
                string attachmentPath = Path.Combine(attachmentManager.DecryptedDirectory, fileName);
                File.WriteAllBytes(attachmentPath, Convert.FromBase64String(get12LeadResponse.Base64Encoded12Lead));
                attachmentManager.ProcessAttachment(attachmentCallback, new Attachment(attachmentPath, false), true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, string.Format("Error decoding Zentevik attachment captured at {0} for incident id '{1}' and event id '{2}'", 
                    get12LeadResponse.CapturedTime, get12LeadResponse.IncidentId, get12LeadResponse.EventId));
            }
        }

        public static void Attach12Lead(string attachmentPath, RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem item, IAttachmentCallback attachmentCallback, AttachmentManager attachmentManager)
        {
            try
            {
                // Metadata entry 2 is read as the capture time; the log message below reads entry
                // 0 as the id and entry 1 as the case id.
                string time = string.Format("{0:yyyy-MM-dd_HH-mm-ss}",
                        DateTime.Parse(item.Metadata[2].Value).ToLocalTime());
                string fileName = "12-Lead_" + time + ".pdf";
                string newAttachmentPath = Path.Combine(attachmentManager.DecryptedDirectory, fileName);
                // The file is moved, not copied, so the source path no longer exists once this
                // step succeeds.
                File.Move(attachmentPath, newAttachmentPath);
                attachmentManager.ProcessAttachment(attachmentCallback, new Attachment(newAttachmentPath, false), true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error attaching Ralberen 12 lead captured at " + item.Metadata[2].Value + " with Id " 
                    + item.Metadata[0].Value + " for Ralberen Case Id " + item.Metadata[1].Value);
            }
        }

        /// <summary>
        /// Throws when the combined path resolves outside the directory; otherwise it returns the
        /// combined path without normalizing it.
        /// </summary>
        private static string CombineWithinDirectory(string directory, string fileName)
        {
            string combined = Path.Combine(directory, fileName);
            // An empty directory is treated as the current working directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator makes "/x/dir" fail to match a sibling such as
            // "/x/dir2/file".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(combined);
            // The comparison ignores case, so paths that differ only in letter case count as
            // inside.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Report file name '" + fileName + "' resolves outside the attachment directory.");
            }
            return combined;
        }

        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
