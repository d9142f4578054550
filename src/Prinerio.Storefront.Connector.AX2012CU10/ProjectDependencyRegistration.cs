/*
 * Registers the connector's AX2012 CU10 implementations with StructureMap. The global-container
 * hook adds nothing. The module container receives one fixed PublishingConfiguration instance and
 * maps the connection, runtime-factory and listing-repository interfaces to their concrete
 * classes. Both methods are virtual so subclasses can change the registrations.
 */
using Prinerio.Storefront.Connector.Bootstrapper;
using Prinerio.Storefront.Connector.Common;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;
using StructureMap;

namespace Prinerio.Storefront.Connector.AX2012CU10
{
    public class ProjectDependencyRegistration : IProjectDependencyRegistration
    {
        public virtual void RegisterDependenciesInGlobalContainer(ConfigurationExpression configuration)
        {
        }

        public virtual void RegisterDependenciesInModuleContainer(RegistrationContext context)
        {
            // This single instance is returned for every PublishingConfiguration request, so each
            // ProductListingRepository the container builds gets the same settings.
            var configuration = new PublishingConfiguration(100, 100, false, 100, false, true);

            context.ConfigurationExpression.For<PublishingConfiguration>().Use(configuration);

            context.ConfigurationExpression.For<IConnectionFactory>().Use<SqlConnectionFactory>();

            context.ConfigurationExpression.For<ICommerceRuntimeFactory>().Use<CommerceRuntimeFactory>();

            context.ConfigurationExpression.For<IProductListingRepository>().Use<ProductListingRepository>();
        }
    }
}
