// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's Commerce Runtime data model: the shapes of the channel database file.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.Dynamics.Commerce.Runtime.DataModel
{
    public class OnlineChannel
    {
        public long RecordId { get; set; }

        public string OnlineChannelName { get; set; }
    }

    public class Category
    {
        public long RecordId { get; set; }

        public string Name { get; set; }

        /// <summary>The parent category's record id, 0 for a root category.</summary>
        public long ParentCategory { get; set; }

        public List<CommerceProperty> ExtensionProperties { get; set; } = new List<CommerceProperty>();

        public List<TextValueTranslation> NameTranslations { get; set; } = new List<TextValueTranslation>();

        public RichMediaLocations Image { get; set; }
    }

    public class CommerceProperty
    {
        public string Key { get; set; }

        public CommercePropertyValue Value { get; set; }
    }

    public class CommercePropertyValue
    {
        public bool? BooleanValue { get; set; }

        public byte? ByteValue { get; set; }

        public DateTimeOffset? DateTimeOffsetValue { get; set; }

        public decimal? DecimalValue { get; set; }

        public int? IntegerValue { get; set; }

        public long? LongValue { get; set; }

        public string StringValue { get; set; }
    }

    public class TextValueTranslation
    {
        public string Text { get; set; }

        public string Language { get; set; }
    }

    public class RichMediaLocations
    {
        public RichMediaLocationsRichMediaLocation[] Items { get; set; }
    }

    public class RichMediaLocationsRichMediaLocation
    {
        public string Url { get; set; }

        public string AltText { get; set; }
    }

    public enum AttributeDataType
    {
        Currency,
        DateTime,
        Decimal,
        Integer,
        Text,
        TrueFalse
    }

    public class AttributeCategory
    {
        public string KeyName { get; set; }

        public AttributeDataType DataType { get; set; }

        /// <summary>The value, whose kind the file names under "$type".</summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public AttributeValueBase CategoryAttributeValue { get; set; }
    }

    public abstract class AttributeValueBase
    {
    }

    public class AttributeCurrencyValue : AttributeValueBase
    {
        public decimal CurrencyValue { get; set; }
    }

    public class AttributeDateTimeOffsetValue : AttributeValueBase
    {
        public DateTimeOffset Value { get; set; }
    }

    public class AttributeFloatValue : AttributeValueBase
    {
        public decimal Value { get; set; }
    }

    public class AttributeIntValue : AttributeValueBase
    {
        public int Value { get; set; }
    }

    public class AttributeTextValue : AttributeValueBase
    {
        public string TextValue { get; set; }
    }

    public class AttributeBooleanValue : AttributeValueBase
    {
        public bool Value { get; set; }
    }

    public class AttributeRichMediaValue : AttributeValueBase
    {
        public RichMediaLocations Value { get; set; }
    }

    public class AttributeProduct
    {
    }

    public class ChangedProductsSearchResult
    {
        public List<Product> Results { get; set; }
    }

    public class Product
    {
        [JsonProperty("Variants")]
        private List<ProductVariant> _variants = new List<ProductVariant>();

        public long RecordId { get; set; }

        public string ProductName { get; set; }

        public bool IsKit { get; set; }

        /// <summary>The primary category's record id, 0 when the product has none.</summary>
        public long PrimaryCategoryId { get; set; }

        public List<long> CategoryIds { get; set; } = new List<long>();

        public List<ProductPropertyTranslation> ProductProperties { get; set; } = new List<ProductPropertyTranslation>();

        public List<RelatedProduct> RelatedProducts { get; set; } = new List<RelatedProduct>();

        public RichMediaLocations Image { get; set; }

        public ProductCompositionInformation CompositionInformation { get; set; }

        /// <summary>The catalog that the product was read from.</summary>
        internal long CatalogId { get; set; }

        public IEnumerable<ProductVariant> GetVariants()
        {
            return _variants;
        }
    }

    public class RelatedProduct
    {
        public string RelationName { get; set; }

        public long RelatedProductRecordId { get; set; }
    }

    public class ProductCompositionInformation
    {
        public KitDefinition KitDefinition { get; set; }
    }

    public class KitDefinition
    {
        public List<KitLineDefinition> KitLineDefinitions { get; set; }

        public List<KitVariantContent> KitVariantToComponentMap { get; set; }
    }

    public class KitLineDefinition
    {
        public List<long> SubstituteProductIds { get; set; } = new List<long>();
    }

    public class KitVariantContent
    {
        public long KitVariantId { get; set; }

        public List<KitComponentKey> KitComponentKeyList { get; set; } = new List<KitComponentKey>();
    }

    public class KitComponentKey
    {
        public long DistinctProductId { get; set; }
    }

    public class ProductVariant
    {
        public long DistinctProductVariantId { get; set; }

        public string ProductNumber { get; set; }

        public string Color { get; set; }

        public string Size { get; set; }

        public string Style { get; set; }

        public string Configuration { get; set; }

        public List<ProductPropertyTranslation> PropertiesAsList { get; set; } = new List<ProductPropertyTranslation>();

        public List<RichMediaLocations> Images { get; set; }
    }

    public class ProductPropertyTranslation
    {
        public string TranslationLanguage { get; set; }

        public List<ProductProperty> TranslatedProperties { get; set; } = new List<ProductProperty>();
    }

    public enum ProductPropertyType
    {
        Boolean,
        Currency,
        DateTime,
        Decimal,
        Integer,
        Text
    }

    public class ProductProperty
    {
        public string KeyName { get; set; }

        public string ValueString { get; set; }

        public ProductPropertyType PropertyTypeValue { get; set; }
    }

    public class ListingIdentity
    {
        public long CatalogId { get; set; }

        public long ProductId { get; set; }

        public string LanguageId { get; set; }

        public string Tag { get; set; }

        internal bool IsSameListing(ListingIdentity other)
        {
            return CatalogId == other.CatalogId && ProductId == other.ProductId && LanguageId == other.LanguageId;
        }
    }

    public class ListingPublishStatus
    {
        public ListingIdentity Listing { get; set; }

        /// <summary>PublishInProgress, Published or FailedToPublish.</summary>
        public string Status { get; set; }

        /// <summary>Why the listing failed to publish.</summary>
        public string Message { get; set; }
    }
}
