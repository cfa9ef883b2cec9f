// Stand-in for UnityEngine: Component, Behaviour and MonoBehaviour (enabled state, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Host.Engine.EnabledChanged(mb); }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool awoken, started, enabledCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.Engine.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null) => StartCoroutine((IEnumerator)Host.Messages.Invoke(this, methodName, value));
        public void StopCoroutine(IEnumerator routine) => Host.Engine.StopCo(this, c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Host.Engine.StopCo(this, c => c == routine);
        public void StopAllCoroutines() => Host.Engine.StopCo(this, c => true);

        public void Invoke(string methodName, float time) => StartInvoke(methodName, time, -1);
        public void CancelInvoke() => Host.Engine.StopCo(this, c => c.invoke != null);
        public void CancelInvoke(string methodName) => Host.Engine.StopCo(this, c => c.invoke == methodName);
        void StartInvoke(string name, float time, float repeat) => Host.Engine.StartCo(this, Invoker(name, time, repeat), name);
        IEnumerator Invoker(string name, float time, float repeat)
        {
            if (time > 0) yield return new WaitForSeconds(time); else yield return null;
            do
            {
                Host.Messages.Call(this, name);
                if (repeat < 0) yield break;
                yield return repeat > 0 ? new WaitForSeconds(repeat) : null;
            } while (true);
        }
    }
}
