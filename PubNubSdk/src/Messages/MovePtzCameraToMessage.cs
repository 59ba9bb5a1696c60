/*
 * Commands a PTZ camera to move to pan, tilt and zoom positions at an optional speed; all four are
 * nullable, and ToString leaves Speed out.
 */
namespace PubNubSdk.Messages
{
    public class MovePtzCameraToMessage : Message
    {
        public MovePtzCameraToMessage()
        {
            Type = MessageType.MovePtzCameraTo;
        }

        public float? PanPosition { get; set; }
        public float? TiltPosition { get; set; }
        public float? ZoomPosition { get; set; }
        public float? Speed { get; set; }

        public override string ToString()
        {
            return $"MovePtzCameraTo: {PanPosition}, {TiltPosition}, {ZoomPosition}";
        }
    }
}
