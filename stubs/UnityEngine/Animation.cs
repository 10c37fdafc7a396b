// Stand-in for Unity's Animation, Animator and their clip/controller/enum types (engine not rebuilt): nothing is animated, the values set are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    // An event of a clip: the engine calls functionName on the animated object when the clip reaches time.
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
        public float floatParameter;
        public int intParameter;
        public string stringParameter;
    }

    public sealed class AnimationClip : Object
    {
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) => events = new List<AnimationEvent>(events) { evt }.ToArray();
    }

    // The host gives a controller the clips of its states: a state (trigger) named like a clip plays it.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get; private set; }

        public AnimationClip GetClip(string name)
        {
            if (!clips.TryGetValue(name, out AnimationClip c))
            {
                c = new AnimationClip { name = name };
                clips[name] = c;
            }
            return c;
        }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public bool Play(string animation)
        {
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        public bool IsName(string name) => stateName != null && stateName == name;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;

        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            PlayClip(name);
        }

        public void ResetTrigger(string name) => parameters[name] = false;

        public void Play(string stateName)
        {
            state = stateName;
            PlayClip(stateName);
        }

        static readonly List<(Animator animator, float due, AnimationEvent evt)> pending = new List<(Animator, float, AnimationEvent)>();

        static Animator()
        {
            EngineHost.FrameStarted += FireDueEvents;
        }

        void PlayClip(string name)
        {
            if (runtimeAnimatorController == null)
                return;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                if (clip.name == name)
                    foreach (AnimationEvent evt in clip.events)
                        pending.Add((this, Time.time + evt.time / (speed > 0f ? speed : 1f), evt));
        }

        // Animation events reach the object's scripts like SendMessage, with the parameter the method takes.
        static void FireDueEvents()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.animator == null || p.due > Time.time)
                    continue;
                pending.Remove(p);
                if (!p.animator.isActiveAndEnabled)
                    continue;
                foreach (MonoBehaviour mb in p.animator.GetComponents<MonoBehaviour>())
                {
                    System.Reflection.MethodInfo m = EngineHost.FindMessage(mb.GetType(), p.evt.functionName, 1);
                    if (m == null)
                    {
                        EngineHost.SendByName(mb, p.evt.functionName, null, false);
                        continue;
                    }
                    System.Type t = m.GetParameters()[0].ParameterType;
                    EngineHost.SendByName(mb, p.evt.functionName, t == typeof(int) ? p.evt.intParameter : t == typeof(string) ? p.evt.stringParameter : t == typeof(AnimationEvent) ? p.evt : (object)p.evt.floatParameter, true);
                }
            }
        }

        public void Rebind()
        {
            parameters.Clear();
            state = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { stateName = state };
    }
}
