using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A value saved in PlayerPrefs under key. Until the key is first written, reading gives
/// defaultValue. Each set is written and saved at once, then onchange fires with the new value.
/// </summary>
[Serializable]
public abstract class PlayerPreferenceValue<T> {
    public string key;
    public T defaultValue;

    [field: NonSerialized]
    public event Action<T> onchange;

    protected abstract T Read();
    protected abstract void Write(T value);

    public T val {
        get { return PlayerPrefs.HasKey(key) ? Read() : defaultValue; }
        set {
            Write(value);
            PlayerPrefs.Save();
            if (onchange != null)
                onchange(value);
        }
    }

    public void addOnChange(Action a) {
        onchange += _ => a();
    }
}

[Serializable]
public class PlayerPreference : PlayerPreferenceValue<int>, IObservable<int> {
    protected override int Read() { return PlayerPrefs.GetInt(key); }
    protected override void Write(int value) { PlayerPrefs.SetInt(key, value); }

    public int Get() { return val; }
    public void addObserver(Action<int> act) { onchange += act; }
    public void removeObserver(Action<int> act) { onchange -= act; }
}

/// <summary>
/// The player's money: an int preference that logs each transaction with its amount.
/// </summary>
[Serializable]
public class PlayerPreferenceTransaction : PlayerPreference {
    protected override void Write(int value) {
        int before = val;
        base.Write(value);
        Debug.Log("Transaction " + key + ": " + before + " -> " + value + " (" + (value - before).ToString("+0;-0;0") + ")");
    }
}

[Serializable]
public class PlayerPreferenceBool : PlayerPreferenceValue<bool> {
    protected override bool Read() { return PlayerPrefs.GetInt(key) != 0; }
    protected override void Write(bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
}

[Serializable]
public class PlayerPreferenceFloat : PlayerPreferenceValue<float> {
    protected override float Read() { return PlayerPrefs.GetFloat(key); }
    protected override void Write(float value) { PlayerPrefs.SetFloat(key, value); }
}

[Serializable]
public class PlayerPreferenceString : PlayerPreferenceValue<string> {
    protected override string Read() { return PlayerPrefs.GetString(key); }
    protected override void Write(string value) { PlayerPrefs.SetString(key, value); }
}

/// <summary>
/// A date kept as DateTime.ToBinary text, so the local or UTC kind survives; unreadable text gives
/// defaultValue (DateTime.MinValue unless set).
/// </summary>
[Serializable]
public class PlayerPreferenceDateTime : PlayerPreferenceValue<DateTime> {
    protected override DateTime Read() {
        long b;
        if (long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out b))
            return DateTime.FromBinary(b);
        return defaultValue;
    }
    protected override void Write(DateTime value) {
        PlayerPrefs.SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }
}
