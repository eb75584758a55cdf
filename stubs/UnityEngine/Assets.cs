// Stand-in for the Unity engine: Material, Font, Camera, PolygonCollider2D and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Texture mainTexture { get; set; }
        /// <summary>
        /// The stub only stores the value under its name and nothing here reads it back, unlike
        /// Unity, where it sets the shader property the material renders with.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    /// <summary>A camera of a screen-space canvas: world positions are screen pixels; Render draws nothing.</summary>
    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; }

        public void Render() { }

        /// <summary>
        /// Unlike Unity, where z is the point's distance from the camera in world units, this stub
        /// passes the input z through unchanged.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    public sealed class PolygonCollider2D : Behaviour
    {
        [SerializeField] List<Vector2[]> m_Paths = new List<Vector2[]>();

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]);
                if (m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value);
            }
        }

        public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].Clone();

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= pathCount) pathCount = index + 1;
            m_Paths[index] = (Vector2[])points.Clone();
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
        public float time { get; set; }
        public float value { get; set; }
    }

    /// <summary>Keys joined by straight lines; before the first key and after the last the curve stays flat.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public int length => m_Keys.Length;

        public Keyframe this[int index] => m_Keys[index];

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time <= b.time)
                    return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
