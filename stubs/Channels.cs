// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's Microsoft.Dynamics.Retail.Channels: a product's listings and their publishing statuses.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Retail.Channels
{
    /// <summary>A product of a catalog, listed in one locale.</summary>
    public class Listing
    {
        public long ProductId { get; set; }

        public long CatalogId { get; set; }

        public string Locale { get; set; }

        /// <summary>Gives one listing for each language of the product's property translations.</summary>
        public static IEnumerable<Listing> GetListings(Product product)
        {
            return product.ProductProperties
                          .Select(translation => translation.TranslationLanguage)
                          .Distinct()
                          .Select(language => new Listing { ProductId = product.RecordId, CatalogId = product.CatalogId, Locale = language })
                          .ToList();
        }

        public ListingPublishStatus CreateStatusSuccessfullyPublished()
        {
            return CreateStatus("Published", null);
        }

        public ListingPublishStatus CreateStatusFailedToPublish(string message)
        {
            return CreateStatus("FailedToPublish", message);
        }

        public ListingPublishStatus CreateStatusPublishInProgress()
        {
            return CreateStatus("PublishInProgress", null);
        }

        private ListingPublishStatus CreateStatus(string status, string message)
        {
            return new ListingPublishStatus
            {
                Listing = new ListingIdentity { CatalogId = CatalogId, ProductId = ProductId, LanguageId = Locale, Tag = string.Empty },
                Status = status,
                Message = message
            };
        }
    }
}
