/*
 * Event type ids start at 1 with Undefined, so Button is 2 and CaseType is 13.
 */
namespace Telranor.eNet.Workflow.Enums
{
    public enum EventTypeId
    {
        Undefined = 1, Button, CaseStatus, FieldValue, Attachment, Custom, Metrics, Notification,
        Chat, Tracking, Acknowledge, VideoCall, CaseType
    }
}
