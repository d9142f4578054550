/*
 * One variant of a product, with its record id, its product number and its own properties.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class VariationDto
    {
        public string RecordId { get; set; }

        public string ProductNumber { get; set; }

        public ICollection<IPropertyDto> Properties { get; set; }
    }
}
