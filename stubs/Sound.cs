// Stand-in for the maker's sound library (RefAudioClip, SoundEventManager): there is no audio device, so it keeps
// what plays, logs each play and stop to standard error (Debug.Log), times each clip by its length on the engine's
// frames and calls the end callbacks then. A clip plays nothing (it still runs its time) while Data's preference for
// it is 0: Data.soundMusic for music clips (RefAudioClip.music), Data.soundVolume for every other sound.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A reference to a sound asset: its name and length, as the scene sets them.</summary>
[Serializable]
public class RefAudioClip {
    public string name;
    public float length = 1f;
    // Music (Data.soundMusic) rather than a sound (Data.soundVolume), e.g. the menu music.
    public bool music;

    public override string ToString() { return name; }
}

/// <summary>Plays clips on a hidden root object that survives scene loads, created on first use.</summary>
public class SoundEventManager : MonoBehaviour {
    public class Playing {
        public RefAudioClip clip;
        public bool loop;
        public float start;
        public float end = float.MaxValue; // when it stops (a loop: only once StopLoop asked it)
        public Action onEnd;

        public bool audible { get { return !Muted(clip); } }
        public override string ToString() { return (loop ? "loop " : "") + clip.name; }
    }

    static SoundEventManager i;
    public static SoundEventManager I {
        get {
            if (!i) {
                var go = new GameObject("[SoundEventManager]");
                DontDestroyOnLoad(go);
                i = go.AddComponent<SoundEventManager>();
            }
            return i;
        }
    }

    [NonSerialized] readonly List<Playing> all = new List<Playing>();

    /// <summary>What can be heard now (muted clips still run their time but are not listed).</summary>
    public IReadOnlyList<Playing> playing { get { return all.FindAll(p => p.audible); } }

    public static bool Muted(RefAudioClip clip) {
        Data d = Data.I;
        if (!d || clip == null)
            return false;
        PlayerPreferenceFloat pref = clip.music ? d.soundMusic : d.soundVolume;
        return pref != null && pref.val <= 0;
    }

    static float Length(RefAudioClip clip) { return Mathf.Max(0f, clip.length); }

    void Log(string what, RefAudioClip clip, string more = "") {
        Debug.Log("Sound " + what + " " + clip.name + more + (Muted(clip) ? " (muted)" : "") + " t=" + Time.time.ToString("0.###"));
    }

    /// <summary>Plays clip once, restarting it if it plays already; onEnd runs when its length is over.</summary>
    public void Play(RefAudioClip clip, Action onEnd) {
        if (clip == null) return;
        all.RemoveAll(p => !p.loop && p.clip == clip);
        Add(clip, onEnd);
    }

    /// <summary>Plays clip once, over any copies of it still playing.</summary>
    public void PlayMulti(RefAudioClip clip) {
        if (clip == null) return;
        Add(clip, null);
    }

    void Add(RefAudioClip clip, Action onEnd) {
        all.Add(new Playing { clip = clip, start = Time.time, end = Time.time + Length(clip), onEnd = onEnd });
        Log("play", clip);
    }

    /// <summary>Loops clip until stopped; a clip already looping keeps its one loop (and a pending stop is called off).</summary>
    public void PlayLoop(RefAudioClip clip) {
        if (clip == null) return;
        Playing p = all.Find(x => x.loop && x.clip == clip);
        if (p != null) {
            p.end = float.MaxValue;
            return;
        }
        all.Add(new Playing { clip = clip, loop = true, start = Time.time });
        Log("loop", clip);
    }

    /// <summary>Stops clip's loop at the end of its current round, after n more rounds (n &lt;= 0: none).</summary>
    public void StopLoop(RefAudioClip clip, int n) {
        if (clip == null) return;
        foreach (Playing p in all.FindAll(x => x.loop && x.clip == clip)) {
            float len = Length(clip);
            float roundEnd = len <= 0 ? Time.time : p.start + (Mathf.Floor((Time.time - p.start) / len) + 1 + Mathf.Max(0, n)) * len;
            p.end = Mathf.Min(p.end, roundEnd);
            Log("stop loop", clip, " (ends at t=" + p.end.ToString("0.###") + ")");
        }
    }

    /// <summary>Stops clip's loop at once.</summary>
    public void StopLoopNow(RefAudioClip clip) {
        if (clip == null) return;
        if (all.RemoveAll(x => x.loop && x.clip == clip) > 0)
            Log("stop", clip);
    }

    void Update() {
        foreach (Playing p in all.ToArray()) {
            if (Time.time < p.end || !all.Contains(p))
                continue;
            all.Remove(p);
            Log("end", p.clip);
            if (p.onEnd != null)
                p.onEnd();
        }
    }
}
