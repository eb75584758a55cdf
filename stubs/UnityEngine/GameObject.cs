// Stand-in for the Unity engine: GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        bool m_Active = true;

        public int layer { get; set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform), true) { }

        /// <summary>A GameObject with these components; a RectTransform among them replaces the Transform.</summary>
        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), true)
        {
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            m_Active = active;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(transform);
            EngineHost.Register(this);
        }

        public bool activeSelf => m_Active;

        public bool activeInHierarchy =>
            m_Active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>OnEnable/OnDisable run down the tree when the object's activity in the hierarchy
        /// changes; Awake on the first activation.</summary>
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) EngineHost.behaviours.Add(b);
        }

        internal void ReplaceTransform(Transform t)
        {
            components[components.IndexOf(transform)] = t;
            transform = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        static readonly Dictionary<Type, Type[]> required = new Dictionary<Type, Type[]>();

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ChangeToRect();
                return transform;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return null;
            if (!required.TryGetValue(type, out Type[] needs))
                required[type] = needs = type.GetCustomAttributes(typeof(RequireComponent), true)
                    .Select(a => ((RequireComponent)a).m_Type0).ToArray();
            foreach (Type t in needs)
                if (GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b) EngineHost.Added(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Depth first from this object; inactive objects only when asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t) list.Add(t);
            for (int i = 0; i < go.transform.childCount; i++)
                Collect(go.transform.GetChild(i).gameObject, includeInactive, list);
        }

        /// <summary>Calls the method on every MonoBehaviour of this active object.</summary>
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour b)) continue;
                var m = EngineHost.FindMethod(b.GetType(), methodName, 0);
                if (m != null) { received = true; EngineHost.Call(b, m); continue; }
                m = EngineHost.FindMethod(b.GetType(), methodName, 1);
                if (m != null) { received = true; EngineHost.Call(b, m, new object[] { null }); }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name)
        {
            // Unity also accepts a path with slashes here; this stub matches the plain name only.
            foreach (GameObject go in EngineHost.objects)
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }
}
