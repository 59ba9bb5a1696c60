/*
 * Decodes base64 12-lead report payloads into files in the attachment manager's decrypted
 * directory, then hands each written file to the attachment manager. Both public entry points
 * follow the same steps: build a file name, resolve it through CombineInDirectory so it cannot
 * land outside that directory, write the decoded bytes, then call ProcessAttachment. Failures are
 * logged and not rethrown, so callers never see an exception from either entry point.
 */
using System;
using System.IO;
using Convert = System.Convert;
using VelnoTor.Lifenet;
using VelnoTor.Zentevik;
using Telranor.eNet.Messenger;
using NLog;

namespace Telranor.eNet.Telemetry
{
    public static class Helpers
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static void Attach12LeadReports(PatientRecord patientRecord, IAttachmentCallback attachmentCallback, AttachmentManager attachmentManager)
        {
            // Each report is handled in its own try block, so a bad time string, bad base64 or
            // rejected file name for one report is logged and the loop moves on to the next
            // report.
            foreach (Report report in patientRecord.Reports)
            {
                try
                {
                    string filename = report.FileName;
                    // A report without a file name gets one built from its type, parsed capture
                    // time and lowercased format. For example, type X with format Pdf becomes
                    // X_yyyy-MM-dd_HH-mm-ss.pdf, with the parsed time filled in.
                    if (string.IsNullOrEmpty(filename))
                    {
                        string dateStr = string.Format("{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Parse(report.Time));
                        filename = string.Format("{0}_{1}.{2}", report.Type, dateStr, report.Format.ToString().ToLower());
                    }
                    string path = CombineInDirectory(attachmentManager.DecryptedDirectory, filename);
                    File.WriteAllBytes(path, Convert.FromBase64String(report.Content));
                    attachmentManager.ProcessAttachment(attachmentCallback, new Attachment(path, false), true);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error decoding LIFENET attachment from " + report.Time + " for record id: " + patientRecord.RecordId);
                }
            }
        }

        public static void Attach12Lead(Get12LeadResponse get12LeadResponse, IAttachmentCallback attachmentCallback, AttachmentManager attachmentManager)
        {
            try
            {
                // The captured time is converted with ToLocalTime before formatting, so the name
                // shows the local clock time in the same yyyy-MM-dd_HH-mm-ss pattern used for
                // reports.
                string dateStr = String.Format("{0:yyyy-MM-dd_HH-mm-ss}", get12LeadResponse.CapturedTime.ToLocalTime());
                string filename = "12-Lead_" + dateStr + "." + get12LeadResponse.TwelveLeadFormat.ToLower();
                string path = CombineInDirectory(attachmentManager.DecryptedDirectory, filename);
                File.WriteAllBytes(path, Convert.FromBase64String(get12LeadResponse.Base64Encoded12Lead));
                attachmentManager.ProcessAttachment(attachmentCallback, new Attachment(path, false), true);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error decoding Zentevik attachment captured at " + get12LeadResponse.CapturedTime + " for incident id '" + get12LeadResponse.IncidentId + "' and event id '" + get12LeadResponse.EventId + "'");
            }
        }

        /// <summary>
        /// Returns Path.Combine(directory, filename) only if its full path lies inside the
        /// directory, and throws IOException otherwise. The base gets exactly one trailing
        /// separator, so a sibling named att2 does not pass a prefix check against att. With
        /// directory att, the name ..\x.pdf resolves beside att and throws. An empty directory
        /// means the current directory, and a rooted filename, which Path.Combine returns
        /// unchanged, fails the same check.
        /// </summary>
        private static string CombineInDirectory(string directory, string filename)
        {
            string path = Path.Combine(directory, filename);
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Attachment file name '" + filename + "' resolves outside the attachment directory.");
            }
            return path;
        }
    }
}
