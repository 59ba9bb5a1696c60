/*
 * Six sealed singleton binding elements that each pass a fixed name and transport security to a
 * base constructor. Four derive from WSHttpServiceBindingElement with SecurityMode.Transport, and
 * two derive from BasicHttpServiceBindingElement with BasicHttpSecurityMode.Transport. Each class
 * has a private constructor and a static Instance property, so it has exactly one object, built by
 * its static initialization and shared by every caller. Each name string matches its class name.
 */
using System.ServiceModel;

namespace eNetCommLib.Settings.Bindings.Secure
{
    // The https bindings named by the default endpoints' BindingConfiguration.

    internal sealed class ContactServiceWSHttpEndPoint : WSHttpServiceBindingElement
    {
        public static ContactServiceWSHttpEndPoint Instance { get; } = new ContactServiceWSHttpEndPoint();
        private ContactServiceWSHttpEndPoint() : base("ContactServiceWSHttpEndPoint", SecurityMode.Transport) { }
    }

    internal sealed class DecodeServiceWSHttpEndPoint : WSHttpServiceBindingElement
    {
        public static DecodeServiceWSHttpEndPoint Instance { get; } = new DecodeServiceWSHttpEndPoint();
        private DecodeServiceWSHttpEndPoint() : base("DecodeServiceWSHttpEndPoint", SecurityMode.Transport) { }
    }

    internal sealed class DeviceServiceWSHttpEndPoint : WSHttpServiceBindingElement
    {
        public static DeviceServiceWSHttpEndPoint Instance { get; } = new DeviceServiceWSHttpEndPoint();
        private DeviceServiceWSHttpEndPoint() : base("DeviceServiceWSHttpEndPoint", SecurityMode.Transport) { }
    }

    internal sealed class FacilityServiceWSHttpEndPoint : WSHttpServiceBindingElement
    {
        public static FacilityServiceWSHttpEndPoint Instance { get; } = new FacilityServiceWSHttpEndPoint();
        private FacilityServiceWSHttpEndPoint() : base("FacilityServiceWSHttpEndPoint", SecurityMode.Transport) { }
    }

    internal sealed class TransactionServiceBasicHttpEndPoint : BasicHttpServiceBindingElement
    {
        public static TransactionServiceBasicHttpEndPoint Instance { get; } = new TransactionServiceBasicHttpEndPoint();
        /// <summary>
        /// The transaction endpoint uses the basic-http base even in this secure set, so it takes
        /// BasicHttpSecurityMode rather than SecurityMode.
        /// </summary>
        private TransactionServiceBasicHttpEndPoint() : base("TransactionServiceBasicHttpEndPoint", BasicHttpSecurityMode.Transport) { }
    }

    internal sealed class AutoCompleteSoap : BasicHttpServiceBindingElement
    {
        public static AutoCompleteSoap Instance { get; } = new AutoCompleteSoap();
        private AutoCompleteSoap() : base("AutoCompleteSoap", BasicHttpSecurityMode.Transport) { }
    }
}
