// Stand-in for Unity's player loop (engine not rebuilt): the host API that runs frames, sends the life-cycle messages, loads scenes and resets the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal const int FixedRoutines = 2;
        internal const int UpdateRoutines = 4;
        internal const int EndRoutines = 6;
        const int BetweenFrames = 7;

        public static readonly List<string> Errors = new List<string>();
        public static event Action FrameStarted;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static int phase = BetweenFrames;
        internal static int building;
        internal static string activeScene = "";
        internal static float levelLoadTime;

        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingOperation;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
            if (!sceneOrder.Contains(name))
                sceneOrder.Add(name);
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                Frame();
        }

        static void Frame()
        {
            phase = 0;
            Time.frameCount++;
            FlushDestroys();
            Input.NextFrame();
            try
            {
                FrameStarted?.Invoke();
            }
            catch (Exception e)
            {
                Fail("FrameStarted", e);
            }
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (c is MonoBehaviour mb && c.live && !c.started && !c.destroyed)
                {
                    c.started = true;
                    if (Send(c, "Start") is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
            }
            // Unity runs FixedUpdate zero or more times a frame to keep pace with fixedDeltaTime;
            // here there is exactly one fixed step, physics pass and contact pass per frame, and
            // none at all while timeScale is zero.
            if (Time.timeScale > 0f)
            {
                phase = 1;
                Broadcast("FixedUpdate");
                Rigidbody2D.Simulate();
                Physics2D.Contacts();
                phase = FixedRoutines;
                Coroutine.Run(phase);
            }
            phase = 3;
            Broadcast("Update");
            MonoBehaviour.RunInvokes();
            phase = UpdateRoutines;
            Coroutine.Run(phase);
            phase = 5;
            Broadcast("LateUpdate");
            phase = EndRoutines;
            Coroutine.Run(phase);
            FlushDestroys();
            // A load asked for during a frame happens here, after LateUpdate and the end-of-frame
            // coroutines; an asynchronous one completes in that same frame once activation is
            // allowed, while Unity's asynchronous loads run over later frames.
            if (pendingScene != null && (pendingOperation == null || pendingOperation.allowSceneActivation))
            {
                string name = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                LoadNow(name);
                if (op != null)
                    op.isDone = true;
            }
            Time.Advance();
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            phase = BetweenFrames;
        }

        static void Broadcast(string message)
        {
            int n = components.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = components[i];
                if (c is MonoBehaviour && c.live && c.started && !c.destroyed)
                    Send(c, message);
            }
        }

        public static void Quit()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && c.awoken && !c.destroyed && c.go.InScene)
                    Send(c, "OnApplicationQuit");
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.tr.parentTr == null)
                    DestroyNow(go);
            gameObjects.Clear();
            components.Clear();
            doomed.Clear();
            Physics2D.ClearContacts();
            Coroutine.running.Clear();
            MonoBehaviour.ClearInvokes();
            scenes.Clear();
            sceneOrder.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeScene = "";
            levelLoadTime = 0f;
            Resources.Clear();
            Input.Clear();
            Time.Clear();
            PlayerPrefs.Reload();
            Errors.Clear();
        }

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            // Unity's SceneManager.LoadScene does not swap scenes at once but at the next frame;
            // here a plain load asked for between frames runs immediately, so the old scene's
            // objects are destroyed and the new one built before the call returns.
            if (op == null && phase == BetweenFrames)
            {
                LoadNow(name);
                return;
            }
            pendingScene = name;
            pendingOperation = op;
        }

        static void LoadNow(string name)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.tr.parentTr == null && !go.dontDestroy && !go.isAsset)
                    DestroyNow(go);
            activeScene = name;
            levelLoadTime = Time.time;
            try
            {
                scenes[name]();
            }
            catch (Exception e)
            {
                Fail("scene " + name, e);
            }
            int index = SceneManager.GetActiveScene().buildIndex;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && c.live && !c.destroyed)
                    SendByName(c, "OnLevelWasLoaded", index, true);
        }

        internal static int SceneIndex(string name) => sceneOrder.IndexOf(name);

        internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);

        internal static void Refresh(Component c)
        {
            if (building > 0 || c.destroyed || c.go == null)
                return;
            bool inScene = c.go.InScene;
            if (inScene && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                inScene = c.go.InScene;
                if (c.destroyed)
                    return;
            }
            bool wanted = inScene && c.EnabledSelf;
            if (wanted && !c.live)
            {
                c.live = true;
                Send(c, "OnEnable");
            }
            else if (!wanted && c.live)
            {
                c.live = false;
                Send(c, "OnDisable");
            }
            if (!inScene && c is MonoBehaviour mb)
                Coroutine.StopOwnedBy(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Refresh(c);
            foreach (Transform child in go.tr.children.ToArray())
                RefreshTree(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay) =>
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        static void FlushDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                List<Object> due = new List<Object>();
                doomed.RemoveAll(d =>
                {
                    if (d.Value > Time.time + 0.0001f)
                        return false;
                    due.Add(d.Key);
                    return true;
                });
                if (due.Count == 0)
                    return;
                foreach (Object o in due)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed || obj.dying)
                return;
            // A Transform passed here is ignored without any message, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (obj is GameObject go)
            {
                DestroyTree(go);
                go.tr.parentTr?.children.Remove(go.tr);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.dying = true;
                if (c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                }
                if (c.awoken)
                    Send(c, "OnDestroy");
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else if (!(obj is Component))
                obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            go.dying = true;
            foreach (Component c in go.components.ToArray())
            {
                c.dying = true;
                if (c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                }
            }
            foreach (Transform child in go.tr.children.ToArray())
                if (!child.gameObject.dying)
                    DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken)
                    Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        internal static MethodInfo FindMessage(Type type, string name, int parameters)
        {
            if (messages.TryGetValue((type, name, parameters), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            messages[(type, name, parameters)] = found;
            return found;
        }

        static object Send(Component c, string message)
        {
            if (!(c is MonoBehaviour))
                return null;
            MethodInfo m = FindMessage(c.GetType(), message, 0);
            return m == null ? null : Call(c, m, null);
        }

        internal static object SendByName(Component c, string methodName, object value, bool hasValue)
        {
            MethodInfo m = hasValue ? FindMessage(c.GetType(), methodName, 1) : null;
            if (m != null)
                return Call(c, m, new[] { value });
            m = FindMessage(c.GetType(), methodName, 0);
            if (m != null)
                return Call(c, m, null);
            m = hasValue ? null : FindMessage(c.GetType(), methodName, 1);
            if (m != null)
            {
                Type p = m.GetParameters()[0].ParameterType;
                return Call(c, m, new[] { p.IsValueType ? Activator.CreateInstance(p) : null });
            }
            return null;
        }

        static object Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Fail(c.GetType().Name + "." + m.Name, e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Fail(c.GetType().Name + "." + m.Name, e);
            }
            return null;
        }

        internal static void Fail(string where, Exception e)
        {
            Debug.LogError(where + ": " + e);
        }
    }
}
