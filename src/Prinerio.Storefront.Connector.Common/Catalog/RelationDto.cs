/*
 * The settable form of a relation: a relation name and a related product's record id.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class RelationDto : IRelationDto
    {
        public string RelationName { get; set; }

        public string RelatedProductRecordId { get; set; }
    }
}
