namespace Prinerio.Storefront.Connector.Common.Catalog
{
    /// <summary>The type of a property's value. Holds every name of Dynamics AX's attribute and product property types, which are parsed into it by name.</summary>
    public enum PropertyType
    {
        Unknown,
        Boolean,
        Byte,
        DateTime,
        Decimal,
        Integer,
        Long,
        Localized,
        Currency,
        Text
    }
}
