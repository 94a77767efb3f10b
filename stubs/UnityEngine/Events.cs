// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added at run time; they are not serialized, so a copied object starts without them.
        [NonSerialized] List<Delegate> calls;
        protected List<Delegate> Calls { get { return calls ?? (calls = new List<Delegate>()); } }
        // A snapshot, so listeners may add or remove listeners while being called.
        protected Delegate[] Snapshot() { return Calls.ToArray(); }
        public void RemoveAllListeners() { Calls.Clear(); }

        // Calls set in the Inspector (a prefab file: "Button": {"onClick": {"persistentCalls": [{"target": "Type", "method": "Name"}]}}):
        // the method of that component on the owner's object or its parents. They are serialized, so a copy keeps them.
        [SerializeField] List<PersistentCall> persistentCalls;
        internal Component owner;
        protected void InvokePersistent()
        {
            if (persistentCalls == null || owner == null) return;
            foreach (PersistentCall c in persistentCalls)
            {
                Type type = Resources.FindType(c.target, typeof(Component));
                Component target = null;
                for (Transform t = owner.transform; t != null && target == null; t = t.parent) target = type == null ? null : t.GetComponent(type);
                MethodInfo m = null;
                for (Type t = target == null ? null : target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(c.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) { Player.Log("persistent call not found: " + c.target + "." + c.method); continue; }
                m.Invoke(target, null);
            }
        }
    }

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal string target;
        [SerializeField] internal string method;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Calls.Add(call); }
        public void RemoveListener(UnityAction call) { Calls.Remove(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }
}
