using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class CategoryNodeDto
    {
        public string Name { get; set; }

        /// <summary>The record id of the parent category, null for a root category.</summary>
        public string ParentCategory { get; set; }

        public string RecordId { get; set; }

        public ICollection<IPropertyDto> Properties { get; set; }
    }
}
