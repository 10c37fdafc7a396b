// Stand-in for Unity's MonoBehaviour (engine not rebuilt): coroutines and Invoke timers run by EngineHost's frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public int readyFrame;
            public bool cancelled;
        }

        static readonly List<Invocation> invocations = new List<Invocation>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (go == null || !go.InScene)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Coroutine.running.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutine.running)
                if (ReferenceEquals(c.owner, this) && c.routine == routine)
                    c.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void StopAllCoroutines() => Coroutine.StopOwnedBy(this);

        /// <summary>
        /// Unity also offers CancelInvoke and InvokeRepeating; here a queued call runs once and is
        /// dropped early only if its owner is destroyed first or the host clears the queue.
        /// </summary>
        public void Invoke(string methodName, float time) => invocations.Add(new Invocation
        {
            owner = this, method = methodName, due = Time.time + time, readyFrame = Time.frameCount + 1
        });

        internal static void RunInvokes()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.cancelled)
                    continue;
                if (i.owner == null)
                {
                    i.cancelled = true;
                    continue;
                }
                if (Time.frameCount < i.readyFrame || Time.time + 0.0001f < i.due)
                    continue;
                i.cancelled = true;
                if (EngineHost.FindMessage(i.owner.GetType(), i.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else
                    EngineHost.SendByName(i.owner, i.method, null, false);
            }
            invocations.RemoveAll(i => i.cancelled);
        }

        internal static void ClearInvokes() => invocations.Clear();
    }
}
