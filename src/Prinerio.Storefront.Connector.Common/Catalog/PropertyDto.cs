/*
 * A typed property with a value per language; CreateProperty builds a localized property in one
 * language.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class PropertyDto : IPropertyDto
    {
        public string KeyName { get; set; }

        public PropertyType PropertyType { get; set; }

        public LocalizedValue Value { get; set; } = new LocalizedValue();

        /// <summary>
        /// PropertyType is always set to Localized. More languages can be added later with
        /// Value.Add, for example Value.Add("Rot", "de").
        /// </summary>
        public static PropertyDto CreateProperty(string language, string keyName, string value)
        {
            var propertyDto = new PropertyDto { KeyName = keyName, PropertyType = PropertyType.Localized };
            propertyDto.Value.Add(value, language);
            return propertyDto;
        }
    }
}
