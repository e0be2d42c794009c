/*
 * Joins strings with a given separator, or with a comma and space. An empty sequence gives an
 * empty string.
 */
using System.Collections.Generic;

namespace Unity.IL2CPP.Common
{
    public static class EnumerableExtensions
    {
        public static string AggregateWithComma(this IEnumerable<string> items)
        {
            return items.AggregateWith(", ");
        }

        public static string AggregateWith(this IEnumerable<string> items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
