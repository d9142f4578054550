/*
 * Records listing outcomes. The mark calls take serialized listings as they appear in a product's
 * SerializedListings, and StorePublishedIds records which product ids are published for a catalog
 * and language.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common
{
    public interface IProductListingRepository
    {
        void StorePublishedIds(string catalogId, string language, IEnumerable<string> products);

        void MarkListingsAsInProgress(params string[] serializedListings);

        void MarkListingsAsFailed(string errorMessage, params string[] serializedListings);

        void MarkListingsAsSuccess(params string[] serializedListings);
    }
}
