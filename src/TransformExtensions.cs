/*
 * Extension methods that change one part of a transform's position, rotation or scale. Transform
 * returns its vectors as struct copies, so assigning to a field of the property would not compile;
 * each method reads the value, changes the one field and writes the whole vector back. ResetLocal
 * puts the transform at its parent's origin with no rotation and unit scale.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void ResetLocal(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Unity recomputes localEulerAngles from the rotation, so the untouched axes come back in an
    /// equivalent form that may differ from the angles once set.
    /// </summary>
    public static void SetLocalEulerY(this Transform transform, float y)
    {
        Vector3 euler = transform.localEulerAngles;
        euler.y = y;
        transform.localEulerAngles = euler;
    }

    public static void SetLocalEulerZ(this Transform transform, float z)
    {
        Vector3 euler = transform.localEulerAngles;
        euler.z = z;
        transform.localEulerAngles = euler;
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    /// <summary>
    /// Only x and y of the argument are used; the transform keeps its current z.
    /// </summary>
    public static void SetLocalPositionXY(this Transform transform, Vector3 xy)
    {
        transform.localPosition = new Vector3(xy.x, xy.y, transform.localPosition.z);
    }

    public static void SetPositionX(this Transform transform, float x)
    {
        Vector3 position = transform.position;
        position.x = x;
        transform.position = position;
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetPositionXY(this Transform transform, Vector3 xy)
    {
        transform.position = new Vector3(xy.x, xy.y, transform.position.z);
    }

    public static void SetScaleX(this Transform transform, float x)
    {
        Vector3 scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }
}
