namespace PubNubSdk
{
    public enum DeviceType
    {
        /// <summary>
        /// Because of this fallback, Undefined makes PubNubMessage fill the Apple, Windows and
        /// Android sections at once.
        /// </summary>
        Undefined, // If this device has no info on which devices the Device supports, send to all device types
        Windows,
        iOS,
        Android,
        // Names the program uses for the same values.
        Unknown = Undefined,
        Apple = iOS,
        Dispatcher = Windows,
        Monitor = Windows,
        DASHBOARD = Windows
    }
}
