/*
 * An empty interface that SqlConnectionFactory implements.
 */
namespace Prinerio.Storefront.Connector.Common
{
    public interface IConnectionFactory
    {
    }
}
