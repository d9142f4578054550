/*
 * Turns a kit product's variant-to-component map into a dictionary from each kit variant id to the
 * distinct product ids of its components. An empty dictionary is returned when the composition
 * information, the kit definition or the map is missing or empty.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;

namespace Prinerio.Storefront.Connector.AX2012CU10.Staging.Extensions
{
    public static class ProductExtensions
    {
        public static IDictionary<long, IEnumerable<long>> ExtractVariantMap(this Product productKit)
        {
            var productCompositionInformation = productKit.CompositionInformation;
            if (productCompositionInformation?.KitDefinition == null
                || productCompositionInformation.KitDefinition.KitVariantToComponentMap == null
                || !productCompositionInformation.KitDefinition.KitVariantToComponentMap.Any())
            {
                return new Dictionary<long, IEnumerable<long>>();
            }

            // A repeated KitVariantId makes ToDictionary throw ArgumentException. Each inner
            // Select is lazy and is re-evaluated every time its sequence is enumerated.
            return productCompositionInformation.KitDefinition.KitVariantToComponentMap.ToDictionary(k => k.KitVariantId,
                v => v.KitComponentKeyList.Select(x => x.DistinctProductId));
        }
    }
}
