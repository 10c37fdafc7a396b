// Stand-in for Unity's Animation, Animator and their clip/controller/enum types (engine not rebuilt): nothing is drawn; the values set are kept, and a played clip fires its events and field curves.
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

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
    }

    public sealed class AnimationClip : Object
    {
        internal readonly List<(string path, System.Type type, string property, AnimationCurve curve)> curves = new List<(string, System.Type, string, AnimationCurve)>();

        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) => events = new List<AnimationEvent>(events) { evt }.ToArray();

        // A curve on a script's field (or on the GameObject's "m_IsActive"): the clip sets it to each key's value at its time.
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve) => curves.Add((relativePath, type, propertyName, curve));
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

        /// <summary>
        /// An unknown name makes and keeps a new empty clip here, where Unity's GetClip gives null.
        /// </summary>
        public AnimationClip GetClip(string name)
        {
            if (!clips.TryGetValue(name, out AnimationClip c))
            {
                c = new AnimationClip { name = name };
                clips[name] = c;
            }
            return c;
        }

        /// <summary>
        /// This only sets isPlaying, which stays true until Stop. No clip plays and no events fire,
        /// and Play(string) returns true even for a missing clip, where Unity returns false.
        /// </summary>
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
        /// <summary>
        /// This is always false here, so code that waits for a named state never sees it.
        /// </summary>
        public bool IsName(string name) => false;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored here, so the value is set at once, where Unity eases
        /// toward it.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            PlayClip(name);
        }

        public void ResetTrigger(string name) => parameters[name] = false;

        static readonly List<(Animator animator, float due, System.Action act)> pending = new List<(Animator, float, System.Action)>();

        static Animator()
        {
            EngineHost.FrameStarted += FireDue;
        }

        // An animator on an inactive object plays nothing, as Unity's.
        void PlayClip(string name)
        {
            if (runtimeAnimatorController == null || !isActiveAndEnabled)
                return;
            // A speed of zero or below plays at the normal rate here, where Unity's speed of zero
            // holds the animator still.
            float rate = speed > 0f ? speed : 1f;
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            {
                if (clip.name != name)
                    continue;
                foreach (AnimationEvent evt in clip.events)
                    pending.Add((this, Now + evt.time / rate, () => Fire(evt)));
                // Each key sets its value only at its own time, with no blending between keys as
                // Unity's curves give.
                foreach (var c in clip.curves)
                    foreach (Keyframe key in c.curve.keys)
                        pending.Add((this, Now + key.time / rate, () => SetValue(c.path, c.type, c.property, key.value)));
            }
        }

        // An animator in UnscaledTime mode plays on while the game is paused.
        float Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

        static void FireDue()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.animator == null || p.due > p.animator.Now)
                    continue;
                pending.Remove(p);
                if (p.animator.isActiveAndEnabled)
                    p.act();
            }
        }

        // Animation events reach the object's scripts like SendMessage, with the parameter the method takes.
        void Fire(AnimationEvent evt)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo m = EngineHost.FindMessage(mb.GetType(), evt.functionName, 1);
                if (m == null)
                {
                    EngineHost.SendByName(mb, evt.functionName, null, false);
                    continue;
                }
                System.Type t = m.GetParameters()[0].ParameterType;
                EngineHost.SendByName(mb, evt.functionName, t == typeof(int) ? evt.intParameter : t == typeof(string) ? evt.stringParameter : t == typeof(AnimationEvent) ? evt : (object)evt.floatParameter, true);
            }
        }

        void SetValue(string path, System.Type type, string property, float value)
        {
            Transform target = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
            if (type == typeof(GameObject) && property == "m_IsActive")
            {
                target?.gameObject.SetActive(value != 0f);
                return;
            }
            Component c = target ? target.GetComponent(type) : null;
            System.Reflection.FieldInfo f = c ? type.GetField(property) : null;
            if (f != null)
                f.SetValue(c, f.FieldType == typeof(bool) ? value != 0f : f.FieldType == typeof(int) ? (object)(int)value : value);
        }

        public void Rebind()
        {
            parameters.Clear();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }
}
