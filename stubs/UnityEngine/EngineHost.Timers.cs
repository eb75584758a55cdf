// Stand-in for the Unity engine: coroutines and Invoke timers of the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // ---------- coroutines ----------

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float resumeAt;
            public int frame;
            public bool done;
        }

        static readonly List<Routine> routines = new List<Routine>();

        internal static void StartCoroutine(MonoBehaviour b, IEnumerator body)
        {
            if (body == null) { Debug.LogError("StartCoroutine: the routine is null"); return; }
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return;
            }
            var r = new Routine { owner = b, body = body };
            routines.Add(r);
            Step(r);
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Routine r in routines)
                if (r.owner == (object)b) r.done = true;
        }

        static void Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e) { r.done = true; Debug.LogException(e); return; }
            r.wait = r.body.Current;
            r.frame = frameCount;
            if (r.wait is WaitForSeconds w) r.resumeAt = Time.time + w.seconds;
        }

        static bool Ready(Routine r)
        {
            if (frameCount <= r.frame) return false;
            switch (r.wait)
            {
                case WaitForSeconds _: return Time.time >= r.resumeAt;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                // Any other value, including a nested IEnumerator, resumes the routine on the next
                // frame, whereas Unity runs a yielded IEnumerator as a nested coroutine and
                // resumes only when that coroutine ends.
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed) { r.done = true; continue; }
                if (Ready(r)) Step(r);
            }
            routines.RemoveAll(r => r.done);
        }

        // ---------- Invoke ----------

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public bool done;
        }

        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static void Invoke(MonoBehaviour b, string method, float delay) =>
            invokes.Add(new Invocation { owner = b, method = method, at = Time.time + delay });

        internal static void CancelInvoke(MonoBehaviour b)
        {
            foreach (Invocation i in invokes)
                if (i.owner == (object)b) i.done = true;
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.done) continue;
                if (i.owner.destroyed) { i.done = true; continue; }
                if (Time.time < i.at) continue;
                i.done = true;
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, m);
            }
            invokes.RemoveAll(i => i.done);
        }
    }
}
