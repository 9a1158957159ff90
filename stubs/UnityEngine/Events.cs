// Stand-in for UnityEngine.Events: UnityEvent with and without an argument. Listeners added with
// AddListener are runtime ones (not copied by Instantiate); the host wires scene and prefab events
// with AddPersistentListener, as a scene file would (those are copied, their targets remapped).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<Delegate> m_PersistentCalls = new List<Delegate>();
        [NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

        protected void add(Delegate d, bool persistent) { (persistent ? m_PersistentCalls : m_Calls).Add(d); }
        protected void remove(Delegate d) { m_Calls.Remove(d); }

        /// <summary>Persistent calls first, then runtime ones; a call on a destroyed object is skipped.</summary>
        protected void invoke(object[] args)
        {
            List<Delegate> all = new List<Delegate>(m_PersistentCalls);
            all.AddRange(m_Calls);
            foreach (Delegate d in all)
            {
                if (d.Target is Object o && o == null) continue;
                try { d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? null : args); }
                catch (System.Reflection.TargetInvocationException e) { Engine.logException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { add(call, false); }
        public void RemoveListener(UnityAction call) { remove(call); }
        public void AddPersistentListener(UnityAction call) { add(call, true); }
        public void Invoke() { invoke(null); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { add(call, false); }
        public void RemoveListener(UnityAction<T0> call) { remove(call); }
        public void AddPersistentListener(UnityAction<T0> call) { add(call, true); }
        /// <summary>A call that takes no argument, as a scene may wire one.</summary>
        public void AddPersistentListener(UnityAction call) { add(call, true); }
        public void Invoke(T0 arg0) { invoke(new object[] { arg0 }); }
    }
}
