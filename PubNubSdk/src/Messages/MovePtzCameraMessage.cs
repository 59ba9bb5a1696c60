/*
 * Commands a PTZ camera to move at nullable pan, tilt and zoom speeds; ToString prints an unset
 * speed as empty text.
 */
namespace PubNubSdk.Messages
{
    public class MovePtzCameraMessage : Message
    {
        public MovePtzCameraMessage()
        {
            Type = MessageType.MovePtzCamera;
        }

        public float? PanSpeed { get; set; }
        public float? TiltSpeed { get; set; }
        public float? ZoomSpeed { get; set; }

        public override string ToString()
        {
            return $"MovePtzCamera: {PanSpeed}, {TiltSpeed}, {ZoomSpeed}";
        }
    }
}
