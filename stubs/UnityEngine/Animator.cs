// Stand-in for UnityEngine (Animator): remembers parameters and the last trigger; host-given trigger events send messages after a delay.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        internal class AnimEvent
        {
            public string trigger, message;
            public float delay, argument;
        }

        internal List<AnimEvent> events = new();
        [NonSerialized] readonly Dictionary<string, float> floats = new();
        [NonSerialized] readonly Dictionary<string, bool> bools = new();
        [NonSerialized] readonly List<(float left, AnimEvent e)> pending = new();

        public float speed { get; set; } = 1f;
        public string LastTrigger { get; private set; }

        public void AddEvent(string trigger, float delay, string message, float argument) =>
            events.Add(new AnimEvent { trigger = trigger, delay = delay, message = message, argument = argument });

        public void SetTrigger(string name)
        {
            LastTrigger = name;
            if (!isActiveAndEnabled) return;
            foreach (var e in events) if (e.trigger == name) pending.Add((e.delay, e));
        }

        /// <summary>
        /// ResetTrigger does nothing here. In Unity it clears a trigger that was set but not yet
        /// used by a transition.
        /// </summary>
        public void ResetTrigger(string name) { }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        internal void Tick()
        {
            if (!isActiveAndEnabled) { pending.Clear(); return; }
            var due = new List<AnimEvent>();
            for (int i = 0; i < pending.Count; i++)
            {
                var (left, e) = pending[i];
                left -= Time.deltaTime * speed;
                if (left <= 1e-5f) { due.Add(e); pending.RemoveAt(i--); }
                else pending[i] = (left, e);
            }
            foreach (var e in due) gameObject.SendMessage(e.message, e.argument);
        }
    }
}
