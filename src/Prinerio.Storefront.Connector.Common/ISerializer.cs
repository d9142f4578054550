/*
 * Turns objects into strings and back; Program registers JsonNetSerializer for it.
 */
namespace Prinerio.Storefront.Connector.Common
{
    public interface ISerializer
    {
        string Serialize(object value);

        T Deserialize<T>(string value);
    }
}
