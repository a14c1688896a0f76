/*
 * Formats a sequence as a bracketed, comma-separated string, optionally mapping each item through
 * a selector first; a null sequence or null value prints as "null".
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Extensions.Printables
{
    public static class PrintableExtensions
    {
        public static string ToPrintableString<T>(this IEnumerable<T> items, PrintDir dir = PrintDir.Horizontal)
        {
            return items.ToPrintableString(item => item, dir);
        }

        public static string ToPrintableString<T>(this IEnumerable<T> items, Func<T, object> selector, PrintDir dir = PrintDir.Horizontal)
        {
            if (items == null)
                return "null";

            string separator = dir == PrintDir.Vertical ? ",\n" : ", ";
            StringBuilder builder = new StringBuilder("[");
            bool first = true;
            foreach (T item in items)
            {
                // Horizontal gives "[1, 2]"; Vertical puts each item on its own line,
                // "[\n1,\n2\n]"; an empty sequence gives "[]" in both layouts, as the closing
                // newline is added only after at least one item.
                builder.Append(first ? (dir == PrintDir.Vertical ? "\n" : "") : separator);
                object value = selector(item);
                builder.Append(value == null ? "null" : value.ToString());
                first = false;
            }
            if (!first && dir == PrintDir.Vertical)
                builder.Append('\n');
            return builder.Append(']').ToString();
        }
    }
}
