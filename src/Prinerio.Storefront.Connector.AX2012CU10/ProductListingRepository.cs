/*
 * Passes storefront publishing calls to the retail SDK Publisher for one online channel. The
 * constructor parses the channel's store id as a long and creates the Publisher that every other
 * method shares. StorePublishedIds turns string catalog and product ids into listing identities.
 * The three Mark methods deserialize batches of serialized Listing arrays, flatten them, and
 * report one status per listing through a single publisher call. Any id string that is not a long
 * raises InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Settings;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;
using Microsoft.Dynamics.Retail.Channels;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;

namespace Prinerio.Storefront.Connector.AX2012CU10
{
    public class ProductListingRepository : IProductListingRepository
    {
        private readonly ISerializer _serializer;
        private readonly Publisher _publisher;

        public ProductListingRepository(System.Configuration.Configuration configuration, PublishingConfiguration publishingConfiguration, IChannelConfiguration channelConfiguration, ISerializer serializer)
        {
            // Assigned before the null checks, but a null serializer still makes the constructor
            // throw, so no instance is left holding it.
            _serializer = serializer;

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (publishingConfiguration == null)
            {
                throw new ArgumentNullException("publishingConfiguration");
            }

            if (channelConfiguration == null)
            {
                throw new ArgumentNullException("channelConfiguration");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            // Runs before the Publisher is built, so a bad StoreId such as "store1" fails
            // construction, while "12345" gives 12345.
            long storeId = ParseStoreId(channelConfiguration.StoreId);

            _publisher = new Publisher(configuration, publishingConfiguration, storeId);
        }

        public void StorePublishedIds(string catalogId, string language, IEnumerable<string> products)
        {
            // Select is lazy, so catalogId is parsed again for each product, and a non-numeric id
            // only throws when the sequence is enumerated during the publisher call below. Tag is
            // always set to an empty string.
            var listings = products.Select(product => new ListingIdentity
            {
                CatalogId = ParseCatalogId(catalogId),
                LanguageId = language,
                ProductId = ParseProductId(product),
                Tag = string.Empty
            });

            _publisher.StorePublishedIds(listings);
        }

        public void MarkListingsAsInProgress(params string[] serializedListings)
        {
            // Each string holds a serialized Listing array. SelectMany flattens them, so two
            // strings holding 3 and 2 listings give 5. Deserialization is deferred until the
            // status loop enumerates them.
            var listings = serializedListings.SelectMany(x => _serializer.Deserialize<Listing[]>(x));

            UpdateListingPublishingStatus(listings, ProductListingStatus.InProgress);
        }

        public void MarkListingsAsFailed(string errorMessage, params string[] serializedListings)
        {
            var listings = serializedListings.SelectMany(x => _serializer.Deserialize<Listing[]>(x));

            UpdateListingPublishingStatus(listings, ProductListingStatus.Failed, errorMessage);
        }

        public void MarkListingsAsSuccess(params string[] serializedListings)
        {
            var listings = serializedListings.SelectMany(x => _serializer.Deserialize<Listing[]>(x));

            UpdateListingPublishingStatus(listings, ProductListingStatus.Successful);
        }

        /// <summary>
        /// Collects every status first and then makes one publisher call. errorMessage is used only
        /// for Failed. A status outside the three cases adds nothing, and empty input sends an
        /// empty list.
        /// </summary>
        private void UpdateListingPublishingStatus(IEnumerable<Listing> listings, ProductListingStatus status, string errorMessage = null)
        {
            var statusList = new List<ListingPublishStatus>();

            foreach (var listing in listings)
            {
                switch (status)
                {
                    case ProductListingStatus.Successful:
                        statusList.Add(listing.CreateStatusSuccessfullyPublished());
                        break;
                    case ProductListingStatus.Failed:
                        statusList.Add(listing.CreateStatusFailedToPublish(errorMessage));
                        break;
                    case ProductListingStatus.InProgress:
                        statusList.Add(listing.CreateStatusPublishInProgress());
                        break;
                    default:
                        break;
                }
            }

            _publisher.UpdateListingPublishingStatus(statusList);
        }

        private long ParseStoreId(string storeId)
        {
            const string message = "StoreId has to be a long. For AX2012 R3 CU10 it should be the online channel record id";

            return Parse(storeId, message);
        }

        private long ParseProductId(string productId)
        {
            const string message = "ProductId has to be a long in AX2012 R3 CU10";

            return Parse(productId, message);
        }

        private long ParseCatalogId(string catalogId)
        {
            const string message = "CatalogId has to be a long in AX2012 R3 CU10";

            return Parse(catalogId, message);
        }

        /// <summary>
        /// TryParse rejects null, empty, non-numeric and out-of-range text. For example, "42" gives
        /// 42, while "9223372036854775808" exceeds long.MaxValue and throws with the caller's
        /// message.
        /// </summary>
        private long Parse(string toParse, string message)
        {
            long converted;
            if (!long.TryParse(toParse, out converted))
            {
                throw new InvalidDataException(message);
            }

            return converted;
        }
    }
}
