/*
 * Wraps any single value, including null, in a lazy one-item sequence.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuickBuild.Prototyping.Utils
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<T> AsEnumerable<T>(this T obj)
        {
            yield return obj;
        }
    }
}
