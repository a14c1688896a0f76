/*
 * Extension methods that append collections, items and mapped values to a StringBuilder or trim
 * characters off its end. Each returns the same builder, so calls can be chained, as in
 * builder.AppendCollection(ids, ',').RemoveLast().
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace System.Text
{
    /// <summary>
    /// A class with extension methods for easy appending.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Bools are written as digits with no separator: {true, false, true} appends "101".
        /// </summary>
        public static StringBuilder AppendCollection(this StringBuilder builder, IEnumerable<bool> collection)
        {
            using (IEnumerator<bool> enumerator = collection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    builder.Append(enumerator.Current ? 1 : 0);
                }
            }

            return builder;
        }

        /// <summary>
        /// Nothing is placed between items: {1, 2, 3} appends "123". The generic item goes to
        /// Append(object), so value types are boxed and a null item appends nothing.
        /// </summary>
        public static StringBuilder AppendCollection<T>(this StringBuilder builder, IEnumerable<T> collection)
        {
            using (IEnumerator<T> enumerator = collection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    builder.Append(enumerator.Current);
                }
            }

            return builder;
        }

        /// <summary>
        /// The separator appears only between items: {1, 2, 3} with ',' appends "1,2,3". An empty
        /// collection appends nothing, and a single item appends no separator.
        /// </summary>
        public static StringBuilder AppendCollection<T>(this StringBuilder builder, IEnumerable<T> collection, char separator)
        {
            using (IEnumerator<T> enumerator = collection.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    builder.Append(enumerator.Current);
                    while (enumerator.MoveNext())
                    {
                        builder.Append(separator).Append(enumerator.Current);
                    }
                }
            }

            return builder;
        }

        /// <summary>
        /// Does nothing on an empty builder.
        /// </summary>
        public static StringBuilder RemoveLast(this StringBuilder builder)
        {
            if (builder.Length > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }

            return builder;
        }

        public static StringBuilder RemoveLast(this StringBuilder builder, int count)
        {
            // Removes only when at least count characters exist. A length of 5 with count 3 drops
            // the last three; a length of 2 with count 3 leaves the builder unchanged.
            if (builder.Length > count - 1)
            {
                builder.Remove(builder.Length - count, count);
            }

            return builder;
        }

        /// <summary>
        /// A null or empty builder is returned as is.
        /// </summary>
        public static StringBuilder TrimEnd(this StringBuilder sb)
        {
            if (sb == null || sb.Length == 0) return sb;

            // i ends on the last non-whitespace character, or at -1 when every character is
            // whitespace, which cuts the length to 0. For example, "ab  " stops at i = 1 and
            // becomes length 2.
            int i = sb.Length - 1;
            for (; i >= 0; --i)
                if (!Char.IsWhiteSpace(sb[i]))
                    break;

            // The length is only written when something is actually trimmed.
            if (i < sb.Length - 1)
                sb.Length = i + 1;

            return sb;
        }

        /// <summary>
        /// Appends a number of items with the specified separator between each.
        /// <code language="c#">
        /// builder.AppendMany(',', myArray);
        /// builder.AppendMany(',', "A", "B", "C");
        /// builder.AppendMany(',', enumerableObj);
        /// </code>
        /// </summary>
        /// <typeparam name="T">The type of the items.</typeparam>
        /// <param name="builder">The string builder to append with.</param>
        /// <param name="separator">The separator to use between items.</param>
        /// <param name="items">The items to append.</param>
        /// <returns>The string builder.</returns>
        public static StringBuilder AppendMany<T>(this StringBuilder builder, char separator, params T[] items)
        {
            // Same layout as the separator form of AppendCollection, but for a params array; an
            // empty array appends nothing.
            if (items.Length > 0)
            {
                builder.Append(items[0]);

                if (items.Length > 1)
                {
                    for (int i = 1; i < items.Length; i++)
                    {
                        builder.Append(separator).Append(items[i]);
                    }
                }
            }

            return builder;
        }

        /// <summary>
        /// Appends to the <see cref="StringBuilder"/>, without using <code>builder.Append(string appendable.ToString())</code>.
        /// </summary>
        /// <param name="builder">The string builder to append with.</param>
        /// <param name="appendable">The appendable to append.</param>
        /// <returns>The string builder.</returns>
        public static StringBuilder AppendExtended(this StringBuilder builder, IAppendable appendable)
        {
            // Whatever AppendTo returns is passed back to the caller.
            return appendable.AppendTo(builder);
        }

        /// <summary>
        /// An extension to append custom types as a string without having to call <code>builder.Append(string func(param).ToString())</code>.
        /// </summary>
        /// <typeparam name="TIn">The type to take as a parameter.</typeparam>
        /// <typeparam name="TFunc">The type to return. Can be any value type.</typeparam>
        /// <param name="builder">The string builder to append with.</param>
        /// <param name="item">The item to pass to the function.</param>
        /// <param name="func">The function to use.</param>
        /// <returns>The string builder.</returns>
        public static StringBuilder Append<TIn, TFunc>(this StringBuilder builder, TIn item, Func<TIn, TFunc> func) where TFunc : struct
        {
            // func runs once, and its value result goes straight to StringBuilder.Append.
            return builder.Append(func(item));
        }

        /// <summary>
        /// An extension to clear the string builder.
        /// </summary>
        /// <param name="builder">The <see cref="StringBuilder"/> to clear.</param>
        public static StringBuilder Clear(this StringBuilder builder)
        {
            // Empties the builder by removing its whole content. Where StringBuilder has its own
            // instance Clear method, C# picks that instead of this extension.
            return builder.Remove(0, builder.Length);
        }
    }
}
