/*
 * Receives channel information from the publishing pipeline and writes it to a staging repository
 * as serialized documents. A call to OnChannelInformationAvailable saves a store document, then a
 * single category tree document, then one media document for each category whose image locations
 * are not null. Every document carries the store id, group and set given to the constructor, so
 * one instance stages one channel for one run. Category properties join extension properties,
 * localized name translations and category attributes. Values that are not name translations are
 * stored under the first configured language. The channel manager is built once in the constructor
 * from the runtime for the store id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinerio.Storefront.Connector.Common;
using Prinerio.Storefront.Connector.Common.Catalog;
using Prinerio.Storefront.Connector.Common.Staging;
using Prinerio.Storefront.Connector.Extensions;
using JetBrains.Annotations;
using Microsoft.Dynamics.Commerce.Runtime;
using Microsoft.Dynamics.Commerce.Runtime.Client;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;
using Microsoft.Dynamics.Retail.Ecommerce.Sdk.Core.Publishing;

namespace Prinerio.Storefront.Connector.AX2012CU10.Staging
{
    public class ChannelStagingPublisher : IChannelPublisher
    {
        private readonly IStagingRepository _stagingRepository;
        private readonly ISerializer _serializer;
        private readonly long _storeId;
        /// <summary>
        /// Group and set are copied unchanged onto every staging document this instance saves.
        /// </summary>
        private readonly string _group;
        private readonly int _currentSet;
        private readonly ChannelManager _channelManager;
        /// <summary>
        /// First entry of the languages collection; every extension and attribute property value is
        /// stored under this language.
        /// </summary>
        private readonly string _defaultLanguage;

        /// <summary>
        /// Needs a non-empty languages collection; the commerce runtime is fetched here, so
        /// building an instance already contacts the runtime for storeId.
        /// </summary>
        public ChannelStagingPublisher(
            [NotNull] IStagingRepository stagingRepository,
            [NotNull] ISerializer serializer,
            [NotNull] IReadOnlyCollection<string> languages,
            [NotNull] ICommerceRuntimeFactory factory,
            long storeId,
            string group, 
            int currentSet)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            _stagingRepository = stagingRepository ?? throw new ArgumentNullException(nameof(stagingRepository));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _storeId = storeId;
            _group = group;
            _currentSet = currentSet;
            if (languages == null)
            {
                throw new ArgumentNullException(nameof(languages));
            }

            // An empty collection makes First throw InvalidOperationException, so construction
            // fails before any runtime is requested.
            _defaultLanguage = languages.First();

            var commerceRuntime = factory.GetRuntime(_storeId);
            // Created once and reused for every channel lookup made by this instance.
            _channelManager = ChannelManager.Create(commerceRuntime);
        }

        /// <summary>
        /// Stages documents in a fixed order: store, then category tree, then category media; a
        /// failure in a later save leaves the earlier documents already saved.
        /// </summary>
        public void OnChannelInformationAvailable(PublishingParameters parameters, bool isPublishingRequested)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // Materialized because the categories are enumerated twice, once for the tree and once
            // for media.
            var categories = parameters.Categories.ToArray();

            var onlineChannel = _channelManager.GetOnlineChannel(_storeId);
            var storeDto = CreateOnlineChannelDto(onlineChannel);
            // Document ids used here are "store", "categories" and "m_" plus the category record
            // id; the store id string is the channel key on each.
            var stagingDocument = new StagingDocument("store", _serializer.Serialize(storeDto), StagingType.ChannelDto, _storeId.ToString(), _group, _currentSet);
            _stagingRepository.Save(stagingDocument);

            // The tree is a flat array of nodes, each pointing to its parent by record id string
            // rather than nesting children.
            var catalogDto = new CategoryTreeDto(categories.Select(category =>
            {
                    return CreateCategoryDto(category, parameters.CategoriesAttributes);
            }).ToArray());
            stagingDocument = new StagingDocument("categories", _serializer.Serialize(catalogDto), StagingType.Catalog, _storeId.ToString(), _group, _currentSet);
            _stagingRepository.Save(stagingDocument);

            // Stage media for categories
            foreach (var category in categories)
            {
                // StageMedia returns early when Image is null, so such a category gets no media
                // document.
                StageMedia(category.RecordId.ToString(), category.Image, StagingType.CategoryMedia);
            }
        }

        /// <summary>
        /// Properties come in this order: extension properties, then at most one localized Name
        /// property, then attributes. A category missing from attributesByCategory gets no
        /// attribute properties instead of an error.
        /// </summary>
        private CategoryNodeDto CreateCategoryDto(Category category, Dictionary<long, IEnumerable<AttributeCategory>> attributesByCategory)
        {
            var attributeProperties = attributesByCategory.GetValueOrDefault(category.RecordId) ?? Enumerable.Empty<AttributeCategory>();
            return new CategoryNodeDto()
                    {
                        Name = category.Name,
                        ParentCategory = ParseParentCategory(category.ParentCategory), 
                        RecordId = category.RecordId.ToString(),
                        Properties = category.ExtensionProperties.Select(CreatePropertyDto)
                                              .Concat(CreatePropertyForName(category.NameTranslations))
                                              .Concat(attributeProperties.Select(CreatePropertyDto))
                                              .ToArray()
                    };
        }
        
        /// <summary>
        /// Yields zero or one property. For translations ("Shoes","en-us") and ("","de-de"), the
        /// second is skipped and one Name property with a single en-us value is returned. Being an
        /// iterator, it runs only when the Concat chain in CreateCategoryDto is enumerated by
        /// ToArray.
        /// </summary>
        private IEnumerable<PropertyDto> CreatePropertyForName(IEnumerable<TextValueTranslation> nameTranslations)
        {
            // Copied to an array so the Any check and the loop do not enumerate the source twice.
            nameTranslations = nameTranslations.ToArray();
            if (!nameTranslations.Any())
            {
                yield break;
            }

            var value = new LocalizedValue();
            foreach (var nameTranslation in nameTranslations)
            {
                if (!string.IsNullOrEmpty(nameTranslation.Text) && !string.IsNullOrEmpty(nameTranslation.Language))
                {
                    value.Add(nameTranslation.Text, nameTranslation.Language);
                }
            }

            // All translations lacked text or language, so no Name property is produced rather
            // than an empty one.
            if (value.Values.IsNullOrEmpty())
            {
                yield break;
            }

            yield return new PropertyDto()
                         {
                             KeyName = "Name",
                             PropertyType = PropertyType.Localized,
                             Value = value
                         };
        }

        /// <summary>
        /// A parent id of zero means a root category and becomes null; any other id, such as 42,
        /// becomes "42".
        /// </summary>
        private string ParseParentCategory(long parentCategory)
        {
            if (parentCategory.Equals(0))
            {
                return null;
            }

            return parentCategory.ToString();
        }

        private StoreDto CreateOnlineChannelDto(OnlineChannel onlineChannel)
        {
            // The store document carries only name and record id; its property collection is
            // always empty.
            return new StoreDto()
                   {
                       Name = onlineChannel.OnlineChannelName,
                       RecordId = onlineChannel.RecordId.ToString(),
                       Properties = new System.Collections.ObjectModel.Collection<IPropertyDto>()
                   };
        }

        /// <summary>
        /// Duplicate URLs are dropped case-insensitively, so "A.jpg" and "a.jpg" yield one media
        /// entry. The document id is "m_" plus recordId, such as "m_42", and the staging type is
        /// supplied by the caller.
        /// </summary>
        private void StageMedia(string recordId, RichMediaLocations locations, StagingType stagingType)
        {
            if (locations == null)
            {
                return;
            }

            var images = locations.Items.OrEmpty()
                                  .Distinct(x => x.Url, StringComparer.OrdinalIgnoreCase)
                                  .Select(CreateMediaDto)
                                  .ToArray();
            var entryMedia = new EntryMediaDto()
                             {
                                 RecordId = recordId,
                                 Media = images
                             };
            _stagingRepository.Save(new StagingDocument(string.Format("m_{0}", recordId), _serializer.Serialize(entryMedia), stagingType, _storeId.ToString(), _group, _currentSet));
        }

        private static MediaDto CreateMediaDto(RichMediaLocationsRichMediaLocation media)
        {
            // The stored URL is unescaped, so "a%20b.jpg" is saved as "a b.jpg".
            return new MediaDto()
                   {
                       AltText = media.AltText,
                       Url = Uri.UnescapeDataString(media.Url)
                   };
        }

        /// <summary>
        /// Value and type both come from property.Value and are tested in the same order, so a
        /// Decimal type always pairs with a decimal value.
        /// </summary>
        private PropertyDto CreatePropertyDto(CommerceProperty property)
        {
            var value = new LocalizedValue();
            value.Add(ParsePropertyValue(property.Value), _defaultLanguage);
            return new PropertyDto()
                   {
                       KeyName = property.Key, 
                       Value = value, 
                       PropertyType = ParsePropertyType(property.Value)
                   };
        }

        /// <summary>
        /// The type comes from the attribute's declared DataType, while the value comes from the
        /// runtime type of CategoryAttributeValue.
        /// </summary>
        private PropertyDto CreatePropertyDto(AttributeCategory property)
        {
            var value = new LocalizedValue();
            value.Add(ParsePropertyValue(property.CategoryAttributeValue), _defaultLanguage);
            return new PropertyDto()
                   {
                       KeyName = property.KeyName,
                       Value = value,
                       PropertyType = ParsePropertyType(property)
                   };
        }

        /// <summary>
        /// Parse commerce property value to value.
        /// </summary>
        /// <param name="value">Commerce property value.</param>
        private static object ParsePropertyValue(CommercePropertyValue value)
        {
            // Fields are tested in a fixed order and the first non-null one wins. When none is
            // set, the CommercePropertyValue itself is returned as the value.
            if (value.BooleanValue != null)
            {
                return value.BooleanValue;
            }

            if (value.ByteValue != null)
            {
                return value.ByteValue;
            }

            if (value.DateTimeOffsetValue != null)
            {
                return value.DateTimeOffsetValue;
            }

            if (value.DecimalValue != null)
            {
                return value.DecimalValue;
            }

            if (value.IntegerValue != null)
            {
                return value.IntegerValue;
            }

            if (value.LongValue != null)
            {
                return value.LongValue;
            }

            if (value.StringValue != null)
            {
                return value.StringValue;
            }

            return value;
        }

        /// <summary>
        /// Parse commerce property value to value.
        /// </summary>
        /// <param name="value">Commerce property value.</param>
        private static object ParsePropertyValue(AttributeValueBase value)
        {
            // Each known subtype unwraps to its payload. An unrecognized subtype is returned as
            // is.
            if (value is AttributeCurrencyValue)
            {
                return (value as AttributeCurrencyValue).CurrencyValue;
            }

            if (value is AttributeDateTimeOffsetValue)
            {
                return (value as AttributeDateTimeOffsetValue).Value;
            }

            if (value is AttributeFloatValue)
            {
                return (value as AttributeFloatValue).Value;
            }

            if (value is AttributeIntValue)
            {
                return (value as AttributeIntValue).Value;
            }

            if (value is AttributeTextValue)
            {
                return (value as AttributeTextValue).TextValue;
            }

            if (value is AttributeBooleanValue)
            {
                return (value as AttributeBooleanValue).Value;
            }

            if (value is AttributeRichMediaValue)
            {
                return (value as AttributeRichMediaValue).Value;
            }

            return value;
        }

        /// <summary>
        /// Follows the same field order as ParsePropertyValue so type and value agree. A string
        /// maps to Localized, and a value with no field set maps to Unknown.
        /// </summary>
        private static PropertyType ParsePropertyType(CommercePropertyValue value)
        {
            if (value.BooleanValue.HasValue)
            {
                return PropertyType.Boolean;
            }

            if (value.ByteValue.HasValue)
            {
                return PropertyType.Byte;
            }

            if (value.DateTimeOffsetValue.HasValue)
            {
                return PropertyType.DateTime;
            }

            if (value.DecimalValue.HasValue)
            {
                return PropertyType.Decimal;
            }

            if (value.IntegerValue.HasValue)
            {
                return PropertyType.Integer;
            }

            if (value.LongValue.HasValue)
            {
                return PropertyType.Long;
            }

            if (value.StringValue != null)
            {
                return PropertyType.Localized;
            }

            return PropertyType.Unknown;
        }

        /// <summary>
        /// TrueFalse is mapped explicitly. Every other data type is parsed by name, so a DataType
        /// with no same-named PropertyType member makes Enum.Parse throw ArgumentException.
        /// </summary>
        private static PropertyType ParsePropertyType(AttributeCategory property)
        {
            if (property.DataType == AttributeDataType.TrueFalse)
            {
                return PropertyType.Boolean;
            }

            return (PropertyType)Enum.Parse(typeof(PropertyType), property.DataType.ToString());
        }

        /// <summary>
        /// Takes no action, so attributes passed here are neither checked nor staged.
        /// </summary>
        public void OnValidateProductAttributes(IEnumerable<AttributeProduct> attributes)
        {
        }
    }
}
