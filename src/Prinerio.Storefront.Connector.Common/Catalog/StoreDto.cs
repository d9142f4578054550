/*
 * A store's name and record id together with its properties.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class StoreDto
    {
        public string Name { get; set; }

        public string RecordId { get; set; }

        public ICollection<IPropertyDto> Properties { get; set; }
    }
}
