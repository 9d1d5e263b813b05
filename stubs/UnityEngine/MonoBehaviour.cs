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
        public void CancelInvoke(string methodName)
        {
            foreach (Runtime.InvokeCall c in Runtime.invokes)
                if (ReferenceEquals(c.owner, this) && (methodName == null || c.method == methodName)) c.cancelled = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }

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
