// Stand-in for the Unity engine: the lifecycle part of the engine's loop: Awake/OnEnable/OnDisable on
// activation, destruction, and messages found by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // ---------- lifecycle ----------

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            created?.Add(go);
        }

        /// <summary>A new tree (Instantiate) becomes live.</summary>
        internal static void Created(GameObject root)
        {
            if (!Building && root.activeInHierarchy) ActiveChanged(root, true);
        }

        internal static void Added(MonoBehaviour b)
        {
            if (!Building) Activate(b);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (b.enabled) { if (!Building) Activate(b); }
            else Disable(b);
        }

        /// <summary>The object's activity in the hierarchy changed: messages down the active tree.</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (active && Building) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b)
                {
                    if (active) Activate(b);
                    else { Disable(b); StopCoroutines(b); }
                }
            Transform t = go.transform;
            foreach (Transform child in Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        /// <summary>Awake (once) then OnEnable, when the object is active.</summary>
        static void Activate(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.lifeAwoken) { b.lifeAwoken = true; Send(b, "Awake"); }
            if (b.enabled && !b.lifeEnabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.lifeEnabled = true;
                Send(b, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.lifeEnabled) return;
            b.lifeEnabled = false;
            Send(b, "OnDisable");
        }

        internal static void QueueDestroy(Object o)
        {
            if (destroyQueued.Add(o)) destroyQueue.Add(o);
        }

        /// <summary>OnDisable, then OnDestroy on what was awoken; the object then equals null.</summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                SendDestroy(go);
                if (go.transform.parent != null) emptied.Add(go.transform.parent);   // left by Compact
                MarkDestroyed(go);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the Transform of " + o.name + " is not allowed; destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    StopCoroutines(b);
                    if (b.lifeAwoken) Send(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b.lifeAwoken && !b.destroyed) Send(b, "OnDestroy");
            for (int i = 0; i < go.transform.childCount; i++) SendDestroy(go.transform.GetChild(i).gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            for (int i = 0; i < go.transform.childCount; i++) MarkDestroyed(go.transform.GetChild(i).gameObject);
        }

        static readonly HashSet<Transform> emptied = new HashSet<Transform>(ReferenceEqualityComparer.Instance);

        /// <summary>Drops destroyed objects from the lists and from their parents' children (in one pass
        /// per parent, since a frame may destroy many thousands of siblings).</summary>
        static void Compact()
        {
            foreach (Transform p in emptied) p.DropDestroyedChildren();
            emptied.Clear();
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // ---------- messages by name ----------

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The instance method of that name and parameter count, any visibility, declared by the
        /// type or a base class below MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters);
            return methods[(type, name, parameters)] = found;
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m != null) Call(b, m, args);
        }

        /// <summary>Calls the method; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void Call(MonoBehaviour b, MethodInfo m, object[] args = null)
        {
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }
}
