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
using StructureMap;
using Xunit;

namespace Prinerio.Storefront.Connector.AX2012CU10.Tests
{
    /// <summary>Runs the module's jobs as the host joins them, on a copy of the example's channel database.</summary>
    public class ModuleTests : IDisposable
    {
        private const string StoreId = "5637144592";
        private const string CatalogId = "5637144576";
        private readonly string _databasePath = Path.GetTempFileName();
        private readonly ConsoleStagingRepository _stagingRepository = new ConsoleStagingRepository();
        private readonly Container _container;

        public ModuleTests()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "channel.json"), _databasePath, true);
            var configurationFile = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppContext.BaseDirectory, "Example.dll.config") };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(configurationFile, ConfigurationUserLevel.None);
            configuration.ConnectionStrings.ConnectionStrings["CommerceRuntimeConnectionString"].ConnectionString = _databasePath;
            _container = Program.CreateContainer(configuration, _stagingRepository);
        }

        public void Dispose()
        {
            File.Delete(_databasePath);
        }

        [Fact]
        public void ChannelStaging_StagesStoreCategoryTreeAndCategoryMedia()
        {
            Execute<ChannelStagingStep>(StoreId);

            Assert.Equal(new[] { StagingType.ChannelDto, StagingType.Catalog, StagingType.CategoryMedia, StagingType.CategoryMedia }, _stagingRepository.Documents.Select(document => document.Type));
            Assert.Equal("Prinerio Online Store", (string)Document("store")["Name"]);
            var categories = (JArray)Document("categories")["Categories"];
            var sports = categories.Single(category => (string)category["Name"] == "Sports");
            Assert.Null((string)sports["ParentCategory"]);
            Assert.Equal("5637145326", (string)categories.Single(category => (string)category["Name"] == "Running shoes")["ParentCategory"]);
            Assert.Equal("Sport", (string)Property(sports, "Name")["Value"]["Values"]["de-DE"]);
            Assert.Equal(1, (int)Property(sports, "SortOrder")["Value"]["Values"]["en-US"]);
            Assert.Equal(PropertyType.Text, Property(sports, "Season")["PropertyType"].ToObject<PropertyType>());
            Assert.Equal(PropertyType.Boolean, Property(sports, "Featured")["PropertyType"].ToObject<PropertyType>());
            Assert.Empty(categories.Single(category => (string)category["Name"] == "Accessories")["Properties"]);

            var sportsMedia = _stagingRepository.Documents.First(document => document.Type == StagingType.CategoryMedia);
            Assert.Equal("m_5637145326", sportsMedia.Name);
            Assert.Single(JObject.Parse(sportsMedia.Content)["Media"]);
            Assert.Equal("https://media.example.com/categories/running shoes.jpg", (string)Document("m_5637145327")["Media"][0]["Url"]);
        }

        [Fact]
        public void CatalogStaging_StagesProductsKitsAndTheirMedia()
        {
            Execute<CatalogStagingStep>(StoreId);

            var product = Document("p_5637144581");
            Assert.Equal(CatalogId, (string)product["CatalogId"]);
            Assert.Equal("5637145327", (string)product["CategoryId"]);
            Assert.Equal(new[] { "5637144590", "5637144591" }, product["Variations"].Select(variation => (string)variation["RecordId"]));
            Assert.Equal("Red", (string)Property(product["Variations"][1], "Color")["Value"]["Values"]["en-US"]);
            Assert.Equal("Ein leichter Trailschuh", (string)Property(product, "Description")["Value"]["Values"]["de-DE"]);
            Assert.Equal("5637144582", (string)product["Relations"][0]["RelatedProductRecordId"]);
            Assert.Equal(new[] { "en-US", "de-DE" }, ((JObject)product["SerializedListings"]).Properties().Select(locale => locale.Name));
            Assert.Equal("5637145328", (string)Document("p_5637144582")["CategoryId"]);

            var kit = Document("pk_5637144583");
            Assert.Equal(new[] { "5637144590", "5637144591" }, kit["ProductKitGroups"][0]["RecordIds"].Select(id => (string)id));
            Assert.Equal(new[] { 5637144590L, 5637144582L }, kit["ProductKitToVariationMap"]["5637144595"].Select(id => (long)id));

            Assert.Equal(
                new[] { "ProductMedia m_5637144581", "VariantMedia m_5637144590", "VariantMedia m_5637144591", "ProductKitMedia m_5637144583" },
                _stagingRepository.Documents.Where(document => document.Name.StartsWith("m_")).Select(document => $"{document.Type} {document.Name}"));
        }

        [Fact]
        public void CatalogStaging_StagesDeletionOfPublishedListingThatLeftItsCatalog()
        {
            _container.GetInstance<IProductListingRepository>().StorePublishedIds(CatalogId, "de-DE", new[] { "5637144581", "42" });

            Execute<CatalogStagingStep>(StoreId);

            var deletion = _stagingRepository.Documents.Single(document => document.Type == StagingType.ProductDeletion);
            Assert.Equal("pd_42", deletion.Name);
            Assert.Equal("de-DE", (string)JObject.Parse(deletion.Content)["LanguageId"]);
        }

        [Fact]
        public void MarkListings_RecordsEachListingsLatestStatus()
        {
            Execute<CatalogStagingStep>(StoreId);
            var serializedListings = ((JObject)Document("p_5637144581")["SerializedListings"]).Properties().Select(locale => (string)locale.Value).ToArray();
            var repository = _container.GetInstance<IProductListingRepository>();

            repository.MarkListingsAsInProgress(serializedListings);
            Assert.Equal(new[] { "PublishInProgress", "PublishInProgress" }, Statuses().Select(status => (string)status["Status"]));

            repository.MarkListingsAsFailed("Storefront unavailable", serializedListings[0]);
            repository.MarkListingsAsSuccess(serializedListings[1]);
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

            repository.StorePublishedIds(CatalogId, "en-US", new[] { "5637144581", "5637144582" });

            var published = (JArray)Database()["PublishedListings"];
            Assert.Equal(new[] { 5637144581L, 5637144582L }, published.Select(listing => (long)listing["ProductId"]));
            Assert.All(published, listing => Assert.Equal("en-US", (string)listing["LanguageId"]));
            Assert.Throws<InvalidDataException>(() => repository.StorePublishedIds(CatalogId, "en-US", new[] { "TR-BLUE-42" }));
        }

        [Fact]
        public void Steps_RejectStoreIdThatIsNotTheOnlineChannelRecordId()
        {
            Assert.Throws<InvalidDataException>(() => Execute<ChannelStagingStep>("Prinerio Online Store"));
            Assert.Throws<InvalidDataException>(() => Execute<CatalogStagingStep>("Prinerio Online Store"));
            Assert.Contains("5637144593", Assert.ThrowsAny<Exception>(() => Execute<ChannelStagingStep>("5637144593")).Message);
        }

        private void Execute<TStep>(string storeId) where TStep : IImportStep
        {
            var context = new ImportContext { StoreId = storeId, Group = "test", CurrentSet = 1, Language = "en-US" };
            _container.GetInstance<TStep>().Execute(context, null);
        }

        private JObject Document(string name)
        {
            return JObject.Parse(_stagingRepository.Documents.Single(document => document.Name == name).Content);
        }

        private static JToken Property(JToken owner, string keyName)
        {
            return owner["Properties"].Single(property => (string)property["KeyName"] == keyName);
        }

        private JObject Database()
        {
            return JObject.Parse(File.ReadAllText(_databasePath));
        }

        private JArray Statuses()
        {
            return (JArray)Database()["ListingStatuses"];
        }
    }
}
