using System;
using System.Linq;

namespace Domain
{
    /// <summary>
    /// A persistable BTST communication object.
    /// </summary>
    public class DeviceConnection
    {

        public String Name { get; set; }
        public Boolean Default { get; set; }
        public String HostName { get; set; }
        public String IpAddress { get; set; }
        public String Serial { get; set; }
        public String ClientId { get; set; }
        public String Password { get; set; }
        public Boolean ManualEntry { get; set; }
        public Boolean Discovered { get; set; }
        /// <summary>
        /// This will be initialized once and only once.
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// This will be set whenever the connection is modified.
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// This will determine the age (a TimeSpan) from the current time
        /// and the creation time.
        /// </summary>
        public TimeSpan Age { get { return DateTime.Now - CreationTime; } }
        /// <summary>
        /// This will determine the age (a TimeSpan) from the current time
        /// and the last modified time.
        /// </summary>
        public TimeSpan ModificationAge { get { return DateTime.Now - LastModified; } }
 
        public DeviceConnection( String name, Boolean defaultDev, String hostName, String ipAddress, String serial, String clientId, String password, Boolean manualEntry )
        {
            this.Name = name;
            Default = defaultDev;
            HostName = hostName;
            IpAddress = ipAddress;
            Serial = serial;
            ClientId = clientId;
            Password = password;
            ManualEntry = manualEntry;
            // A new connection is never marked discovered, and LastModified stays unset until
            // Modify is called.
            Discovered = false;
            CreationTime = DateTime.Now;
        }

        /// <summary>
        /// Copies every field except ManualEntry and CreationTime, so the creation time is kept. It
        /// returns this so calls can be chained, and newDevice must not be null.
        /// </summary>
        public DeviceConnection Modify(DeviceConnection newDevice)
        {
            this.Name = newDevice.Name;
            this.Default = newDevice.Default;
            this.HostName = newDevice.HostName;
            this.IpAddress = newDevice.IpAddress;
            this.Serial = newDevice.Serial;
            this.ClientId = newDevice.ClientId;
            this.Password = newDevice.Password;
            this.Discovered = newDevice.Discovered;
            this.LastModified = DateTime.Now;

            return this;
        }

        public override string ToString()
        {
            return Name + (Default ? @" (default)" : "") + (Discovered ? @" (discovered)" : "");
        }
    }
}
