// Stand-in for the engine's legacy animation (UnityEngine): named states with clocks and clip events; no curves are applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;
        List<AnimationEvent> m_events = new List<AnimationEvent>();

        public AnimationClip(string name, float length) { this.name = name; this.length = length; }

        public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
        public AnimationEvent[] events
        {
            get { return m_events.ToArray(); }
            set { m_events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        }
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
        public float weight;
        public int layer;
        public WrapMode wrapMode = WrapMode.Default;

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

        internal WrapMode Wrap
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
                return WrapMode.Once;
            }
        }

        // Moves the playhead by dt * speed, firing the clip's events it passes, then wraps or stops by the wrap mode.
        internal void Advance(float dt)
        {
            float from = time, to = time + dt * speed;
            if (to == from) return;
            WrapMode w = Wrap;
            bool wraps = w == WrapMode.Loop || w == WrapMode.PingPong;
            float lo = Math.Min(from, to), hi = Math.Max(from, to);
            if (!wraps) { lo = Math.Max(lo, 0f); hi = Math.Min(hi, length); }
            List<AnimationEvent> fire = new List<AnimationEvent>();
            if (clip != null)
                foreach (AnimationEvent e in clip.events)
                {
                    if (!wraps || length <= 0f) { if (Passed(e.time, from, to, lo, hi)) fire.Add(e); continue; }
                    for (int k = (int)Math.Floor(lo / length) - 1; k <= (int)Math.Floor(hi / length) + 1; k++)
                        if (Passed(e.time + k * length, from, to, lo, hi)) fire.Add(e);
                }
            time = to;
            if (wraps && length > 0f)
            {
                time %= length;
                if (time < 0f) time += length;
            }
            else if (time >= length || time <= 0f && to < from)
            {
                time = Mathf.Clamp(time, 0f, length);
                if (w != WrapMode.ClampForever) enabled = false;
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

    public class Animation : Behaviour, IEnumerable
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

        public AnimationState this[string name] { get { return Find(name, true); } }

        public bool isPlaying { get { foreach (AnimationState s in States) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = Find(name, false); return s != null && s.enabled; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState st = Find(animation, true);
            foreach (AnimationState s in States)
                if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) { s.enabled = false; s.time = 0f; }
            Start(st, 1f);
            return true;
        }

        void Start(AnimationState st, float weight)
        {
            if (!st.enabled && st.Wrap != WrapMode.Loop && st.Wrap != WrapMode.PingPong && (st.speed >= 0f ? st.time >= st.length : st.time <= 0f))
                st.time = st.speed >= 0f ? 0f : st.length;
            st.enabled = true;
            st.weight = weight;
        }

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

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        internal void Fire(AnimationEvent e)
        {
            if (string.IsNullOrEmpty(e.functionName) || gameObject == null) return;
            object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter
                : !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter
                : e.floatParameter != 0f ? e.floatParameter
                : e.intParameter != 0 ? (object)e.intParameter : null;
            if (arg == null) gameObject.SendMessage(e.functionName, e.messageOptions);
            else gameObject.SendMessage(e.functionName, arg, e.messageOptions);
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
