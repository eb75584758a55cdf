// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent with persistent calls (target object + method name,
// kept in serialized fields so Instantiate remaps the target to the copy) and runtime listeners (not copied).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call set up in the scene: a method of an object, found by name when invoked.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        // Optional constant argument, as the editor allows (e.g. GameObject.SetActive(true)).
        public bool hasArgument;
        public bool boolArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public Object objectArgument;
        public string argumentType;

        public void Invoke(object[] eventArgs)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return; // destroyed or unset target
            object[] args = hasArgument ? new[] { Argument() } : eventArgs;
            MethodInfo m = Find(target.GetType(), args) ?? Find(target.GetType(), args = new object[0]);
            if (m == null)
            {
                Debug.LogError("UnityEvent: no method " + target.GetType().Name + "." + methodName + " for a persistent call");
                return;
            }
            try { m.Invoke(m.IsStatic ? null : target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        object Argument()
        {
            switch (argumentType)
            {
                case "bool": return boolArgument;
                case "int": return intArgument;
                case "float": return floatArgument;
                case "string": return stringArgument;
                default: return objectArgument;
            }
        }

        MethodInfo Find(Type type, object[] args)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(all))
                    if (m.Name == methodName && Fits(m.GetParameters(), args)) return m;
            return null;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>Adds a call as the scene file holds it: Invoke calls target.methodName() (or with the event's arguments).</summary>
        public void AddPersistentCall(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Adds a persistent call with a constant argument: bool, int, float, string or UnityEngine.Object.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument)
        {
            var c = new PersistentCall { target = target, methodName = methodName, hasArgument = true };
            switch (argument)
            {
                case bool b: c.argumentType = "bool"; c.boolArgument = b; break;
                case int i: c.argumentType = "int"; c.intArgument = i; break;
                case float f: c.argumentType = "float"; c.floatArgument = f; break;
                case string s: c.argumentType = "string"; c.stringArgument = s; break;
                case Object o: c.argumentType = "object"; c.objectArgument = o; break;
                case null: c.argumentType = "object"; break;
                default: throw new ArgumentException("unsupported persistent argument " + argument.GetType());
            }
            Persistent.Add(c);
        }

        public int GetPersistentEventCount() => Persistent.Count;

        /// <summary>Clears the listeners added at run time only; persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners() => m_Calls?.Clear();

        List<PersistentCall> Persistent => m_PersistentCalls ??= new List<PersistentCall>();
        protected void AddCall(Delegate call) => (m_Calls ??= new List<Delegate>()).Add(call);
        protected void RemoveCall(Delegate call) => m_Calls?.Remove(call);

        /// <summary>Runs the persistent calls, then returns a snapshot of the runtime listeners to call.</summary>
        protected Delegate[] InvokePersistent(object[] args)
        {
            foreach (PersistentCall c in Persistent.ToArray()) c.Invoke(args);
            return m_Calls == null ? new Delegate[0] : m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent(new object[0])) ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0 })) ((UnityAction<T0>)d)(arg0);
        }
    }
}
