/*
 * Supplies the commerce runtime that serves a given channel id.
 */
using Microsoft.Dynamics.Commerce.Runtime;

namespace Prinerio.Storefront.Connector.AX2012CU10
{
    public interface ICommerceRuntimeFactory
    {
        CommerceRuntime GetRuntime(long channelId);
    }
}
