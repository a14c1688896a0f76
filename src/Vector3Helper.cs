/*
 * Returns the signed angle in degrees from v1 to v2 around normal.
 */
using UnityEngine;

public static class Vector3Helper
{
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 normal)
    {
        return Mathf.Atan2(Vector3.Dot(normal, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * 57.29578f;
    }
}
