/*
 * Sequence helpers that tolerate null, plus a distinct operation by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinerio.Storefront.Connector.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> source)
        {
            // Lets a caller enumerate a null collection as an empty one.
            return source ?? Enumerable.Empty<T>();
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any reads at most one element, but it still starts a lazy sequence.
            return source == null || !source.Any();
        }

        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            // Keeps the first element for each key under the comparer; with OrdinalIgnoreCase, the
            // keys "A" and "a" keep only the first element.
            return source.DistinctBy(keySelector, comparer);
        }
    }
}
