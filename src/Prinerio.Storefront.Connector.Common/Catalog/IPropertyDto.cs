/*
 * A named property whose value can hold one entry per language.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public interface IPropertyDto
    {
        string KeyName { get; }

        LocalizedValue Value { get; }
    }
}
