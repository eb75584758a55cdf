using System;
using System.Collections.Generic;
using UnityEngine;

public static class Utils {
    /// <summary>
    /// Folds the list with f, its first element being the seed: fold1([a, b, c], f) = f(f(a, b), c).
    /// An empty list gives default(T).
    /// </summary>
    public static T fold1<T>(List<T> l, Func<T, T, T> f) {
        if (l.Count == 0)
            return default(T);
        T r = l[0];
        for (int i = 1; i < l.Count; i++)
            r = f(r, l[i]);
        return r;
    }

    /// <summary>
    /// The colour c with its alpha set to a.
    /// </summary>
    public static Color alpha(Color c, float a) {
        return new Color(c.r, c.g, c.b, a);
    }
}
