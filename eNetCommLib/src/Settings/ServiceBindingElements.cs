using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace eNetCommLib.Settings
{
    /// <summary>
    /// A service's basic HTTP binding configuration, written into a new eNetCommLib.dll.config
    /// under its name. GetBinding builds the binding from the file's entry of that name (or from
    /// this default when the file lacks it) and marks the service active.
    /// </summary>
    internal abstract class BasicHttpServiceBindingElement : BasicHttpBindingElement
    {
        public bool IsActive { get; set; }

        protected BasicHttpServiceBindingElement(string name, BasicHttpSecurityMode securityMode)
            : base(name)
        {
            Security.Mode = securityMode;
        }

        public Binding GetBinding(BindingsSection bindingsSection)
        {
            BasicHttpBindingElement element = bindingsSection?.BasicHttpBinding.Bindings
                .Cast<BasicHttpBindingElement>().FirstOrDefault(b => b.Name == Name) ?? this;
            var binding = new BasicHttpBinding();
            element.ApplyConfiguration(binding);
            binding.Name = Name;
            IsActive = true;
            return binding;
        }

        public EnetServiceSettings GetServiceSettings()
        {
            return new EnetServiceSettings { Name = Name, IsSecure = Security.Mode != BasicHttpSecurityMode.None };
        }
    }

    /// <summary>
    /// The WS-HTTP counterpart of BasicHttpServiceBindingElement.
    /// </summary>
    internal abstract class WSHttpServiceBindingElement : WSHttpBindingElement
    {
        public bool IsActive { get; set; }

        protected WSHttpServiceBindingElement(string name, SecurityMode securityMode)
            : base(name)
        {
            Security.Mode = securityMode;
        }

        public Binding GetBinding(BindingsSection bindingsSection)
        {
            WSHttpBindingElement element = bindingsSection?.WSHttpBinding.Bindings
                .Cast<WSHttpBindingElement>().FirstOrDefault(b => b.Name == Name) ?? this;
            // Copied by hand: Mono does not implement WSHttpBindingElement.ApplyConfiguration.
            var binding = new WSHttpBinding(element.Security.Mode)
            {
                Name = Name,
                MaxReceivedMessageSize = element.MaxReceivedMessageSize,
                OpenTimeout = element.OpenTimeout,
                CloseTimeout = element.CloseTimeout,
                SendTimeout = element.SendTimeout,
                ReceiveTimeout = element.ReceiveTimeout
            };
            IsActive = true;
            return binding;
        }

        public EnetServiceSettings GetServiceSettings()
        {
            return new EnetServiceSettings { Name = Name, IsSecure = Security.Mode != SecurityMode.None };
        }
    }
}
