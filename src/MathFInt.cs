/*
 * Fixed-point trigonometry and interpolation helpers for FInt values, built around a quarter-wave
 * sine table with 181 entries. Sin takes degrees, folds any angle into the first quarter, reads
 * the table by a fractional index and interpolates between neighbouring entries; Lerp does that
 * interpolation. GenerateSinLookupTable computes the same 181 values with double math and prints
 * them as raw FInt integers, which is where the table's contents come from. Deg2Rad and Rad2Deg
 * are derived from PI, so they hold only the precision of its raw value.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;

public static class MathFInt
{
    /// <summary>
    /// Entry i holds the raw FInt value of sin(i × 0.5°), so 0 to 180 covers 0° to 90°; the values
    /// rise steadily to the last entry.
    /// </summary>
    static readonly int[] sinLookupTable = new int[]{
        0,2288,4575,6862,9149,11435,13720,16004,18286,20568,22847,25125,27402,29676,31947,34217,
        36483,38747,41008,43266,45521,47772,50019,52263,54503,56738,58970,61196,63418,65636,67848,70055,
        72257,74453,76643,78828,81007,83180,85346,87505,89659,91805,93944,96076,98201,100318,102428,104530,
        106624,108709,110787,112856,114916,116968,119011,121045,123069,125084,127090,129086,131072,133048,135014,136970,
        138915,140850,142774,144687,146589,148480,150360,152228,154084,155929,157762,159583,161392,163188,164973,166744,
        168503,170249,171982,173702,175409,177102,178782,180448,182101,183739,185364,186974,188571,190153,191720,193273,
        194811,196334,197843,199336,200814,202277,203724,205156,206572,207973,209358,210726,212079,213415,214736,216040,
        217327,218598,219852,221090,222311,223515,224701,225871,227023,228159,229276,230377,231459,232525,233572,234602,
        235613,236607,237583,238541,239480,240402,241305,242189,243056,243903,244733,245543,246335,247108,247862,248597,
        249314,250011,250690,251349,251989,252610,253212,253794,254357,254901,255425,255930,256416,256881,257328,257754,
        258161,258549,258917,259265,259593,259901,260190,260459,260708,260937,261146,261336,261505,261655,261785,261894,
        261984,262054,262104,262134,262144};

    public static readonly FInt PI = FInt.Create(823550, false);

    private static readonly FInt degreesInCircle = 360;
    private static readonly FInt degreesInCircleQuarter = 90;

    /// <summary>
    /// Equals 180 as an FInt; normalized 0..1 positions are scaled by it to get a fractional table
    /// index.
    /// </summary>
    private static readonly FInt sinlookupTableMaxIndex = sinLookupTable.Length - 1;
    public static readonly FInt Deg2Rad = PI * 2 / degreesInCircle;
    public static readonly FInt Rad2Deg = degreesInCircle / (PI * 2);

    public static FInt Sin(FInt deg)
    {
        FInt degNoNeg = deg;
        bool negative = false;

        // Negative angles are computed on their Inverse and the result is passed through Inverse
        // again at the end, using sin(-x) = -sin(x).
        if (deg < FInt.ZeroF)
        {
            negative = true;
            degNoNeg = deg.Inverse;
        }

        //normalize
        degNoNeg %= degreesInCircle;
        // Quarter is 0..3 after the modulo by 360. Example: 100° gives quarter 1, then 100 % 90 =
        // 10, normalized = 10/90.
        int quarter = (degNoNeg / degreesInCircleQuarter).IntValue;
        degNoNeg %= degreesInCircleQuarter;
        FInt normalized = degNoNeg / degreesInCircleQuarter; //squeeze value into 0-1 from 0-degreesInCircleQuarter

        // In quarters 1 and 3 sine falls as the angle grows, so the table is read backwards. For
        // 100°: (1 - 10/90) × 180 = 160, and entry 160 is sin(80°) = sin(100°).
        FInt realIndex = (quarter != 0 && quarter != 2) ? (FInt.OneF - normalized) * sinlookupTableMaxIndex : normalized * sinlookupTableMaxIndex;
        int floor = realIndex.IntValue;
        FInt lerpProgress = realIndex - floor;

        int low = sinLookupTable[floor];
        FInt value = FInt.Create(low, false);

        // At index exactly 180 (90° or 270°) there is no next entry, so the guard stops a read
        // past the table's end and the top entry is used as is.
        if (floor < sinLookupTable.Length - 1 && lerpProgress > FInt.ZeroF)
        {
            int high = sinLookupTable[floor + 1];
            FInt highValue = FInt.Create(high, false);
            value = MathFInt.Lerp(value, highValue, lerpProgress);
        }

        if (negative)
        {
            value = value.Inverse;
        }

        // Quarters 2 and 3 lie below the axis, so the sign flips there. For 270°: quarter 3, index
        // 180, top entry, then inverted.
        return (quarter == 0 || quarter == 1) ? value : value.Inverse;
    }

    public static FInt Clamp01(FInt val)
    {
        return Clamp(val, FInt.ZeroF, FInt.OneF);
    }

    public static FInt Clamp(FInt val, FInt min, FInt max)
    {
        return val < min ? min : (val > max ? max : val);
    }

    /// <summary>
    /// Same as the FInt overload, but the int bounds are converted to FInt when returned.
    /// </summary>
    public static FInt Clamp(FInt val, int min, int max)
    {
        return val < min ? (FInt)min : (val > max ? (FInt)max : val);
    }

    /// <summary>
    /// Progress is clamped to 0..1, so the result never leaves the from..to range. Sin depends on
    /// this with its fractional lerpProgress.
    /// </summary>
    public static FInt Lerp(FInt from, FInt to, FInt progress)
    {
        FInt progressClamped = progress < FInt.ZeroF ? FInt.ZeroF : (progress > FInt.OneF ? FInt.OneF : progress);
        return from + ((to - from) * progressClamped);
    }

    /// <summary>
    /// Inverse lerp on the clamped value. Example: val 15, min 10, max 20 gives 0.5; val 25 is
    /// clamped to 20 and gives 1.
    /// </summary>
    public static FInt ClampedILerp(FInt val, FInt min, FInt max)
    {
        FInt clamped = val < min ? min : (val > max ? max : val);
        return (clamped - min) / (max - min);
    }

    /// <summary>
    /// Unclamped inverse lerp: val 25, from 10, to 20 gives 1.5, and values below from give
    /// negatives.
    /// </summary>
    public static FInt ILerp(FInt val, FInt from, FInt to)
    {
        return (val - from) / (to - from);
    }

    //generate useful table values for a quarter of the circle (from 0 to 90 degrees)
    public static string GenerateSinLookupTable()
    {
        double[] sinValues = new double[181];
        for (int i = 0; i <= 180; ++i)
        {
            // i / 180 × 90 degrees steps in half degrees from 0 to 90. It uses Unity's float
            // Mathf.Deg2Rad, not this class's FInt constant.
            sinValues[i] = System.Math.Sin(((float)i / 180.0) * 90 * Mathf.Deg2Rad);
        }

        int[] rawInts = new int[181];
        for (int i = 0; i <= 180; ++i)
        {
            // RawValue is the FInt's internal integer, which Sin later turns back with
            // FInt.Create(raw, false).
            rawInts[i] = (int)FInt.Create(sinValues[i]).RawValue;
        }

        string intsString = String.Join(", ", rawInts.Select(val => val.ToString()).ToArray());
        StringBuilder sb = new StringBuilder(intsString);

        // Counts the spaces that follow each ", " separator and turns every tenth one into a
        // newline, giving ten values per printed line.
        int commaIndex = 0;
        for (int i = 0; i < sb.Length; ++i)
        {
            if (sb[i] == ' ')
            {
                commaIndex++;
                if (commaIndex % 10 == 0)
                {
                    sb[i] = '\n';
                }
            }
        }

        return sb.ToString();
    }
}
