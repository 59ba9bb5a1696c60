/*
 * Unsecured counterparts of the six secure binding elements, each a sealed singleton that passes
 * its own class name and BasicHttpSecurityMode.None to BasicHttpServiceBindingElement. All six use
 * the basic-http base. That includes contact, decode, device and facility, which use the WS-http
 * base in the secure set, so switching sets changes the kind of binding as well as the security.
 * Each name carries an Unsecured prefix, so no element here shares a name with a secure one.
 */
using System.ServiceModel;

namespace eNetCommLib.Settings.Bindings
{
    // The plain-http bindings eNetSettings picks when the server address is http.

    internal sealed class UnsecuredContactServiceBasicHttpEndPoint : BasicHttpServiceBindingElement
    {
        /// <summary>
        /// Built once by static initialization; the private constructor below keeps it the only
        /// instance of this class.
        /// </summary>
        public static UnsecuredContactServiceBasicHttpEndPoint Instance { get; } = new UnsecuredContactServiceBasicHttpEndPoint();
        /// <summary>
        /// In WCF, BasicHttpSecurityMode.None means neither transport nor message security, so
        /// messages on these bindings go without encryption or signing.
        /// </summary>
        private UnsecuredContactServiceBasicHttpEndPoint() : base("UnsecuredContactServiceBasicHttpEndPoint", BasicHttpSecurityMode.None) { }
    }

    internal sealed class UnsecuredDecodeServiceBasicHttpEndPoint : BasicHttpServiceBindingElement
    {
        public static UnsecuredDecodeServiceBasicHttpEndPoint Instance { get; } = new UnsecuredDecodeServiceBasicHttpEndPoint();
        private UnsecuredDecodeServiceBasicHttpEndPoint() : base("UnsecuredDecodeServiceBasicHttpEndPoint", BasicHttpSecurityMode.None) { }
    }

    internal sealed class UnsecuredDeviceServiceBasicHttpEndPoint : BasicHttpServiceBindingElement
    {
        public static UnsecuredDeviceServiceBasicHttpEndPoint Instance { get; } = new UnsecuredDeviceServiceBasicHttpEndPoint();
        private UnsecuredDeviceServiceBasicHttpEndPoint() : base("UnsecuredDeviceServiceBasicHttpEndPoint", BasicHttpSecurityMode.None) { }
    }

    internal sealed class UnsecuredFacilityServiceBasicHttpEndPoint : BasicHttpServiceBindingElement
    {
        public static UnsecuredFacilityServiceBasicHttpEndPoint Instance { get; } = new UnsecuredFacilityServiceBasicHttpEndPoint();
        private UnsecuredFacilityServiceBasicHttpEndPoint() : base("UnsecuredFacilityServiceBasicHttpEndPoint", BasicHttpSecurityMode.None) { }
    }

    internal sealed class UnsecuredTransactionServiceBasicHttpEndPoint : BasicHttpServiceBindingElement
    {
        public static UnsecuredTransactionServiceBasicHttpEndPoint Instance { get; } = new UnsecuredTransactionServiceBasicHttpEndPoint();
        private UnsecuredTransactionServiceBasicHttpEndPoint() : base("UnsecuredTransactionServiceBasicHttpEndPoint", BasicHttpSecurityMode.None) { }
    }

    internal sealed class UnsecuredAutoCompleteSoap : BasicHttpServiceBindingElement
    {
        public static UnsecuredAutoCompleteSoap Instance { get; } = new UnsecuredAutoCompleteSoap();
        private UnsecuredAutoCompleteSoap() : base("UnsecuredAutoCompleteSoap", BasicHttpSecurityMode.None) { }
    }
}
