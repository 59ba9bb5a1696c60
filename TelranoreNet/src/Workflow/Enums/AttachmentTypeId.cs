/*
 * Attachment type ids start at 1 with Undefined, so CameraImage is 2 and Form is 8.
 */
namespace Telranor.eNet.Workflow.Enums
{
    public enum AttachmentTypeId
    {
        Undefined = 1, CameraImage, AlbumImage, Video, Audio, MonitorData, Vitals, Form
    }
}
