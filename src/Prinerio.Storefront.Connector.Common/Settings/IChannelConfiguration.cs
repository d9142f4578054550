/*
 * Exposes the store id, which the tests copy into each import context.
 */
namespace Prinerio.Storefront.Connector.Settings
{
    public interface IChannelConfiguration
    {
        string StoreId { get; }
    }
}
