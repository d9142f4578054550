/*
 * The kinds of staged document; Program reads back only the documents of type Product.
 */
namespace Prinerio.Storefront.Connector.Common.Staging
{
    public enum StagingType
    {
        ChannelDto,
        Catalog,
        CategoryMedia,
        Product,
        ProductKit,
        ProductMedia,
        ProductKitMedia,
        VariantMedia,
        ProductDeletion
    }
}
