/*
 * Keeps one static SimpleInjector container, built by the static constructor with IAccuVentParser
 * mapped to AccuVentParser; Override can replace registrations until the container locks, and
 * CreateInstance resolves services from it.
 */
using SimpleInjector;
using SimpleInjector.Advanced;

namespace RALBEREN.EvmeFen.Parser
{

    public static class Resolver
    {
        static Container _container;

        static Resolver()
        {
            Initialize();
        }

        /// <summary>
        /// https://simpleinjector.readthedocs.io/en/latest/advandvalidation.html#locked-submit
        /// Use Override( typeof( CallManagerQuery), typeof( MySuperCallManagerQuery)) to break in third party overrides to the internal services.
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <typeparam name="TImplementation"></typeparam>
        public static void Override<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            // SimpleInjector locks the container on its first resolve, so later overrides are
            // silently skipped.
            if (!_container.IsLocked)
            {
                // Without this, registering an already registered service such as IAccuVentParser
                // would throw.
                _container.Options.AllowOverridingRegistrations = true;
                _container.Register<TService, TImplementation>();
            }
        }

        internal static TService CreateInstance<TService>() where TService : class =>
            _container.GetInstance<TService>();

        internal static void Initialize()
        {
            _container = new Container();
            _container.Register<IAccuVentParser, AccuVentParser>();
        }
    }
}
