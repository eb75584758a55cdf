// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (enabled, coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        /// <summary>OnEnable/OnDisable follow when the object is active.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour b) EngineHost.EnabledChanged(b);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by the host: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
        internal bool lifeAwoken, lifeStarted, lifeEnabled;

        /// <summary>Runs the routine to its first yield now, then once per frame after Update: a yielded
        /// WaitForSeconds, AsyncOperation or WWW waits for its end, any other value for the next frame.</summary>
        public void StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);

        /// <summary>Calls the method of this name after that many seconds.</summary>
        public void Invoke(string methodName, float time) => EngineHost.Invoke(this, methodName, time);

        public void CancelInvoke() => EngineHost.CancelInvoke(this);
    }
}
