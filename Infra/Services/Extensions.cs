using System;
using System.Collections;

namespace Sharp.Infra.Services.Services
{
    public static class EnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            int count = 0;
            foreach (object item in items)
                count++;
            return count;
        }

        /// <summary>
        /// The index of item, or -1.
        /// </summary>
        public static int Find(this IEnumerable items, object item)
        {
            return items.Find(item, Equals);
        }

        /// <summary>
        /// The index of the first element that equals(item, element) accepts, or -1.
        /// </summary>
        public static int Find(this IEnumerable items, object item, Func<object, object, bool> equals)
        {
            int index = 0;
            foreach (object element in items)
            {
                if (equals(item, element))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// The element at index.
        /// </summary>
        public static object Find(this IEnumerable items, int index)
        {
            foreach (object element in items)
            {
                if (index-- == 0)
                    return element;
            }
            throw new ArgumentOutOfRangeException(nameof(index));
        }
    }
}
