/*
 * Lets a project register StructureMap dependencies in the global container and in its module
 * container.
 */
using StructureMap;

namespace Prinerio.Storefront.Connector.Bootstrapper
{
    public interface IProjectDependencyRegistration
    {
        void RegisterDependenciesInGlobalContainer(ConfigurationExpression configuration);

        void RegisterDependenciesInModuleContainer(RegistrationContext context);
    }
}
