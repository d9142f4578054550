/*
 * A flat array of category nodes; each node names its parent by record id.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class CategoryTreeDto
    {
        public CategoryTreeDto(CategoryNodeDto[] categories)
        {
            Categories = categories;
        }

        public CategoryNodeDto[] Categories { get; }
    }
}
