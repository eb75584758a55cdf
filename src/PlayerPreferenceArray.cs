using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// A whole array saved in one PlayerPrefs key, flattened row by row: ints as "3,0,12", bools as
/// "0110". Cells missing from the saved text read as defaultValue. Indices outside the sizes throw.
/// </summary>
[Serializable]
public abstract class PlayerPreferencePackaged<T> {
    public string key;
    public T defaultValue;

    /// <summary>
    /// This is the saved text that values was built from. A different stored text, such as one
    /// written by another instance or deleted, makes Values rebuild.
    /// </summary>
    [NonSerialized] string packed;
    [NonSerialized] T[] values;

    protected abstract int[] sizes { get; }

    static bool isBool { get { return typeof(T) == typeof(bool); } }
    /// <summary>
    /// A bool cell is one character, so no separator is needed.
    /// </summary>
    static string separator { get { return isBool ? "" : ","; } }

    static string Encode(T v) {
        return isBool ? ((bool)(object)v ? "1" : "0") : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A cell that does not parse reads as defaultValue. A bool cell is true only for "1".
    /// </summary>
    T Decode(string s) {
        if (isBool)
            return (T)(object)(s == "1");
        try {
            return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
        } catch (FormatException) {
            return defaultValue;
        }
    }

    /// <summary>
    /// index needs one entry per dimension.
    /// </summary>
    int offset(int[] index) {
        int[] n = sizes;
        int o = 0;
        for (int d = 0; d < n.Length; d++) {
            if (index[d] < 0 || index[d] >= n[d])
                throw new IndexOutOfRangeException(key + ": index " + index[d] + " outside 0.." + (n[d] - 1));
            // Row by row: with sizes {3,4}, index (2,1) gives offset 2*4+1 = 9.
            o = o * n[d] + index[d];
        }
        return o;
    }

    T[] Values() {
        string s = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
        int n = sizes.Aggregate(1, (a, b) => a * b);
        // A change of sizes also rebuilds, starting from the saved text.
        if (values == null || values.Length != n || s != packed) {
            values = Enumerable.Repeat(defaultValue, n).ToArray();
            if (!string.IsNullOrEmpty(s)) {
                string[] parts = isBool ? s.Select(c => c.ToString()).ToArray() : s.Split(',');
                // Text cells beyond n are dropped, and cells the text lacks keep defaultValue.
                for (int i = 0; i < Math.Min(n, parts.Length); i++)
                    values[i] = Decode(parts[i]);
            }
            packed = s;
        }
        return values;
    }

    protected T Get(params int[] index) {
        return Values()[offset(index)];
    }

    protected void Set(T value, params int[] index) {
        T[] a = Values();
        a[offset(index)] = value;
        // The whole array is written back, so cells that only read as default are saved from then
        // on.
        packed = string.Join(separator, a.Select(Encode));
        PlayerPrefs.SetString(key, packed);
        PlayerPrefs.Save();
    }
}

[Serializable]
public class PlayerPreferenceArrayIntPackaged : PlayerPreferencePackaged<int>, IPlayerPreferenceArrayInt {
    public int size;
    [field: NonSerialized]
    public event Action<int, int> onchange;
    protected override int[] sizes { get { return new[] { size }; } }

    public int this[int index] {
        get { return Get(index); }
        set {
            Set(value, index);
            // onchange fires after the save, even when the value did not change.
            if (onchange != null)
                onchange(index, value);
        }
    }

    public void addOnChange(Action a) { onchange += (i, v) => a(); }
}

[Serializable]
public class PlayerPreferenceArray2DIntPackaged : PlayerPreferencePackaged<int>, IPlayerPreferenceArray2DInt {
    public int size1, size2;
    [field: NonSerialized]
    public event Action<int, int, int> onchange;
    protected override int[] sizes { get { return new[] { size1, size2 }; } }

    public int this[int index1, int index2] {
        get { return Get(index1, index2); }
        set {
            Set(value, index1, index2);
            if (onchange != null)
                onchange(index1, index2, value);
        }
    }

    public void addOnChange(Action a) { onchange += (i, j, v) => a(); }
}

[Serializable]
public class PlayerPreferenceArray3DBoolPackaged : PlayerPreferencePackaged<bool>, IPlayerPreferenceArray3DBool {
    public int size1, size2, size3;
    [field: NonSerialized]
    public event Action<int, int, int, bool> onchange;
    protected override int[] sizes { get { return new[] { size1, size2, size3 }; } }

    public bool this[int index1, int index2, int index3] {
        get { return Get(index1, index2, index3); }
        set {
            Set(value, index1, index2, index3);
            if (onchange != null)
                onchange(index1, index2, index3, value);
        }
    }

    public void addOnChange(Action a) { onchange += (i, j, k, v) => a(); }
}

/// <summary>
/// A 2D bool array with one PlayerPrefs key per cell, named key_index1_index2, so it needs no sizes.
/// </summary>
[Serializable]
public class PlayerPreferenceArray2DBool : IPlayerPreferenceArray2DBool {
    public string key;
    public bool defaultValue;
    [field: NonSerialized]
    public event Action<int, int, bool> onchange;

    PlayerPreferenceBool cell(int index1, int index2) {
        // A new preference is made on every access; for key "grid", cell (2,3) uses key
        // "grid_2_3".
        return new PlayerPreferenceBool { key = key + "_" + index1 + "_" + index2, defaultValue = defaultValue };
    }

    public bool this[int index1, int index2] {
        get { return cell(index1, index2).val; }
        set {
            cell(index1, index2).val = value;
            if (onchange != null)
                onchange(index1, index2, value);
        }
    }

    public void addOnChange(Action a) { onchange += (i, j, v) => a(); }
}
