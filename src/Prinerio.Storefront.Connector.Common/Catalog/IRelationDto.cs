/*
 * Links a product to another product's record id under a relation name.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public interface IRelationDto
    {
        string RelationName { get; }

        string RelatedProductRecordId { get; }
    }
}
