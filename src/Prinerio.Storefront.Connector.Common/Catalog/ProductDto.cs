/*
 * A product as staged: its ids, categories, variations, properties, relations and listings by
 * locale. Program reads CatalogId, RecordId and SerializedListings back from the staged JSON, so
 * those property names are part of the staging document format.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductDto
    {
        public string RecordId { get; set; }

        public string ProductName { get; set; }

        public string CategoryId { get; set; }

        public string CatalogId { get; set; }

        public List<string> Categories { get; set; }

        public VariationDto[] Variations { get; set; }

        public ICollection<IPropertyDto> Properties { get; set; }

        public ICollection<IRelationDto> Relations { get; set; }

        /// <summary>The product's listings by locale, each a serialized list of listings.</summary>
        public Dictionary<string, string> SerializedListings { get; set; }
    }
}
