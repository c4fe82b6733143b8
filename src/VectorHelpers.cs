/*
 * Extension that rotates a vector about the Y axis by an angle in degrees, using the rows X, Y and
 * Z of a rotation matrix. For example, 90° maps (1,0,0) to (0,0,1).
 */
using UnityEngine;

public static class VectorHelpers
{
    public static Vector3 RotateOnY(this Vector3 vec, float angle)
    {
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);

        Vector3 X = new Vector3(cos, 0, -sin);
        Vector3 Y = new Vector3(0, 1, 0);
        Vector3 Z = new Vector3(sin, 0, cos);

        return new Vector3(Vector3.Dot(X, vec), Vector3.Dot(Y, vec), Vector3.Dot(Z, vec));
    }
}
