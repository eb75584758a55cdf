/*
 * Flags floats and vectors that hold NaN or infinity as invalid.
 */
using UnityEngine;

public class Maths {
    public static bool invalid(float x) {
        return float.IsNaN(x) || float.IsInfinity(x);
    }
    public static bool invalid(Vector2 v) {
        return invalid(v.x) || invalid(v.y);
    }
}
