/*
 * A product kit as staged: its ids, categories, component groups, properties and relations. In
 * ProductKitToVariationMap, a key of 10 with the value [21, 22] means that kit variant 10 is made
 * up of variants 21 and 22.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductKitDto
    {
        public string RecordId { get; set; }

        public string ProductKitName { get; set; }

        public string CategoryId { get; set; }

        public string CatalogId { get; set; }

        public List<string> Categories { get; set; }

        public List<ProductKitGroup> ProductKitGroups { get; set; }

        public ICollection<IPropertyDto> Properties { get; set; }

        public ICollection<IRelationDto> Relations { get; set; }

        /// <summary>The components of each kit variant, by kit variant.</summary>
        public IDictionary<long, IEnumerable<long>> ProductKitToVariationMap { get; set; }
    }
}
