/*
 * Resource lookup, null-or-empty test and per-item loop helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace libmpv.Extensions
{
    public static class ElementExtensions
    {
        public static T GetStoryboardResource<T>(this FrameworkElement element, string key) => (T)element.FindResource(key);

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static void ForEachEnumerable<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }
    }
}
