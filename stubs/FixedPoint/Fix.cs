// Stand-in for the EvviVanFPLib fixed-point library: Fix is a signed fixed-point number with 18 fractional bits
// (1.0 = 262144) held in a long, as MathFInt's sine table and PI assume.
using System;
using System.Globalization;

namespace EvviVanFPLib
{
    [Serializable]
    public struct Fix : IComparable<Fix>, IEquatable<Fix>
    {
        public const int SHIFT_AMOUNT = 18;
        public const long One = 1L << SHIFT_AMOUNT;

        public long RawValue;

        public static readonly Fix ZeroF = new Fix { RawValue = 0 };
        public static readonly Fix OneF = new Fix { RawValue = One };

        public static Fix Create(long value, bool useMultiple)
        {
            return new Fix { RawValue = useMultiple ? value << SHIFT_AMOUNT : value };
        }

        public static Fix Create(double value)
        {
            return new Fix { RawValue = (long)Math.Round(value * One) };
        }

        public static Fix Create(float value)
        {
            return Create((double)value);
        }

        public static bool TryParse(string text, out Fix result)
        {
            double value;
            bool ok = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            result = ok ? Create(value) : ZeroF;
            return ok;
        }

        public int IntValue { get { return (int)(RawValue >> SHIFT_AMOUNT); } }
        public Fix Inverse { get { return new Fix { RawValue = -RawValue }; } }

        public int ToInt() { return IntValue; }
        public float ToFloat() { return (float)ToDouble(); }
        public double ToDouble() { return (double)RawValue / One; }

        public static implicit operator Fix(int value) { return Create(value, true); }
        public static explicit operator int(Fix value) { return value.IntValue; }

        public static Fix operator +(Fix a, Fix b) { return new Fix { RawValue = a.RawValue + b.RawValue }; }
        public static Fix operator -(Fix a, Fix b) { return new Fix { RawValue = a.RawValue - b.RawValue }; }
        public static Fix operator *(Fix a, Fix b) { return new Fix { RawValue = (a.RawValue * b.RawValue) >> SHIFT_AMOUNT }; }
        public static Fix operator *(Fix a, int b) { return new Fix { RawValue = a.RawValue * b }; }
        public static Fix operator /(Fix a, Fix b) { return new Fix { RawValue = (a.RawValue << SHIFT_AMOUNT) / b.RawValue }; }
        public static Fix operator /(Fix a, int b) { return new Fix { RawValue = a.RawValue / b }; }
        public static Fix operator %(Fix a, Fix b) { return new Fix { RawValue = a.RawValue % b.RawValue }; }

        public static bool operator <(Fix a, Fix b) { return a.RawValue < b.RawValue; }
        public static bool operator >(Fix a, Fix b) { return a.RawValue > b.RawValue; }
        public static bool operator <=(Fix a, Fix b) { return a.RawValue <= b.RawValue; }
        public static bool operator >=(Fix a, Fix b) { return a.RawValue >= b.RawValue; }

        public int CompareTo(Fix other) { return RawValue.CompareTo(other.RawValue); }
        public bool Equals(Fix other) { return RawValue == other.RawValue; }
        public override bool Equals(object obj) { return obj is Fix && Equals((Fix)obj); }
        public override int GetHashCode() { return RawValue.GetHashCode(); }
        public override string ToString() { return ToDouble().ToString(CultureInfo.InvariantCulture); }
    }

    // Named by the game's alias lines only; no operation on them is used.
    public struct FFloat { }
    public struct FLong { }
    public struct FVector2 { }
    public struct FVector3 { }
}
