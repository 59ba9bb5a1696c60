/*
 * Converts attachment type ids to names and back using the DictionaryEnum helpers, and classifies
 * file extensions into attachment types. Names match the id names exactly, so a name read back by
 * NameToId returns the same id.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Enums
{
	public class AttachmentType : DictionaryEnum
	{
        private static readonly Dictionary<AttachmentTypeId, string> _idToNames = new Dictionary<AttachmentTypeId, string>
        {
            { AttachmentTypeId.Undefined, "Undefined" },
            { AttachmentTypeId.CameraImage, "CameraImage" },
            { AttachmentTypeId.AlbumImage, "AlbumImage" },
            { AttachmentTypeId.Video, "Video" },
            { AttachmentTypeId.Audio, "Audio" },
            { AttachmentTypeId.MonitorData, "MonitorData" },       // Vital Signs Monitor Data
            { AttachmentTypeId.Vitals, "Vitals" },                  // Ralberen Vitals
            { AttachmentTypeId.Form, "Form" }
        };

        #region "Static utilities methods"

        public static AttachmentTypeId NameToId(string name)
        {
            // Matching ignores case. A null or unknown name gives Undefined.
            return NameToId(_idToNames, name, AttachmentTypeId.Undefined);
        }

        public static string IdToName(AttachmentTypeId attachmentTypeId)
        {
            // An id missing from the table gives the name "Undefined".
            return IdToName(_idToNames, attachmentTypeId, AttachmentTypeId.Undefined);
        }

        public static AttachmentTypeId ExtensionToAttachmentTypeId(string extension)
        {
            // Leading dots are trimmed and the text is lowercased, so ".JPG", "jpg" and "..jpg"
            // all classify the same way. A null extension stays null and ends up as Undefined.
            extension = extension?.TrimStart('.').ToLower();

            switch (extension)
            {
                case "aac":
                case "amr":
                case "caf":
                case "mp3":
                case "wav":
                    return AttachmentTypeId.Audio;

                case "3gp":
                case "avi":
                case "m4a":
                case "mkv":
                case "mov":
                case "mp4":
                case "mpeg":
                case "ts":
                case "webm":
                case "wmv":
                    return AttachmentTypeId.Video;

                case "bmp":
                case "jpg":
                case "jpeg":
                case "gif":
                case "png":
                case "tif":
                case "tiff":
                case "webp":
                    // Image files are classed as AlbumImage. This method never returns
                    // CameraImage, MonitorData or Vitals.
                    return AttachmentTypeId.AlbumImage;

                case "gdf":
                case "gdt":
                    return AttachmentTypeId.Form;

                // These listed document extensions end up as Undefined, the same result as any
                // unlisted extension.
                case "config":
                case "doc":
                case "docx":
                case "htm":
                case "html":
                case "log":
                case "pdf":
                case "ppt":
                case "txt":
                case "tgz":
                case "xls":
                case "xml":
                default:
                    break;
            }

            return AttachmentTypeId.Undefined;
        }
        #endregion
    }
}
