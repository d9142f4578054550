/*
 * A media item's URL together with its alternative text.
 */
namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class MediaDto
    {
        public string AltText { get; set; }

        public string Url { get; set; }
    }
}
