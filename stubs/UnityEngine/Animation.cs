// Stand-in for UnityEngine (animation): Animator keeps its parameters; there is no playback. A trigger whose clip sends an
// animation event (the prefab's "events": trigger -> method) calls that method on the object's scripts on a later frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        [SerializeField] Dictionary<string, string> events;
        public void SetBool(string name, bool value) { bools[name] = value; }
        // As in Unity, GetBool also reads a trigger that is set.
        public bool GetBool(string name) { bool v; return (bools.TryGetValue(name, out v) && v) || triggers.Contains(name); }
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            string method;
            if (events != null && events.TryGetValue(name, out method)) Player.Later(1, () => SendEvent(name, method));
        }

        // The clip has played: its trigger is used up and its event reaches every script on the object that has the method.
        void SendEvent(string trigger, string method)
        {
            if (this == null) return;
            triggers.Remove(trigger);
            Player.Log("animation event: " + method + " on " + gameObject.name);
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try { if (m != null) m.Invoke(script, null); }
                catch (Exception e) { EngineCore.LogException(e); }
            }
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
