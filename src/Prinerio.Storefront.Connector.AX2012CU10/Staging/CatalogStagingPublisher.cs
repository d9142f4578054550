/*
 * Receives pages of changed catalog products and product-deletion requests from the e-commerce
 * publishing pipeline, and writes each item as a serialized staging document to the staging
 * repository. Every document is stamped with the store id, group and set given to the constructor.
 * Plain products and kits become different DTO types, and the product's own images and each
 * variant's images become separate media documents. Document keys combine a prefix for the kind
 * (p_, pk_, pd_, m_) with a record id. The catalog-level delete, language-level delete and
 * read-completed callbacks do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinerio.Storefront.Connector.AX2012CU10.Staging.Extensions;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Extensions;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;
using Microsoft.Dynamics.Retail.Channels;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;

namespace Prinerio.Storefront.Connector.AX2012CU10.Staging
{
    public class CatalogStagingPublisher : ICatalogPublisher
    {
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        private readonly long _storeId;
        private readonly string _group;
        private readonly int _currentSet;
        /// <summary>
        /// Used only for its Language, which is applied to the Color, Size, Style and Configuration
        /// properties added to variations.
        /// </summary>
        private readonly ImportContext _context;

        /// <summary>
        /// The repository and serializer are checked for null, but group and context are not;
        /// context is only dereferenced when a variant has a non-blank dimension value.
        /// </summary>
        public CatalogStagingPublisher(IStagingRepository stagingRepository, ISerializer serializer, long storeId, string group, int currentSet, ImportContext context)
        {
            _stagingRepository = stagingRepository ?? throw new ArgumentNullException(nameof(stagingRepository));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _storeId = storeId;
            _group = group;
            _currentSet = currentSet;
            _context = context;
        }

        /// <summary>
        /// Running total across all pages handled by this instance, kits included; nothing in this
        /// class resets it.
        /// </summary>
        public int ItemsPublished { get; set; }

        public void OnChangedProductsFound(ChangedProductsSearchResult changedProducts, int pageNumberInCatalog, long catalogId)
        {
            // Every result lands in exactly one of these two lazy queries by IsKit. The DTOs are
            // built inside the foreach loops below, one item at a time as it is saved.
            var products = changedProducts.Results.Where(x => !x.IsKit).Select(product => CreateProductDto(product, catalogId.ToString()));
            var productKits = changedProducts.Results.Where(x => x.IsKit).Select(productKit => CreateProductKitDto(productKit, catalogId.ToString()));

            foreach (var product in products)
            {
                var stagingDocument = new StagingDocument($"p_{product.RecordId}", _serializer.Serialize(product), StagingType.Product, _storeId.ToString(), _group, _currentSet);
                _stagingRepository.Save(stagingDocument);
            }

            foreach (var productKit in productKits)
            {
                var stagingDocument = new StagingDocument($"pk_{productKit.RecordId}", _serializer.Serialize(productKit), StagingType.ProductKit, _storeId.ToString(), _group, _currentSet);
                _stagingRepository.Save(stagingDocument);
            }

            // Media is staged for every result, kits included; StageMedia picks the media staging
            // type from IsKit.
            foreach (var product in changedProducts.Results)
            {
                StageMedia(product);
            }

            // Keep track of items
            ItemsPublished += changedProducts.Results.Count;
        }

        public void OnCatalogReadCompleted(long catalogId, Publisher publisher)
        {
        }

        public void OnDeleteProductsByCatalogIdRequested(Dictionary<string, List<long>> catalogs)
        {
        }

        public void OnDeleteProductsByLanguageIdRequested(Dictionary<string, List<string>> languageIds)
        {
        }

        /// <summary>
        /// Each identity becomes one ProductDeletion document keyed only by product id, so two
        /// identities for the same product in different catalogs or languages produce the same key.
        /// </summary>
        public void OnDeleteIndividualProductsRequested(IList<ListingIdentity> ids)
        {
            foreach (var id in ids)
            {
                var productToDelete = CreateProductDeletionDto(id);
                var stagingDocument = new StagingDocument($"pd_{productToDelete.RecordId}",
                    _serializer.Serialize(productToDelete), StagingType.ProductDeletion, _storeId.ToString(), _group,
                    _currentSet);
                _stagingRepository.Save(stagingDocument);
            }
        }

        /// <summary>
        /// The product-level image document is written only when Image is not null; variant images
        /// are staged regardless, as VariantMedia keyed by the distinct variant id.
        /// </summary>
        private void StageMedia(Product product)
        {
            if (product.Image != null)
            {
                var type = product.IsKit ? StagingType.ProductKitMedia : StagingType.ProductMedia;
                StageMedia(product.RecordId.ToString(), product.Image.Items, type);
            }

            // Flattens each variant's Images into variant/location pairs, skipping variants with
            // no Images collection and null entries; a variant with two entries yields two
            // documents with the same m_ key.
            var variantImages = product.GetVariants()
                .Where(variation => variation.Images != null)
                .SelectMany(variation => variation.Images, (variation, locations) => new {variation, locations})
                .Where(k => k.locations != null)
                .Select(k => new {DistinctProductVariantId = k.variation.DistinctProductVariantId.ToString(), Locations = k.locations.Items});

            foreach (var variantImage in variantImages)
            {
                StageMedia(variantImage.DistinctProductVariantId, variantImage.Locations, StagingType.VariantMedia);
            }
        }

        /// <summary>
        /// Images are de-duplicated by URL, ignoring case. A document is saved even when no images
        /// remain, with an empty Media array.
        /// </summary>
        private void StageMedia(string recordId, IEnumerable<RichMediaLocationsRichMediaLocation> locations,
            StagingType stagingType)
        {
            var media = locations
                .OrEmpty()
                .Distinct(x => x.Url, StringComparer.OrdinalIgnoreCase)
                .Select(CreateMediaDto)
                .ToArray();

            var entryMediaDto = new EntryMediaDto {RecordId = recordId, Media = media};

            _stagingRepository.Save(new StagingDocument($"m_{recordId}", _serializer.Serialize(entryMediaDto),
                stagingType, _storeId.ToString(), _group, _currentSet));
        }

        private VariationDto CreateVariationDto(ProductVariant variation)
        {
            // Starts from the variant's own property list, then appends each non-blank dimension
            // as a named property; for example, Color "Red" with an empty Size adds only a "Color"
            // property.
            var variationDto = new VariationDto {RecordId = variation.DistinctProductVariantId.ToString(), ProductNumber = variation.ProductNumber, Properties = CreatePropertyDtos(variation.PropertiesAsList)};
            if (!string.IsNullOrWhiteSpace(variation.Color)) variationDto.Properties.Add(PropertyDto.CreateProperty(_context.Language, "Color", variation.Color));
            if (!string.IsNullOrWhiteSpace(variation.Size)) variationDto.Properties.Add(PropertyDto.CreateProperty(_context.Language, "Size", variation.Size));
            if (!string.IsNullOrWhiteSpace(variation.Style)) variationDto.Properties.Add(PropertyDto.CreateProperty(_context.Language, "Style", variation.Style));
            if (!string.IsNullOrWhiteSpace(variation.Configuration)) variationDto.Properties.Add(PropertyDto.CreateProperty(_context.Language, "Configuration", variation.Configuration));

            return variationDto;
        }

        /// <summary>
        /// Mirrors CreateProductDto, but carries kit groups and a kit-to-variant map instead of
        /// variations and locale listings.
        /// </summary>
        private ProductKitDto CreateProductKitDto(Product productKit, string catalogId)
        {
            return new ProductKitDto
            {
                RecordId = productKit.RecordId.ToString(),
                ProductKitName = productKit.ProductName,
                CategoryId = GetValidCategoryId(productKit),
                Categories = productKit.CategoryIds.Select(x => x.ToString()).ToList(),
                ProductKitGroups = GetKitLines(productKit),
                Properties = CreatePropertyDtos(productKit.ProductProperties),
                Relations = CreateRelationDtos(productKit),
                ProductKitToVariationMap = productKit.ExtractVariantMap(),
                CatalogId = catalogId
            };
        }

        /// <summary>
        /// Yields one group per kit line definition, named by its zero-based position ("0", "1", …)
        /// and holding that line's substitute product ids. It returns an empty list when the
        /// composition, definition or lines are missing.
        /// </summary>
        private List<ProductKitGroup> GetKitLines(Product productKit)
        {
            var productCompositionInfo = productKit.CompositionInformation;
            if (productCompositionInfo?.KitDefinition == null || productCompositionInfo.KitDefinition.KitLineDefinitions == null || !productCompositionInfo.KitDefinition.KitLineDefinitions.Any())
            {
                return new List<ProductKitGroup>();
            }

            var kitGroups = new List<ProductKitGroup>();
            var groupIndex = 0;
            foreach (var kitDefinition in productCompositionInfo.KitDefinition.KitLineDefinitions)
            {
                var kitGroup = new ProductKitGroup { GroupName = groupIndex.ToString(), RecordIds = kitDefinition.SubstituteProductIds.Select(x => x.ToString()).ToList() };
                kitGroups.Add(kitGroup);
                groupIndex++;
            }

            return kitGroups;
        }

        private ProductDto CreateProductDto(Product product, string catalogId)
        {
            return new ProductDto
            {
                RecordId = product.RecordId.ToString(),
                ProductName = product.ProductName,
                CategoryId = GetValidCategoryId(product),
                Categories = product.CategoryIds.Select(x => x.ToString()).ToList(),
                Variations = product.GetVariants().Select(CreateVariationDto).ToArray(),
                Properties = CreatePropertyDtos(product.ProductProperties),
                Relations = CreateRelationDtos(product),
                SerializedListings = CreateListings(product),
                CatalogId = catalogId
            };
        }

        /// <summary>
        /// Groups listings by Locale, using the default case-sensitive string comparison, and
        /// serializes each locale's list separately. For example, two "en-us" listings and one
        /// "da-dk" listing give two entries. A null Locale makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        private Dictionary<string, string> CreateListings(Product product)
        {
            var listingsByLocale = new Dictionary<string, List<Listing>>();

            var listings = Listing.GetListings(product);

            foreach (var listing in listings)
            {
                List<Listing> localeListings;
                if (!listingsByLocale.TryGetValue(listing.Locale, out localeListings))
                {
                    localeListings = new List<Listing>();
                    listingsByLocale.Add(listing.Locale, localeListings);
                }

                localeListings.Add(listing);
            }

            return listingsByLocale.ToDictionary(keyValuePair => keyValuePair.Key, keyValuePair => _serializer.Serialize(keyValuePair.Value));
        }

        private static ICollection<IRelationDto> CreateRelationDtos(Product product)
        {
            return product.RelatedProducts.Select(x => new RelationDto
            {
                RelationName = x.RelationName,
                RelatedProductRecordId = x.RelatedProductRecordId.ToString()
            }).ToArray();
        }

        /// <summary>
        /// Merges all translations into one DTO per KeyName. For example, "Material" in two
        /// languages yields a single DTO holding two language-tagged values, and its PropertyType
        /// comes from the first occurrence seen.
        /// </summary>
        private static ICollection<IPropertyDto> CreatePropertyDtos(ICollection<ProductPropertyTranslation> propertyTranslations)
        {
            var properties = new Dictionary<string, IPropertyDto>();
            foreach (var propertyTranslation in propertyTranslations)
            {
                var propertyTranslationLanguage = propertyTranslation.TranslationLanguage;
                foreach (var property in propertyTranslation.TranslatedProperties)
                {
                    var propertyDto = properties.GetValueOrDefault(property.KeyName);
                    if (propertyDto == null)
                    {
                        propertyDto = CreatePropertyDto(property);
                        properties.Add(propertyDto.KeyName, propertyDto);
                    }

                    propertyDto.Value.Add(property.ValueString, propertyTranslationLanguage);
                }
            }

            return properties.Values.ToList();
        }

        /// <summary>
        /// The type is mapped by member name from the source enum to PropertyType; Enum.Parse
        /// throws ArgumentException when no member with that name exists.
        /// </summary>
        private static PropertyDto CreatePropertyDto(ProductProperty property)
        {
            return new PropertyDto
            {
                KeyName = property.KeyName,
                PropertyType = (PropertyType)Enum.Parse(typeof(PropertyType), property.PropertyTypeValue.ToString())
            };
        }

        private static ProductDeletionDto CreateProductDeletionDto(ListingIdentity id)
        {
            return new ProductDeletionDto
            {
                RecordId = id.ProductId.ToString(),
                CatalogId = id.CatalogId.ToString(),
                LanguageId = id.LanguageId
            };
        }

        private static MediaDto CreateMediaDto(RichMediaLocationsRichMediaLocation media)
        {
            return new MediaDto
            {
                AltText = media.AltText,
                Url = Uri.UnescapeDataString(media.Url)
            };
        }

        /// <summary>
        /// Uses PrimaryCategoryId unless it is 0; otherwise uses the first entry of CategoryIds,
        /// giving "0" when that list is empty.
        /// </summary>
        private static string GetValidCategoryId(Product product)
        {
            var primaryCategoryId = product.PrimaryCategoryId;
            return (primaryCategoryId != 0 ? primaryCategoryId : product.CategoryIds.FirstOrDefault()).ToString();
        }
    }
}
