/*
 * Carries the store, group, set number and language that a staging run works on.
 */
namespace Prinerio.Storefront.Connector.Common
{
    public class ImportContext
    {
        public string StoreId { get; set; }

        public string Group { get; set; }

        public int CurrentSet { get; set; }

        public string Language { get; set; }
    }
}
