/*
 * Three listing states: successful, failed, or still in progress.
 */
namespace Prinerio.Storefront.Connector.AX2012CU10
{
    public enum ProductListingStatus
    {
        Successful,
        Failed,
        InProgress
    }
}
