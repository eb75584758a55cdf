// Stand-in for the maker's cloud-save library (Cloud.DataBag, Cloud.Overridable*): the "cloud" is a folder on this
// machine (setting GAME_CLOUD_DIR, default Application.persistentDataPath + "/cloud") holding one copy per bag
// (<bag type>.bin). The copy packs every value of `datas` into one byte array (an int as 4 little-endian bytes, a
// bool as 1 byte, arrays row by row) with each key's offset and length. When the bag's behaviour starts, a stored
// copy is handed to OverrideValues and applied when it answers true; then each call of the register_onchange
// callback writes a fresh copy, saveDelay seconds later (so the rest of that change is in it) or at application pause.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Cloud {
    public abstract class DataBag : MonoBehaviour {
        public abstract Dictionary<string, OverridableData> datas { get; }
        public abstract bool OverrideValues(byte[] datas, Dictionary<string, int> offsets, Dictionary<string, int> lengths);
        public abstract void register_onchange(Action onchange);

        public float saveDelay = 3f;
        [NonSerialized] float saveAt = -1f;

        public static string folder {
            get {
                string d = Environment.GetEnvironmentVariable("GAME_CLOUD_DIR");
                return string.IsNullOrEmpty(d) ? Path.Combine(Application.persistentDataPath, "cloud") : d;
            }
        }

        public string file { get { return Path.Combine(folder, GetType().Name + ".bin"); } }

        void Start() {
            Restore();
            register_onchange(() => { if (saveAt < 0) saveAt = Time.time + saveDelay; });
        }

        void LateUpdate() {
            if (saveAt >= 0 && Time.time >= saveAt)
                Save();
        }

        void OnApplicationPause(bool paused) {
            if (paused && saveAt >= 0)
                Save();
        }

        /// <summary>Hands the stored copy to OverrideValues and applies each of its values when that answers true.</summary>
        public void Restore() {
            if (!File.Exists(file))
                return;
            var offsets = new Dictionary<string, int>();
            var lengths = new Dictionary<string, int>();
            byte[] bytes;
            using (var r = new BinaryReader(File.OpenRead(file))) {
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++) {
                    string key = r.ReadString();
                    offsets[key] = r.ReadInt32();
                    lengths[key] = r.ReadInt32();
                }
                bytes = r.ReadBytes(r.ReadInt32());
            }
            bool take;
            try {
                take = OverrideValues(bytes, offsets, lengths);
            } catch (Exception e) {
                Debug.LogError("Cloud: unreadable copy " + file + ": " + e.Message);
                return;
            }
            Debug.Log("Cloud restore from " + file + ": " + (take ? "the cloud copy wins" : "local values kept"));
            if (!take)
                return;
            foreach (var kv in datas)
                if (offsets.ContainsKey(kv.Key))
                    kv.Value.Apply(bytes, offsets[kv.Key], lengths[kv.Key]);
        }

        /// <summary>Packs every value of datas and writes the copy.</summary>
        public void Save() {
            saveAt = -1f;
            var data = new MemoryStream();
            var offsets = new List<KeyValuePair<string, int>>();
            foreach (var kv in datas) {
                byte[] b = kv.Value.Pack();
                offsets.Add(new KeyValuePair<string, int>(kv.Key, (int)data.Length));
                data.Write(b, 0, b.Length);
            }
            Directory.CreateDirectory(folder);
            using (var w = new BinaryWriter(File.Create(file))) {
                w.Write(offsets.Count);
                for (int i = 0; i < offsets.Count; i++) {
                    int end = i + 1 < offsets.Count ? offsets[i + 1].Value : (int)data.Length;
                    w.Write(offsets[i].Key);
                    w.Write(offsets[i].Value);
                    w.Write(end - offsets[i].Value);
                }
                w.Write((int)data.Length);
                w.Write(data.ToArray());
            }
            Debug.Log("Cloud save " + data.Length + " bytes to " + file);
        }
    }

    /// <summary>One saved value: packs itself into bytes and takes a packed value back.</summary>
    public abstract class OverridableData {
        public abstract byte[] Pack();
        public abstract void Apply(byte[] data, int offset, int length);
    }

    public class OverridablePlayerPref : OverridableData {
        readonly PlayerPreference p;
        public OverridablePlayerPref(PlayerPreference p) { this.p = p; }

        public override byte[] Pack() { return BitConverter.GetBytes(p == null ? 0 : p.val); }

        public override void Apply(byte[] data, int offset, int length) {
            int v = BitConverter.ToInt32(data, offset);
            if (p != null && length >= 4 && p.val != v)
                p.val = v;
        }
    }

    public class OverridablePlayerPrefTransaction : OverridablePlayerPref {
        public OverridablePlayerPrefTransaction(PlayerPreferenceTransaction p) : base(p) { }
    }

    /// <summary>An array preference of the given sizes; a cell the preference does not have reads as the default.</summary>
    public abstract class OverridableCells<T> : OverridableData {
        readonly int[] sizes;
        readonly T defaultValue;
        protected OverridableCells(T defaultValue, params int[] sizes) { this.sizes = sizes; this.defaultValue = defaultValue; }

        protected abstract T Get(int[] ix);
        protected abstract void Set(int[] ix, T v);
        protected abstract int width { get; }
        protected abstract byte[] Bytes(T v);
        protected abstract T Value(byte[] data, int offset);

        IEnumerable<int[]> Cells() {
            var ix = new int[sizes.Length];
            int n = 1;
            foreach (int s in sizes) n *= s;
            for (int c = 0; c < n; c++) {
                for (int d = sizes.Length - 1, r = c; d >= 0; d--) { ix[d] = r % sizes[d]; r /= sizes[d]; }
                yield return ix;
            }
        }

        T Read(int[] ix) {
            try { return Get(ix); } catch (IndexOutOfRangeException) { return defaultValue; } catch (NullReferenceException) { return defaultValue; }
        }

        public override byte[] Pack() {
            var m = new MemoryStream();
            foreach (int[] ix in Cells()) {
                byte[] b = Bytes(Read(ix));
                m.Write(b, 0, b.Length);
            }
            return m.ToArray();
        }

        public override void Apply(byte[] data, int offset, int length) {
            int o = offset;
            foreach (int[] ix in Cells()) {
                if (o + width > offset + length) break;
                T v = Value(data, o);
                o += width;
                if (EqualityComparer<T>.Default.Equals(Read(ix), v)) continue;
                try { Set(ix, v); } catch (IndexOutOfRangeException) { } catch (NullReferenceException) { }
            }
        }
    }

    public abstract class OverridableIntCells : OverridableCells<int> {
        protected OverridableIntCells(int defaultValue, params int[] sizes) : base(defaultValue, sizes) { }
        protected override int width { get { return 4; } }
        protected override byte[] Bytes(int v) { return BitConverter.GetBytes(v); }
        protected override int Value(byte[] data, int offset) { return BitConverter.ToInt32(data, offset); }
    }

    public abstract class OverridableBoolCells : OverridableCells<bool> {
        protected OverridableBoolCells(bool defaultValue, params int[] sizes) : base(defaultValue, sizes) { }
        protected override int width { get { return 1; } }
        protected override byte[] Bytes(bool v) { return new[] { (byte)(v ? 1 : 0) }; }
        protected override bool Value(byte[] data, int offset) { return data[offset] != 0; }
    }

    public class OverridablePlayerPrefArrayInt : OverridableIntCells {
        readonly PlayerPreferenceArrayIntPackaged p;
        public OverridablePlayerPrefArrayInt(PlayerPreferenceArrayIntPackaged p, int size, int defaultValue) : base(defaultValue, size) { this.p = p; }
        protected override int Get(int[] ix) { return p[ix[0]]; }
        protected override void Set(int[] ix, int v) { p[ix[0]] = v; }
    }

    public class OverridablePlayerPrefArray2DInt : OverridableIntCells {
        readonly PlayerPreferenceArray2DIntPackaged p;
        public OverridablePlayerPrefArray2DInt(PlayerPreferenceArray2DIntPackaged p, int size1, int size2, int defaultValue) : base(defaultValue, size1, size2) { this.p = p; }
        protected override int Get(int[] ix) { return p[ix[0], ix[1]]; }
        protected override void Set(int[] ix, int v) { p[ix[0], ix[1]] = v; }
    }

    public class OverridablePlayerPrefArray2DBool : OverridableBoolCells {
        readonly PlayerPreferenceArray2DBool p;
        public OverridablePlayerPrefArray2DBool(PlayerPreferenceArray2DBool p, int size1, int size2, bool defaultValue) : base(defaultValue, size1, size2) { this.p = p; }
        protected override bool Get(int[] ix) { return p[ix[0], ix[1]]; }
        protected override void Set(int[] ix, bool v) { p[ix[0], ix[1]] = v; }
    }

    public class OverridablePlayerPrefArray3DBool : OverridableBoolCells {
        readonly PlayerPreferenceArray3DBoolPackaged p;
        public OverridablePlayerPrefArray3DBool(PlayerPreferenceArray3DBoolPackaged p, int size1, int size2, int size3, bool defaultValue) : base(defaultValue, size1, size2, size3) { this.p = p; }
        protected override bool Get(int[] ix) { return p[ix[0], ix[1], ix[2]]; }
        protected override void Set(int[] ix, bool v) { p[ix[0], ix[1], ix[2]] = v; }
    }
}
