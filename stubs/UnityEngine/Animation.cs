// Stand-in for the engine's legacy animation (UnityEngine): named states with clocks and clip events; no curves are applied.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        internal List<AnimationEvent> m_events = new List<AnimationEvent>();

        /// <summary>
        /// Unity's AnimationClip has no such constructor and works out its length from its curves;
        /// here the length is whatever is passed in.
        /// </summary>
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }

        public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
    }

    public class AnimationState
    {
        internal Animation owner;
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float length = 1f;
        public bool enabled;

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
        public float normalizedSpeed
        {
            get { return length > 0f ? speed / length : 0f; }
            set { speed = value * length; }
        }

        // Moves the playhead by dt * speed, firing the clip's events it passes; at either end the state stops (it plays once).
        internal void Advance(float dt)
        {
            float from = time, to = time + dt * speed;
            if (to == from) return;
            float lo = Math.Max(Math.Min(from, to), 0f), hi = Math.Min(Math.Max(from, to), length);
            List<AnimationEvent> fire = new List<AnimationEvent>();
            if (clip != null)
                foreach (AnimationEvent e in clip.m_events)
                    if (Passed(e.time, from, to, lo, hi)) fire.Add(e);
            time = to;
            if (time >= length || time <= 0f && to < from)
            {
                time = Mathf.Clamp(time, 0f, length);
                enabled = false;
            }
            foreach (AnimationEvent e in fire) owner.Fire(e);
        }

        // Forward the event is passed when from < t <= to (the start counts at time 0); backward when to <= t < from.
        static bool Passed(float t, float from, float to, float lo, float hi)
        {
            if (t < lo || t > hi) return false;
            return to > from ? (t > from || (from == 0f && t == 0f)) && t <= to : t >= to && t < from;
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        List<AnimationClip> m_clips = new List<AnimationClip>();
        List<string> m_clipNames = new List<string>();

        // The states live outside the fields, so a copy made by Instantiate starts with fresh ones.
        static readonly ConditionalWeakTable<Animation, List<AnimationState>> s_states = new ConditionalWeakTable<Animation, List<AnimationState>>();

        List<AnimationState> States
        {
            get
            {
                List<AnimationState> list;
                if (s_states.TryGetValue(this, out list)) return list;
                list = new List<AnimationState>();
                s_states.Add(this, list);
                for (int i = 0; i < m_clips.Count; i++) Find(m_clipNames[i], true);
                if (playAutomatically && clip != null) Play(clip.name);
                return list;
            }
        }

        AnimationState Find(string name, bool make)
        {
            List<AnimationState> list = States;
            foreach (AnimationState s in list) if (s.name == name) return s;
            if (!make) return null;
            AnimationClip c = GetClip(name);
            if (c == null && clip != null && clip.name == name) c = clip;
            AnimationState st = new AnimationState { owner = this, name = name, clip = c, length = c != null ? c.length : 1f };
            list.Add(st);
            return st;
        }

        /// <summary>
        /// An unknown name gets a new state with no clip here, while Unity's indexer gives null for
        /// a name it has no state for.
        /// </summary>
        public AnimationState this[string name] { get { return Find(name, true); } }

        public bool isPlaying { get { foreach (AnimationState s in States) if (s.enabled) return true; return false; } }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            AnimationState st = Find(animation, true);
            foreach (AnimationState s in States)
                if (s != st) { s.enabled = false; s.time = 0f; }
            if (!st.enabled && (st.speed >= 0f ? st.time >= st.length : st.time <= 0f))
                st.time = st.speed >= 0f ? 0f : st.length;
            st.enabled = true;
            // The result is true even for an unknown name, which gets a clip-less state; Unity's
            // Play returns false when there is no clip to play.
            return true;
        }

        /// <summary>
        /// The fade length is ignored and the switch is immediate; Unity blends the weights of the
        /// two states over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = Find(name, false); if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = Find(name, false); if (s != null) s.time = 0f; }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_clipNames.IndexOf(newName);
            if (i >= 0) m_clips[i] = clip; else { m_clips.Add(clip); m_clipNames.Add(newName); }
            AnimationState s = Find(newName, true);
            s.clip = clip;
            s.length = clip != null ? clip.length : 1f;
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_clipNames.IndexOf(name);
            return i >= 0 ? m_clips[i] : null;
        }

        internal void Fire(AnimationEvent e)
        {
            if (string.IsNullOrEmpty(e.functionName) || gameObject == null) return;
            gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
        }

        // Each enabled animation on a live object moves its playing states on by dt.
        internal static void AdvanceAll(float dt)
        {
            foreach (Animation a in Runtime.Live<Animation>())
            {
                if (!a.enabled) continue;
                foreach (AnimationState s in a.States.ToArray())
                    if (s.enabled && a != null && a.gameObject.activeInHierarchy) s.Advance(dt);
            }
        }
    }
}
