/*
 * Contract for UI items that can be hidden, remember their original scale and carry an index.
 */
using UnityEngine;

public interface Hidable
{
    bool hide
    {
        get;
        set;
    }
    Vector3 originalScale
    {
        get;
        set;
    }
    RectTransform recttr
    {
        get;
    }
    int indice
    {
        get;
        set;
    }
}
