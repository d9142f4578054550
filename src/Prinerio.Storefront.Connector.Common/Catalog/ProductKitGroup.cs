/*
 * A named group of a kit's components, each listed by its record id.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class ProductKitGroup
    {
        public string GroupName { get; set; }

        public List<string> RecordIds { get; set; }
    }
}
