/*
 * Runs the connector's staging module outside its host. It builds a StructureMap container from
 * example settings and a console staging store, then runs the channel step and the catalog step
 * for the first configured language. It then reads the staged product documents back, marks each
 * product's listings in progress and then successful, locale by locale, and stores the published
 * product ids by catalog and locale. Main and the container share one staging repository instance,
 * so documents saved through IStagingRepository end up in the list that Main reads.
 */
using System;
using System.Configuration;
using System.Linq;
using Newtonsoft.Json.Linq;
using Prinerio.Storefront.Connector.AX2012CU10;
using Prinerio.Storefront.Connector.AX2012CU10.Staging;
using Prinerio.Storefront.Connector.Bootstrapper;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Settings;
using StructureMap;

namespace Prinerio.Storefront.Connector.Example
{
    /// <summary>Plays the connector host: loads the module, runs its staging steps, then reports the staged products as published.</summary>
    public static class Program
    {
        public static void Main()
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var stagingRepository = new ConsoleStagingRepository();
            var container = CreateContainer(configuration, stagingRepository);
            var languages = container.GetInstance<ILanguageInformation>().Languages;
            // First cannot fail here, because Split on a non-null string always returns at least
            // one entry.
            var context = new ImportContext
            {
                StoreId = container.GetInstance<IChannelConfiguration>().StoreId,
                Group = "example",
                CurrentSet = 1,
                Language = languages.First()
            };

            container.GetInstance<ChannelStagingStep>().Execute(context, null);
            container.GetInstance<CatalogStagingStep>().Execute(context, null);

            var listingRepository = container.GetInstance<IProductListingRepository>();
            // Turns each Product document's SerializedListings object into one entry per locale: a
            // product with listings for "en-us" and "da" gives two entries with the same CatalogId
            // and RecordId. If Content has no SerializedListings object, the cast yields null and
            // Properties throws. ToList parses the documents once, for both loops below.
            var listings = stagingRepository.Documents
                                            .Where(document => document.Type == StagingType.Product)
                                            .Select(document => JObject.Parse(document.Content))
                                            .SelectMany(product => ((JObject)product["SerializedListings"]).Properties(),
                                                (product, locale) => new { CatalogId = (string)product["CatalogId"], ProductId = (string)product["RecordId"], Locale = locale.Name, Serialized = (string)locale.Value })
                                            .ToList();
            foreach (var listing in listings)
            {
                Console.WriteLine($"MarkListingsAsInProgress: product {listing.ProductId}, catalog {listing.CatalogId}, {listing.Locale}");
                listingRepository.MarkListingsAsInProgress(listing.Serialized);
                Console.WriteLine($"MarkListingsAsSuccess: product {listing.ProductId}, catalog {listing.CatalogId}, {listing.Locale}");
                listingRepository.MarkListingsAsSuccess(listing.Serialized);
            }

            // Groups the entries by catalog and locale: two products in catalog C with "en-us"
            // listings give a single StorePublishedIds call that carries both product ids.
            foreach (var published in listings.GroupBy(listing => new { listing.CatalogId, listing.Locale }))
            {
                var productIds = published.Select(listing => listing.ProductId).ToArray();
                Console.WriteLine($"StorePublishedIds: catalog {published.Key.CatalogId}, {published.Key.Locale}: {string.Join(", ", productIds)}");
                listingRepository.StorePublishedIds(published.Key.CatalogId, published.Key.Locale, productIds);
            }
        }

        /// <summary>Builds the container as the connector host does, and registers the module in it.</summary>
        public static Container CreateContainer(System.Configuration.Configuration configuration, IStagingRepository stagingRepository)
        {
            // One AppSettings instance backs both interfaces, so both resolve to the same object.
            var settings = new AppSettings(configuration);
            var registration = new ProjectDependencyRegistration();
            return new Container(expression =>
            {
                // The host's services are registered first. In StructureMap, a later For<T>().Use
                // in the module's registrations would replace any of them as the default.
                expression.For<System.Configuration.Configuration>().Use(configuration);
                expression.For<IChannelConfiguration>().Use(settings);
                expression.For<ILanguageInformation>().Use(settings);
                expression.For<ISerializer>().Use<JsonNetSerializer>();
                expression.For<IStagingRepository>().Use(stagingRepository);
                registration.RegisterDependenciesInGlobalContainer(expression);
                // The module's registrations go into the same expression, wrapped in a
                // RegistrationContext, so the global and module registrations end up in one
                // container.
                registration.RegisterDependenciesInModuleContainer(new RegistrationContext(expression));
            });
        }
    }
}
