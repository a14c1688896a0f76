/*
 * Independent static helpers: rounding to multiples, string conversion of dictionaries and arrays,
 * unclamped lerps, packing colours to and from integers, progress and taper curves, wrap-around
 * index math, Gaussian random numbers and nullable int parsing. No state is shared between them.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Helper
{
    /// <summary>
    /// Rounds to the nearest int, then to a multiple of roundNumber, moving away from zero when the
    /// remainder exceeds roundNumber / 3 in integer division. For 5: 17 has remainder 2 &gt; 1, so
    /// it gives 20, while 16 gives 15. For -17 the remainder is -2, so it gives -20. A roundNumber
    /// of zero throws DivideByZeroException.
    /// </summary>
    public static int RoundTo(float number, int roundNumber)
    {
        int retVal = Mathf.RoundToInt(number);
        int reminder = retVal % roundNumber;
        if (reminder != 0)
        {
            bool goToHigher = Mathf.Abs(reminder) > roundNumber / 3;
            if (retVal > 0)
            {
                if (goToHigher)
                {
                    retVal = retVal + (roundNumber - reminder);
                }
                else
                {
                    retVal = retVal - reminder;
                }
            }
            else
            {
                if (goToHigher)
                {
                    retVal = retVal - (roundNumber + reminder);
                }
                else
                {
                    retVal = retVal - reminder;
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// A null dictionary yields an empty string; each pair becomes a "key =&gt; value" line, with
    /// null values written as empty.
    /// </summary>
    public static string PrintDictionary(Dictionary<string, string> dictionary)
    {
        string str = string.Empty;
        if (dictionary != null)
        {
            foreach (KeyValuePair<string, string> pair in dictionary)
            {
                string str2 = str;
                str = str2 + pair.Key + " => " + ((pair.Value != null) ? pair.Value : string.Empty) + "\n";
            }
        }
        return str;
    }

    public static string PrintDictionary(Dictionary<string, object> dictionary)
    {
        string str = string.Empty;
        if (dictionary != null)
        {
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                string str2 = str;
                str = str2 + pair.Key + " => " + ((pair.Value != null) ? pair.Value.ToString() : string.Empty) + "\n";
            }
        }
        return str;
    }

    /// <summary>
    /// Unclamped, so t outside 0..1 extrapolates beyond from and to.
    /// </summary>
    public static float ULerp(float from, float to, float t)
    {
        return from + ((to - from) * t);
    }
    
    public static Vector3 ULerp(Vector3 from, Vector3 to, float t)
    {
        return new Vector3(
            from.x + ((to.x - from.x) * t),
            from.y + ((to.y - from.y) * t),
            from.z + ((to.z - from.z) * t)
            );
    }

    /// <summary>
    /// Doubles n times, so n of zero or less gives 1, and n of 31 or more overflows int.
    /// </summary>
    public static int NthPowerOfTwo(int n)
    {
        int retVal = 1;
        for (int i = 0; i < n; i++)
        {
            retVal *= 2;
        }

        return retVal;
    }

    /// <summary>
    /// Reads the lowest byte as blue, the next as green and the rest as red: 0xFF8000 gives r 1, g
    /// 128/255, b 0, with alpha 1.
    /// </summary>
    public static Color ColorFromInt(int colorInt)
    {
        float b = (colorInt % 256) / 255f;
        colorInt /= 256;
        float g = (colorInt % 256) / 255f;
        colorInt /= 256;
        float r = colorInt / 255f;

        return new Color(r, g, b);
    }

    /// <summary>
    /// The inverse of ColorFromInt, but channels are truncated rather than rounded, so 0.5 becomes
    /// 127, and alpha is dropped.
    /// </summary>
    public static int IntFromColor(Color color)
    {
        int i = (int) (color.r * 255f);
        i <<= 8;
        i += (int)(color.g * 255);
        i <<= 8;
        i += (int)(color.b * 255);
        return i;
    }


    public static string BoolArrayToString(bool[] bools)
    {
        StringBuilder sb = new StringBuilder(bools.Length);
        foreach (bool b in bools)
        {
            sb.Append(b.ToBit());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Unclamped; equal min and max divide by zero.
    /// </summary>
    public static float ProgressWithinBounds(float curr, float min, float max)
    {
        return (curr - min) / (max - min);
    }
    
    public static float ProgressWithinBoundsClamped(float curr, float min, float max)
    {
        return (Mathf.Clamp(curr, min, max) - min) / (max - min);
    }

    /// <summary>
    /// Only '1' maps to true; every other character maps to false.
    /// </summary>
    public static bool[] ParseStringToBoolArray(string parsableString)
    {
        return System.Array.ConvertAll(parsableString.ToCharArray(), (char c) => c=='1');
    }

    public static int[] ParseStringToIntArray(string parsableString)
    {
        // Subtracts '0' from each char, so "305" gives [3,0,5]; non-digit characters give other
        // values without any check.
        return System.Array.ConvertAll(parsableString.ToCharArray(), (char c) => c-'0');
    }
    
    public static int[] ParseStringToIntArray(string parsableString, char delimiter)
    {
        // Each piece goes through int.Parse, so an empty or non-numeric piece throws.
        return System.Array.ConvertAll(parsableString.Split(delimiter), int.Parse);
    }

    /// <summary>
    /// Reads alternating keys and values: "a,1,b,2,a,3" gives {a:1, b:2}. A trailing key without a
    /// value is dropped, and a duplicate key keeps its first value.
    /// </summary>
    public static Dictionary<string, string> ParseStringToDictionary(this string parsableString, char delimiter = '|')
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        if (!string.IsNullOrEmpty(parsableString))
        {
            string[] arr = parsableString.Split(delimiter);
            for (int i = 0; i < arr.Length-1; i+=2)
            {
                if (!dict.ContainsKey(arr[i]))
                {
                    dict.Add(arr[i], arr[i+1]);
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Writes key, separator, value, separator for every entry before the final RemoveLast call.
    /// </summary>
    public static string DictionaryToString<T>(this Dictionary<string, T> dict, char separator = '|')
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, T> kvp in dict)
        {
            sb.Append(kvp.Key).Append(separator);
            sb.Append(kvp.Value).Append(separator);
        }

        sb.RemoveLast();
        return sb.ToString();
    }

    /// <summary>
    /// An empty array gives an empty string; separators go only between values.
    /// </summary>
    public static string IntArrayToString(int[] array, char separator)
    {
        if (array.Length > 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(array[0]);
            for (int i = 1; i < array.Length; i++)
            {
                sb.Append(separator).Append(array[i]);
            }

            return sb.ToString();
        }
        return string.Empty;
    }

    public static List<int> GetOrderedIntList(int from, int toExclusive)
    {
        List<int> list = new List<int>();
        for (int i = from; i < toExclusive; i++)
        {
            list.Add(i);
        }
        return list;
    }

    /// <summary>
    /// Wraps by a single range length: with 0..4, 5 gives 0 and -1 gives 4, but 10 gives 5, so only
    /// one step of overshoot comes back into range.
    /// </summary>
    public static int ClampRepeat(int value, int min, int max)
    {
        if (min == max)
        {
            return min;
        }
        if (value > max)
        {
            return value - (max - min + 1);
        }
        if (value < min)
        {
            return value + (max - min + 1);
        }
        return value;
    }

    /// <summary>
    /// Falls from 1 to middle below the target range, holds middle inside it and climbs back to 1
    /// at maxValue. With 0, 10, 20, 30 and middle 0.5: 5 gives 0.75, 15 gives 0.5 and 25 gives
    /// 0.75.
    /// </summary>
    public static float GetInwardTaperedValue(float value, float minValue, float targetRangeStart, float targetRangeEnd, float maxValue, float middle)
    {
        if (value < targetRangeStart)
        {
            return 1f - (ProgressWithinBoundsClamped(value, minValue, targetRangeStart)*(1f-middle));
        }

        if (value < targetRangeEnd)
        {
            return middle;
        }

        return (ProgressWithinBoundsClamped(value, targetRangeEnd, maxValue)*(1f-middle))+middle;
    }

    /// <summary>
    /// Box–Muller transform: two uniform samples give one standard normal value, which is scaled by
    /// stdDev and shifted by mean.
    /// </summary>
    public static double GetGaussianRandom(float mean, float stdDev)
    {
        float u1 = Random.value;
        float u2 = Random.value;

        double randomStdNormal = System.Math.Sqrt(-2.0 * System.Math.Log(u1)) *
                     System.Math.Sin(2.0 * System.Math.PI * u2);

        return mean + stdDev * randomStdNormal;
    }

    /// <summary>
    /// Shorter way around a cycle: a 1, b 9, length 10 gives min(8, 2) = 2.
    /// </summary>
    public static int CyclicDistance(int a, int b, int length)
    {
        if(a == b)
        {
            return 0;
        }
        if(a < b)
        {
            return Mathf.Min(Mathf.Abs(b - a), Mathf.Abs(length - b + a));
        }
        return Mathf.Min(Mathf.Abs(a - b), Mathf.Abs(length - a + b));
    }

    /// <summary>
    /// Unparsable or null input gives null instead of throwing.
    /// </summary>
    public static int? TryParseNullableInt(string val)
    {
        int outValue;
        return int.TryParse(val, out outValue) ? (int?)outValue : null;
    }
}
