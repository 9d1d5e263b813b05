// Stand-in for the engine's script base (UnityEngine.MonoBehaviour): Invoke, InvokeRepeating, coroutines and their yield instructions, print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started;

        public void Invoke(string methodName, float time) { Runtime.invokes.Add(new Runtime.InvokeCall { owner = this, method = methodName, due = Time.t + time }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.invokes.Add(new Runtime.InvokeCall { owner = this, method = methodName, due = Time.t + time, rate = repeatRate, repeat = true });
        }
        public void CancelInvoke() { CancelInvoke(null); }
        public void CancelInvoke(string methodName)
        {
            foreach (Runtime.InvokeCall c in Runtime.invokes)
                if (ReferenceEquals(c.owner, this) && (methodName == null || c.method == methodName)) c.cancelled = true;
        }
        public bool IsInvoking() { return IsInvoking(null); }
        public bool IsInvoking(string methodName)
        {
            return Runtime.invokes.Exists(c => !c.cancelled && ReferenceEquals(c.owner, this) && (methodName == null || c.method == methodName));
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == (value == null ? 0 : 1))
                        return Runtime.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Runtime.coroutines) if (ReferenceEquals(c.owner, this) && c.method == methodName) c.done = true;
        }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int lastFrame = -1;
        internal bool done;
    }
}
