/*
 * Exercises the channel staging step, the catalog staging step, the listing repository and the
 * commerce runtime factory through a container that Program.CreateContainer builds from a mapped
 * configuration file. Every staged document lands in one ConsoleStagingRepository, which the
 * helpers search by name and parse as JSON. The helpers Database and Statuses read the channel
 * database file back to check what publishing recorded there. xUnit makes a new instance for each
 * test, so each test starts from a fresh copy of channel.json, and Dispose deletes both temporary
 * files afterwards. A test that needs other settings builds its own container with
 * CreateContainer, which rewrites the same configuration file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Prinerio.Storefront.Connector.AX2012CU10.Staging;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Example;
using Prinerio.Storefront.Connector.Settings;
using StructureMap;
using Xunit;

namespace Prinerio.Storefront.Connector.AX2012CU10.Tests
{
    /// <summary>Runs the module's jobs as the host joins them, over a configuration and a copy of the example's channel database that the tests write.</summary>
    public class ModuleTests : IDisposable
    {
        /// <summary>
        /// Must equal the online channel record id in the channel database file, or the stub's
        /// GetOnlineChannel throws InvalidOperationException.
        /// </summary>
        private const string StoreId = "5637144592";
        /// <summary>
        /// The catalog record id expected on staged products and passed when storing published ids.
        /// </summary>
        private const string CatalogId = "5637144576";
        /// <summary>
        /// Declares the commerceRuntime section and adds it empty; passing string.Empty instead
        /// leaves both out, and the factory test expects that configuration to be refused.
        /// </summary>
        private const string CommerceRuntimeSection = "<configSections><section name=\"commerceRuntime\" type=\"Microsoft.Dynamics.Commerce.Runtime.Configuration.CommerceRuntimeSection, Microsoft.Dynamics.Commerce.Runtime\" /></configSections><commerceRuntime />";
        /// <summary>
        /// GetTempFileName creates this file empty, so the constructor's File.Copy must be allowed
        /// to overwrite it.
        /// </summary>
        private readonly string _databasePath = Path.GetTempFileName();
        private readonly string _configurationPath = Path.GetTempFileName();
        /// <summary>
        /// Passed into Program.CreateContainer, so every container, including the ones that single
        /// tests build, stages into this one list of documents.
        /// </summary>
        private readonly ConsoleStagingRepository _stagingRepository = new ConsoleStagingRepository();
        private readonly Container _container;

        public ModuleTests()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "channel.json"), _databasePath, true);
            _container = CreateContainer(StoreId, CommerceRuntimeSection, true);
        }

        public void Dispose()
        {
            File.Delete(_databasePath);
            File.Delete(_configurationPath);
        }

        [Fact]
        public void ChannelStaging_StagesStoreCategoryTreeAndCategoryMedia()
        {
            Execute<ChannelStagingStep>();

            // Checks the exact sequence: one channel document, one catalog document, then one
            // media document for each of two categories.
            Assert.Equal(new[] { StagingType.ChannelDto, StagingType.Catalog, StagingType.CategoryMedia, StagingType.CategoryMedia }, _stagingRepository.Documents.Select(document => document.Type));
            Assert.Equal("Prinerio Online Store", (string)Document("store")["Name"]);
            var sports = Category("Sports");
            // The file marks a root category with parent 0, but the staged node carries null
            // instead.
            Assert.Null((string)sports["ParentCategory"]);
            // 5637145326 is the id whose media document holds sports.jpg below, so Running shoes
            // sits under Sports.
            Assert.Equal("5637145326", (string)Category("Running shoes")["ParentCategory"]);
            // Property values are keyed by locale, and the Name property holds the category name
            // for each language, here the German one.
            Assert.Equal(1, (int)Property(sports, "SortOrder")["Value"]["Values"]["en-US"]);
            Assert.Equal("Sport", (string)Property(sports, "Name")["Value"]["Values"]["de-DE"]);
            Assert.Equal("Summer", (string)Property(sports, "Season")["Value"]["Values"]["en-US"]);
            Assert.Equal("https://media.example.com/categories/sports.jpg", (string)Document("m_5637145326")["Media"][0]["Url"]);
        }

        [Fact]
        public void ChannelStaging_TypesPropertiesByAttributeAndValue()
        {
            Execute<ChannelStagingStep>();

            var sports = Category("Sports");
            // ToObject maps the staged token back to PropertyType, so the staged value must be one
            // of the enum's names or numbers.
            Assert.Equal(PropertyType.Boolean, Property(sports, "Featured")["PropertyType"].ToObject<PropertyType>());
            Assert.Equal(PropertyType.Integer, Property(sports, "SortOrder")["PropertyType"].ToObject<PropertyType>());
            // Accessories must carry no Name property at all, not merely an empty one.
            Assert.DoesNotContain(Category("Accessories")["Properties"], property => (string)property["KeyName"] == "Name");
        }

        [Fact]
        public void ChannelStaging_StagesEachCategoryMediaUrlOnceAndUnescaped()
        {
            Execute<ChannelStagingStep>();

            // Single fails if the same URL produced a second media entry for this category.
            Assert.Single(Document("m_5637145326")["Media"]);
            // The expected URL has a literal space, not a percent escape.
            Assert.Equal("https://media.example.com/categories/running shoes.jpg", (string)Document("m_5637145327")["Media"][0]["Url"]);
        }

        [Fact]
        public void CatalogStaging_StagesProductsKitsAndTheirMedia()
        {
            Execute<CatalogStagingStep>();

            // A product document is named p_ followed by the product record id.
            var product = Document("p_5637144581");
            Assert.Equal(CatalogId, (string)product["CatalogId"]);
            Assert.Equal("5637145327", (string)product["CategoryId"]);
            // Variations keep the order of the product's variants, so index 1 below is variant
            // 5637144591.
            Assert.Equal(new[] { "5637144590", "5637144591" }, product["Variations"].Select(variation => (string)variation["RecordId"]));
            Assert.Equal("Red", (string)Property(product["Variations"][1], "Color")["Value"]["Values"]["en-US"]);
            Assert.Equal("43", (string)Property(product["Variations"][1], "Size")["Value"]["Values"]["en-US"]);
            Assert.Equal("A light trail shoe", (string)Property(product, "Description")["Value"]["Values"]["en-US"]);
            Assert.Equal("5637144582", (string)product["Relations"][0]["RelatedProductRecordId"]);
            // SerializedListings is an object keyed by locale, en-US then de-DE. Its values are
            // the strings that the listing repository takes back in
            // MarkListings_RecordsEachListingsLatestStatus.
            Assert.Equal(new[] { "en-US", "de-DE" }, ((JObject)product["SerializedListings"]).Properties().Select(locale => locale.Name));

            // A kit gets a document named pk_ rather than p_.
            var kit = Document("pk_5637144583");
            Assert.Equal(new[] { "5637144590", "5637144591" }, kit["ProductKitGroups"][0]["RecordIds"].Select(id => (string)id));
            // Kit variant 5637144595 maps to its component ids: variant 5637144590 and the product
            // 5637144582.
            Assert.Equal(new[] { 5637144590L, 5637144582L }, kit["ProductKitToVariationMap"]["5637144595"].Select(id => (long)id));

            // Media documents come in staging order, each typed by what owns it: the product, then
            // each variant, then the kit.
            Assert.Equal(
                new[] { "ProductMedia m_5637144581", "VariantMedia m_5637144590", "VariantMedia m_5637144591", "ProductKitMedia m_5637144583" },
                _stagingRepository.Documents.Where(document => document.Name.StartsWith("m_")).Select(document => $"{document.Type} {document.Name}"));
        }

        [Fact]
        public void CatalogStaging_TakesFirstCategoryWithoutPrimaryAndJoinsTranslations()
        {
            Execute<CatalogStagingStep>();

            var socks = Document("p_5637144582");
            // Socks have no primary category, so the first of their category ids is taken instead.
            Assert.Equal("5637145328", (string)socks["CategoryId"]);
            var material = socks["Properties"].Single(property => (string)property["KeyName"] == "Material");
            // One Material property holds both translations, English then German, rather than one
            // property for each language.
            Assert.Equal(new[] { "Cotton", "Baumwolle" }, ((JObject)material["Value"]["Values"]).Properties().Select(value => (string)value.Value));
        }

        [Fact]
        public void CatalogStaging_StagesDeletionOfPublishedListingThatLeftItsCatalog()
        {
            // Stores the de-DE listings of both products as published before one of the products
            // leaves the catalog.
            var repository = _container.GetInstance<IProductListingRepository>();
            repository.StorePublishedIds(CatalogId, "de-DE", new[] { "5637144581", "5637144582" });
            var database = Database();
            // Drops the second product of the first catalog from the database file; the assertions
            // show that this product is 5637144582.
            database["Catalogs"][0]["Products"][1].Remove();
            File.WriteAllText(_databasePath, database.ToString());

            // The stub's PublishCatalog then finds the stored listing whose product is gone and
            // asks for its deletion.
            Execute<CatalogStagingStep>();

            // Single also proves that 5637144581, which is still in the catalog, gets no deletion.
            var deletion = _stagingRepository.Documents.Single(document => document.Type == StagingType.ProductDeletion);
            Assert.Equal("pd_5637144582", deletion.Name);
            Assert.Equal("de-DE", (string)JObject.Parse(deletion.Content)["LanguageId"]);
        }

        [Fact]
        public void MarkListings_RecordsEachListingsLatestStatus()
        {
            Execute<CatalogStagingStep>();
            // Two serialized listings, en-US first and de-DE second, in the order they have in the
            // product document.
            var serializedListings = ((JObject)Document("p_5637144581")["SerializedListings"]).Properties().Select(locale => (string)locale.Value).ToArray();
            var repository = _container.GetInstance<IProductListingRepository>();

            repository.MarkListingsAsInProgress(serializedListings);
            // Trace: each of the two listings gets PublishInProgress, so two statuses are stored.
            Assert.Equal(new[] { "PublishInProgress", "PublishInProgress" }, Statuses().Select(status => (string)status["Status"]));

            repository.MarkListingsAsFailed("Storefront unavailable", serializedListings[0]);
            repository.MarkListingsAsSuccess(serializedListings[1]);
            // The later calls replace each listing's earlier status, matched by catalog, product
            // and language, so the count stays at 2 rather than growing to 4.
            var statuses = Statuses();
            Assert.Equal(2, statuses.Count);
            var failed = statuses.Single(status => (string)status["Listing"]["LanguageId"] == "en-US");
            Assert.Equal("FailedToPublish", (string)failed["Status"]);
            Assert.Equal("Storefront unavailable", (string)failed["Message"]);
            Assert.Equal("5637144581", (string)failed["Listing"]["ProductId"]);
            Assert.Equal("Published", (string)statuses.Single(status => (string)status["Listing"]["LanguageId"] == "de-DE")["Status"]);
        }

        [Fact]
        public void StorePublishedIds_RecordsListingsAndRejectsIdThatIsNotALong()
        {
            var repository = _container.GetInstance<IProductListingRepository>();

            // The product ids are given as strings and stored as longs in the database file.
            repository.StorePublishedIds(CatalogId, "en-US", new[] { "5637144581", "5637144582" });

            var published = (JArray)Database()["PublishedListings"];
            Assert.Equal(new[] { 5637144581L, 5637144582L }, published.Select(listing => (long)listing["ProductId"]));
            Assert.All(published, listing => Assert.Equal("en-US", (string)listing["LanguageId"]));
            // A product id that does not parse as a long is refused with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => repository.StorePublishedIds(CatalogId, "en-US", new[] { "TR-BLUE-42" }));
        }

        [Fact]
        public void StoreIdThatIsNotANumber_IsRejectedByEachStepAndTheListingRepository()
        {
            // Same configuration, but with a store id that cannot parse as a number.
            var container = CreateContainer("Prinerio Online Store", CommerceRuntimeSection, true);

            Assert.Throws<InvalidDataException>(() => Execute<ChannelStagingStep>(container));
            Assert.Throws<InvalidDataException>(() => Execute<CatalogStagingStep>(container));
            // The container wraps the exception thrown while it builds the repository, so the test
            // unwraps it with GetBaseException.
            Assert.IsType<InvalidDataException>(Assert.ThrowsAny<Exception>(() => container.GetInstance<IProductListingRepository>()).GetBaseException());
        }

        [Fact]
        public void CommerceRuntimeFactory_RefusesConfigurationWithoutSectionOrConnectionString()
        {
            // Without the section, resolving the factory fails, and the innermost exception names
            // the missing section.
            var withoutSection = Assert.ThrowsAny<Exception>(() => CreateContainer(StoreId, string.Empty, true).GetInstance<ICommerceRuntimeFactory>());
            Assert.Contains("Missing commerce runtime configuration section", withoutSection.GetBaseException().Message);
            // This time the section is present but no connection string entry is named
            // CommerceRuntimeConnectionString.
            var withoutConnectionString = Assert.ThrowsAny<Exception>(() => CreateContainer(StoreId, CommerceRuntimeSection, false).GetInstance<ICommerceRuntimeFactory>());
            Assert.Contains("Missing connection string", withoutConnectionString.GetBaseException().Message);
        }

        private Container CreateContainer(string storeId, string commerceRuntimeSection, bool withConnectionString)
        {
            // The name matches the connection string that the stub Publisher looks up, and its
            // value points at the temporary database copy.
            var connectionStrings = withConnectionString ? $"<connectionStrings><add name=\"CommerceRuntimeConnectionString\" connectionString=\"{_databasePath}\" /></connectionStrings>" : string.Empty;
            // StoreId and Languages come from appSettings, with en-US listed first.
            File.WriteAllText(_configurationPath, $"<configuration>{commerceRuntimeSection}{connectionStrings}<appSettings><add key=\"StoreId\" value=\"{storeId}\" /><add key=\"Languages\" value=\"en-US,de-DE\" /></appSettings></configuration>");
            // OpenMappedExeConfiguration reads this file instead of the test host's own
            // configuration.
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = _configurationPath }, ConfigurationUserLevel.None);
            return Program.CreateContainer(configuration, _stagingRepository);
        }

        private void Execute<TStep>(Container container = null) where TStep : IImportStep
        {
            container = container ?? _container;
            // The context takes its store id from the container's configuration, so Execute uses
            // whatever id that container was built with.
            var context = new ImportContext { StoreId = container.GetInstance<IChannelConfiguration>().StoreId, Group = "test", CurrentSet = 1, Language = "en-US" };
            // A null profiling item is passed, so the steps under test must accept one.
            container.GetInstance<TStep>().Execute(context, null);
        }

        private JObject Document(string name)
        {
            // Single throws unless exactly one staged document has the name, so every lookup also
            // checks uniqueness.
            return JObject.Parse(_stagingRepository.Documents.Single(document => document.Name == name).Content);
        }

        private JToken Category(string name)
        {
            // Categories are looked up in the one staged document named categories.
            return Document("categories")["Categories"].Single(category => (string)category["Name"] == name);
        }

        private static JToken Property(JToken owner, string keyName)
        {
            return owner["Properties"].Single(property => (string)property["KeyName"] == keyName);
        }

        private JObject Database()
        {
            // Reads the file fresh on each call, so it shows whatever publishing has saved since
            // the test began.
            return JObject.Parse(File.ReadAllText(_databasePath));
        }

        private JArray Statuses()
        {
            return (JArray)Database()["ListingStatuses"];
        }
    }
}
