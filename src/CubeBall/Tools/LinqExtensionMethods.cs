/*
 * Extension helpers over IEnumerable. ForEach runs an action on each item in enumeration order.
 * MinBy walks the sequence once and returns the element with the smallest selected key, using
 * either the given comparer or the default one for the key type.
 */
using System;
using System.Collections.Generic;

namespace CubeBall.Tools
{
    public static class LinqExtensionMethods
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (T item in enumerable)
            {
                action(item);
            }
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource,TKey> selector)
        {
            // Passing null makes the overload below fall back to Comparer<TKey>.Default.
            return MinBy(source, selector, null);
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource,TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            comparer = comparer ?? Comparer<TKey>.Default;
            
            using (var sourceIterator = source.GetEnumerator())
            {
                // An empty sequence throws here rather than returning default(TSource).
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var min = sourceIterator.Current;
                var minKey = selector(min);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // The test is strictly less-than, so on ties the earliest element wins: for
                    // keys 3, 1, 1, the second element is returned.
                    if (comparer.Compare(candidateProjected, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }
    }
}
