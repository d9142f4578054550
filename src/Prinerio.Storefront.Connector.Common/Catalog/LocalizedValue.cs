/*
 * Holds one value per language, in a dictionary keyed by the language.
 */
using System.Collections.Generic;

namespace Prinerio.Storefront.Connector.Common.Catalog
{
    public class LocalizedValue
    {
        /// <summary>The value in each language, by language.</summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Adding a second value for "en-us" overwrites the first one. A null language throws,
        /// because it is the dictionary key.
        /// </summary>
        public void Add(object value, string language)
        {
            Values[language] = value;
        }
    }
}
