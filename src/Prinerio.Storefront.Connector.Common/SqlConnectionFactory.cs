/*
 * Implements the empty IConnectionFactory interface and adds no members.
 */
namespace Prinerio.Storefront.Connector.Common
{
    public class SqlConnectionFactory : IConnectionFactory
    {
    }
}
