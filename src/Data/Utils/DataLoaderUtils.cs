/*
 * Extension helpers that turn raw table-cell strings into ints, floats, ranges, arrays, enums and
 * comparison operators, mostly falling back to a default such as 0 when input does not parse. A
 * second group splits sequences of MIVEFEN.GoogleDriveAccess.TSVData.Row into groups, either by a
 * key or by a predicate on neighbouring rows, and keeps input order inside each group. The static
 * constructor builds the shared operator map and both number formats before any member runs. The
 * float helpers try the comma format first and the point format second.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace Data.Utils
{
    public static class DataLoaderUtils
    {
        /// <summary>
        /// Clones of the invariant format that differ only in decimal separator: comma here and
        /// point in altFloatFormatInfo.
        /// </summary>
        private static NumberFormatInfo floatFormatInfo;
        private static NumberFormatInfo altFloatFormatInfo;
        /// <summary>
        /// Maps each operator token to its BoolOpType, and both GetBoolOpStringFrom and ToBoolOp
        /// read it.
        /// </summary>
        private static readonly Dictionary<string, BoolOpType> boolOpMap;

        static DataLoaderUtils()
        {
            boolOpMap = new Dictionary<string, BoolOpType>()
            {
                { "==", BoolOpType.Equal },
                { "!=", BoolOpType.NotEqual },
                { ">=", BoolOpType.GreaterEqual },
                { "<=", BoolOpType.LesserEqual },
                { ">", BoolOpType.Greater },
                { "<", BoolOpType.Lesser },
            };

            floatFormatInfo = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
            floatFormatInfo.NumberDecimalSeparator = ",";
            
            altFloatFormatInfo = (NumberFormatInfo)NumberFormatInfo.InvariantInfo.Clone();
            altFloatFormatInfo.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Only the exact string "1" is true, so "true", "01" and null all give false.
        /// </summary>
        public static bool ToBool(this string rawString)
        {
            return rawString == "1";
        }

        /// <summary>
        /// Any TryParse failure gives 0, including null, non-numeric text or a value outside int
        /// range. The overload below returns the caller's default instead, and ToNullInt returns
        /// null.
        /// </summary>
        public static int ToInt(this string rawString)
        {
            int result;
            return int.TryParse(rawString, out result) ? result : 0;
        }

        public static int ToInt(this string rawString, int defaultVal)
        {
            int result;
            return int.TryParse(rawString, out result) ? result : defaultVal;
        }

        public static int? ToNullInt(this string rawString)
        {
            int result;
            return int.TryParse(rawString, out result) ? (int?) result : null;
        }

        /// <summary>
        /// Takes the first two separator-delimited parts as min and max, so "3;7" gives 3 and 7.
        /// "5" sets only min and leaves max as a new IntRange holds it, and parts that do not parse
        /// become 0 through ToInt.
        /// </summary>
        public static IntRange ToIntRange(this string rawString, char separator = ';')
        {
            var range = new IntRange();

            if (!rawString.IsNullOrEmpty())
            {
                var strings = rawString.Split(separator);
                if (strings.Length > 0)
                {
                    range.min = strings[0].ToInt();
                }
                if (strings.Length > 1)
                {
                    range.max = strings[1].ToInt();
                }
            }

            return range;
        }

        /// <summary>
        /// Reads one digit per character instead of splitting, so the result is as long as the
        /// string and "1a3" becomes [1, 0, 3].
        /// </summary>
        public static int[] ToIntArray(this string rawString)
        {
            if (rawString.IsNullOrEmpty())
            {
                return new int[0];
            }

            var array = new int[rawString.Length];
            for (var index = 0; index < rawString.Length; index++)
                array[index] = CharToDigit(rawString[index]);
            return array;
        }

        /// <summary>
        /// Parses each split part with ToInt, so "4,,x" with ',' gives [4, 0, 0].
        /// </summary>
        public static int[] ToIntArray(this string rawString, char separator)
        {
            if (rawString.IsNullOrEmpty())
            {
                return new int[0];
            }

            var split = rawString.Split(separator);
            var array = new int[split.Length];
            for (var index = 0; index < split.Length; index++)
            {
                array[index] = split[index].ToInt();
            }
            return array;
        }

        public static FInt ToFInt(this string rawString)
        {
            FInt result;
            return FInt.TryParse(rawString, out result) ? result : FInt.ZeroF;
        }

        private static int CharToDigit(char chr)
        {
            // Subtracting 48, the code of '0', turns '7' into 7, and any non-digit gives 0.
            return chr <= '9' && chr >= '0' ? chr - 48 : 0;
        }

        public static int GetInt(this MIVEFEN.GoogleDriveAccess.TSVData.Row row, string key)
        {
            string v;
            return !row.TryGetValue(key, out v) ? 0 : v.ToInt();
        }

        public static bool IsFloat(this string rawString)
        {
            float val;
            
            return float.TryParse(rawString, NumberStyles.Any, floatFormatInfo, out val)
                   || float.TryParse(rawString, NumberStyles.Any, altFloatFormatInfo, out val);
        }

        /// <summary>
        /// Returns the first successful parse, trying the comma format and then the point format,
        /// or 0 when both reject the text.
        /// </summary>
        public static float ToFloat(this string rawString)
        {
            float result;
            
            if (float.TryParse(rawString, NumberStyles.Any, floatFormatInfo, out result)) return result;
            if (float.TryParse(rawString, NumberStyles.Any, altFloatFormatInfo, out result)) return result;
            
            return 0f;
        }

        public static bool IsNullOrEmpty(this string rawString)
        {
            return string.IsNullOrEmpty(rawString);
        }

        public static bool IsEmptyOrEqual(this string rawString, string equalTo)
        {
            return string.IsNullOrEmpty(rawString) || rawString == equalTo;
        }

        /// <summary>
        /// On any parse failure, such as null, an empty string or an unknown name, returns the
        /// element at index 0 of Enum.GetValues.
        /// </summary>
        public static T ToEnum<T>(this string rawString)
        {
            try
            {
                return (T) Enum.Parse(typeof(T), rawString);
            }
            catch (Exception)
            {
                return (T)Enum.GetValues(typeof (T)).GetValue(0);
            }
        }

        /// <summary>
        /// Walks from the last child down, so DestroyImmediate, which removes a child at once, does
        /// not shift indices still to be visited. The immediate variant is used outside play mode.
        /// </summary>
        public static void DestroyAllChildren(this Transform transform)
        {
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                if(Application.isPlaying)
                    UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
                else
                    UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Groups rows by key regardless of position, so non-adjacent rows with equal keys share
        /// one list. The selector must not return null, because Dictionary rejects null keys.
        /// </summary>
        public static Dictionary<T, List<MIVEFEN.GoogleDriveAccess.TSVData.Row>> GetGroupedRows<T>(
            this IEnumerable<MIVEFEN.GoogleDriveAccess.TSVData.Row> rows, Func<MIVEFEN.GoogleDriveAccess.TSVData.Row, T> keySelector)
        {
            var result = new Dictionary<T, List<MIVEFEN.GoogleDriveAccess.TSVData.Row>>();

            foreach (var row in rows)
            {
                var key = keySelector(row);
                List<MIVEFEN.GoogleDriveAccess.TSVData.Row> list;
                if (!result.TryGetValue(key, out list))
                {
                    list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
                    result.Add(key, list);
                }
                list.Add(row);
            }

            return result;
        }

        /// <summary>
        /// Groups consecutive rows: a row with an empty key joins the running group, and only a
        /// non-empty key that differs from the group's first key starts a new group. Keys A, "", B,
        /// "" give A with rows 1-2 and B with rows 3-4, and leading empty-key rows go under "". A
        /// key that comes back after another key overwrites its earlier group through the indexer.
        /// </summary>
        public static Dictionary<string, List<MIVEFEN.GoogleDriveAccess.TSVData.Row>> GetGroupedRowsWithEmpty(this IEnumerable<MIVEFEN.GoogleDriveAccess.TSVData.Row> rows, Func<MIVEFEN.GoogleDriveAccess.TSVData.Row, string> keySelector)
        {
            var result = new Dictionary<string, List<MIVEFEN.GoogleDriveAccess.TSVData.Row>>();

            var list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
            var prevKey = string.Empty;

            foreach (var row in rows)
            {
                var key = keySelector(row);

                if (list.Count > 0 && key != prevKey && !key.IsNullOrEmpty())
                {
                    result[prevKey] = list;
                    list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
                }
                if (list.Count == 0)
                {
                    prevKey = key;
                }
                list.Add(row);
            }
            
            if (list.Count > 0)
            {
                result[prevKey] = list;
            }

            return result;
        }

        /// <summary>
        /// Uses the same boundary rule as GetGroupedRowsWithEmpty, but appends groups to a list, so
        /// a key that comes back after another key yields a separate group.
        /// </summary>
        public static List<List<MIVEFEN.GoogleDriveAccess.TSVData.Row>> GetSplitRowsWithEmpty(this IEnumerable<MIVEFEN.GoogleDriveAccess.TSVData.Row> rows, Func<MIVEFEN.GoogleDriveAccess.TSVData.Row, string> keySelector)
        {
            var result = new List<List<MIVEFEN.GoogleDriveAccess.TSVData.Row>>();

            var list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
            var prevKey = string.Empty;

            foreach (var row in rows)
            {
                var key = keySelector(row);

                if (list.Count > 0 && key != prevKey && !key.IsNullOrEmpty())
                {
                    result.Add(list);
                    list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
                }
                if (list.Count == 0)
                {
                    prevKey = key;
                }
                list.Add(row);
            }

            if (list.Count > 0)
            {
                result.Add(list);
            }
            
            return result;
        }

        /// <summary>
        /// The predicate receives the previous row and the current row, and true makes the current
        /// row open a new group. Empty input gives an empty list.
        /// </summary>
        public static List<List<MIVEFEN.GoogleDriveAccess.TSVData.Row>> GetSplitRows(this IEnumerable<MIVEFEN.GoogleDriveAccess.TSVData.Row> rows, Func<MIVEFEN.GoogleDriveAccess.TSVData.Row, MIVEFEN.GoogleDriveAccess.TSVData.Row, bool> splitPredicate)
        {
            var result = new List<List<MIVEFEN.GoogleDriveAccess.TSVData.Row>>();

            var list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
            MIVEFEN.GoogleDriveAccess.TSVData.Row lastUsedRow = null;
            
            foreach (var row in rows)
            {
                if (lastUsedRow == null)
                {
                    lastUsedRow = row;
                    list.Add(row);
                }
                else
                {
                    if (splitPredicate(lastUsedRow, row))
                    {
                        result.Add(list);
                        list = new List<MIVEFEN.GoogleDriveAccess.TSVData.Row>();
                    }

                    list.Add(row);
                    lastUsedRow = row;
                }
            }
            
            if (list.Count > 0)
            {
                result.Add(list);
            }
            
            return result;
        }

        public static void AddArrayElement<T>(ref T[] array, T element)
        {
            AddArrayElement<T>(ref array, element, array.Length);
        }

        /// <summary>
        /// Growing to position + 1 means position 5 in a 2-element array leaves indices 2-4 at
        /// default(T). A null array or a negative position changes nothing.
        /// </summary>
        public static void AddArrayElement<T>(ref T[] array, T element, int position)
        {
            if (array == null)
            {
                return;
            }
            if (position < 0)
            {
                return;
            }

            if (array.Length <= position)
            {
                Array.Resize<T>(ref array, position+1);
            }
            
            array[position] = element;
        }

        /// <summary>
        /// Returns the first key, in the map's enumeration order, that the string starts with, or
        /// an empty string when none does. A prefix such as "&lt;=10" is enough here.
        /// </summary>
        public static string GetBoolOpStringFrom(string rawString)
        {
            foreach (var kv in boolOpMap)
            {
                if (rawString.StartsWith(kv.Key))
                {
                    return kv.Key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Needs the whole string to match, so "&lt;=" gives LesserEqual while "&lt;=10" falls back
        /// to defaultOp.
        /// </summary>
        public static BoolOpType ToBoolOp(this string rawString, BoolOpType defaultOp = BoolOpType.Ignored)
        {
            BoolOpType result;

            return boolOpMap.TryGetValue(rawString, out result)
                ? result
                : defaultOp;
        }
    }
}
