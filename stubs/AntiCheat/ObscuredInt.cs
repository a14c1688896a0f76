// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int kept XOR-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// This stub only XOR-masks the value, whereas the toolkit's ObscuredInt also keeps a decoy
    /// copy and reports mismatches to its cheating detector.
    /// </summary>
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        static readonly System.Random keys = new System.Random();
        readonly int key, hidden;

        ObscuredInt(int value)
        {
            lock (keys) key = keys.Next();
            hidden = value ^ key;
        }

        int Value { get { return hidden ^ key; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Value + 1); }
        public static ObscuredInt operator --(ObscuredInt value) { return new ObscuredInt(value.Value - 1); }

        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }
}
