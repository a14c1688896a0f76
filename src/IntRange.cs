/*
 * Serializable integer range, written as XML attributes, with containment, clamping and
 * interpolation helpers. The helpers assume min is not greater than max.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class IntRange {
  [XmlAttribute("min")]
  public int min;

  [XmlAttribute("max")]
  public int max;

  public IntRange() {
  }

  public IntRange(int min, int max) {
    this.min = min;
    this.max = max;
  }

  public bool ContainsValue(int val, bool inclusive = true) {
    if (inclusive) {
      return val >= min && val <= max;
    }
    return val > min && val < max;
  }

  public int ClampValue(int val) {
    // Example: range 5-10 maps 12 to 10, 3 to 5 and 7 to 7.
    return val > max ? max : val < min ? min : val;
  }

  public float Lerp(float progress) {
    return Mathf.Lerp(min, max, progress);
  }

  public int LerpInt(float progress) {
    // Casting truncates toward zero: range 0-10 at progress 0.99 gives 9.9, then 9.
    return (int)Lerp(progress);
  }

  public float ILerp(int val) {
    return Mathf.InverseLerp(min, max, val);
  }

  public override string ToString() {
    return min + "-" + max;
  }

  public IntRange Clone() {
    return new IntRange(min, max);
  }
}
