// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's e-commerce publishing SDK: it publishes from, and records into, the channel database file.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.Data;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing
{
    /// <summary>The publishing settings. The stand-in uses only the first: the number of products a page.</summary>
    public class PublishingConfiguration
    {
        public PublishingConfiguration(int pageSize, int unusedSize, bool unusedFlag, int unusedCount, bool unusedOption, bool unusedSetting)
        {
            PageSize = pageSize;
        }

        internal int PageSize { get; }
    }

    public class PublishingParameters
    {
        public IEnumerable<Category> Categories { get; set; }

        public Dictionary<long, IEnumerable<AttributeCategory>> CategoriesAttributes { get; set; }
    }

    public interface IChannelPublisher
    {
        void OnChannelInformationAvailable(PublishingParameters parameters, bool isPublishingRequested);

        void OnValidateProductAttributes(IEnumerable<AttributeProduct> attributes);
    }

    public interface ICatalogPublisher
    {
        void OnChangedProductsFound(ChangedProductsSearchResult changedProducts, int pageNumberInCatalog, long catalogId);

        void OnCatalogReadCompleted(long catalogId, Publisher publisher);

        void OnDeleteProductsByCatalogIdRequested(Dictionary<string, List<long>> catalogs);

        void OnDeleteProductsByLanguageIdRequested(Dictionary<string, List<string>> languageIds);

        void OnDeleteIndividualProductsRequested(IList<ListingIdentity> ids);
    }

    public class Publisher
    {
        private const string ConnectionStringName = "CommerceRuntimeConnectionString";
        private readonly string _connectionString;
        private readonly PublishingConfiguration _publishingConfiguration;
        private readonly long _storeId;

        public Publisher(System.Configuration.Configuration configuration, PublishingConfiguration publishingConfiguration, long storeId)
        {
            var connectionString = configuration.ConnectionStrings.ConnectionStrings[ConnectionStringName]
                ?? throw new ArgumentException("Missing connection string named " + ConnectionStringName, nameof(configuration));
            _connectionString = connectionString.ConnectionString;
            _publishingConfiguration = publishingConfiguration;
            _storeId = storeId;
        }

        public void PublishChannel(IChannelPublisher channelPublisher)
        {
            var database = Open();
            channelPublisher.OnChannelInformationAvailable(new PublishingParameters { Categories = database.Categories, CategoriesAttributes = database.CategoriesAttributes }, true);
        }

        /// <summary>Hands on each catalog's products page by page, then the listings stored as published whose product has left the catalog.</summary>
        public void PublishCatalog(ICatalogPublisher catalogPublisher)
        {
            foreach (var catalog in Open().Catalogs)
            {
                // The stand-in tracks no changes: every product counts as changed.
                var pageNumber = 0;
                foreach (var page in catalog.Products.Chunk(_publishingConfiguration.PageSize))
                {
                    foreach (var product in page)
                    {
                        product.CatalogId = catalog.RecordId;
                    }

                    catalogPublisher.OnChangedProductsFound(new ChangedProductsSearchResult { Results = page.ToList() }, ++pageNumber, catalog.RecordId);
                }

                catalogPublisher.OnCatalogReadCompleted(catalog.RecordId, this);

                var database = Open();
                var removed = database.PublishedListings
                                      .Where(listing => listing.CatalogId == catalog.RecordId && catalog.Products.All(product => product.RecordId != listing.ProductId))
                                      .ToList();
                if (removed.Any())
                {
                    catalogPublisher.OnDeleteIndividualProductsRequested(removed);
                    database.PublishedListings.RemoveAll(removed.Contains);
                    database.Save();
                }
            }
        }

        public void StorePublishedIds(IEnumerable<ListingIdentity> ids)
        {
            var database = Open();
            foreach (var id in ids)
            {
                database.PublishedListings.RemoveAll(listing => listing.IsSameListing(id));
                database.PublishedListings.Add(id);
            }

            database.Save();
        }

        /// <summary>Records each listing's status in place of its earlier one.</summary>
        public void UpdateListingPublishingStatus(IEnumerable<ListingPublishStatus> statuses)
        {
            var database = Open();
            foreach (var status in statuses)
            {
                database.ListingStatuses.RemoveAll(earlier => earlier.Listing.IsSameListing(status.Listing));
                database.ListingStatuses.Add(status);
            }

            database.Save();
        }

        private ChannelDatabase Open()
        {
            var database = ChannelDatabase.Open(_connectionString);
            database.GetOnlineChannel(_storeId);
            return database;
        }
    }
}
