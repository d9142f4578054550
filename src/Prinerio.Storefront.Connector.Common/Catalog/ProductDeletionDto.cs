/*
 * Identifies a product deletion by the product's record id, catalog id and language id.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductDeletionDto
    {
        public string RecordId { get; set; }

        public string CatalogId { get; set; }

        public string LanguageId { get; set; }
    }
}
