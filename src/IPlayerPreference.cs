/*
 * Declares an observable value and preference arrays indexed by one, two or three ints that hold
 * ints, bools or dates. Each array raises onchange with its indices and the new value, and
 * addOnChange takes a callback with no parameters. IObservable exposes Get and lets callers add
 * and remove observers that receive the value.
 */
using System;
using UnityEngine;

/// <summary>
/// This is a separate contract from System.IObservable&lt;T&gt;: it has Get and Action-based
/// observers instead of Subscribe.
/// </summary>
public interface IObservable<T>
{
    T Get();
    void addObserver(System.Action<T> act);
    void removeObserver(System.Action<T> act);
}
public interface IPlayerPreferenceArrayInt
{
    event System.Action<int, int> onchange;
    void addOnChange(System.Action a);
    int this[int index]
    {
        get;
        set;
    }
}
public interface IPlayerPreferenceArrayDateTime
{
    event System.Action<int, System.DateTime> onchange;
    void addOnChange(System.Action a);
    DateTime this[int index]
    {
        get;
        set;
    }
}

public interface IPlayerPreferenceArray2DInt
{
    event Action<int, int, int> onchange;
    void addOnChange(System.Action a);
    int this[int index1, int index2]
    {
        get;
        set;
    }
}

public interface IPlayerPreferenceArrayBool
{
    event System.Action<int, bool> onchange;
    void addOnChange(System.Action a);
    bool this[int index]
    {
        get;
        set;
    }
}

public interface IPlayerPreferenceArray2DBool
{
    event Action<int, int, bool> onchange;
    void addOnChange(System.Action a);
    bool this[int index1, int index2]
    {
        get;
        set;
    }
}

public interface IPlayerPreferenceArray3DInt
{
    event Action<int, int, int, int> onchange;
    void addOnChange(System.Action a);
    int this[int index1, int index2, int index3]
    {
        get;
        set;
    }
}
public interface IPlayerPreferenceArray3DBool
{
    event Action<int, int, int, bool> onchange;
    void addOnChange(System.Action a);
    bool this[int index1, int index2, int index3]
    {
        get;
        set;
    }
}
