/*
 * Pairs an entry's record id with its media items.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class EntryMediaDto
    {
        public string RecordId { get; set; }

        public MediaDto[] Media { get; set; }
    }
}
