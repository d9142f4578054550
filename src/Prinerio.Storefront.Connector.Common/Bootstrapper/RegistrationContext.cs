/*
 * Wraps a StructureMap configuration expression so that module registration code can add its
 * registrations to the container being built.
 */
using StructureMap;

namespace Prinerio.Storefront.Connector.Bootstrapper
{
    public class RegistrationContext
    {
        public RegistrationContext(ConfigurationExpression configurationExpression)
        {
            ConfigurationExpression = configurationExpression;
        }

        public ConfigurationExpression ConfigurationExpression { get; }
    }
}
