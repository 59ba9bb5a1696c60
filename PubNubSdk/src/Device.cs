/*
 * Pairs a device id with a platform type and expands one id or a list of ids into Device objects
 * that all share the given type.
 */
using System.Collections.Generic;

namespace PubNubSdk
{
    public class Device
    {
        public int Id { get; set; }
        public DeviceType Type { get; set; }

        public static List<Device> From(int deviceId, DeviceType deviceType = DeviceType.Undefined)
        {
            return From(new List<int> { deviceId }, deviceType);
        }

        /// <summary>
        /// Keeps the input order, and an empty list gives an empty result; a null list throws when
        /// foreach starts.
        /// </summary>
        public static List<Device> From(List<int> deviceIds, DeviceType deviceType = DeviceType.Undefined)
        {
            var returnValue = new List<Device>();

            foreach (var deviceId in deviceIds)
            {
                returnValue.Add(new Device { Id = deviceId, Type = deviceType });
            }

            return returnValue;
        }
    }
}
