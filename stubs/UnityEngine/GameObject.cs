// Stand-in for Unity's GameObject (engine not rebuilt): components, tag, layer, active state, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfValue = true;
        internal bool dontDestroy;
        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            EngineHost.gameObjects.Add(this);
            tr = new Transform();
            Attach(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (tr.parentTr == null || tr.parentTr.gameObject.activeInHierarchy);

        internal bool InScene => !destroyed && activeInHierarchy && !tr.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform))
                    UseRectTransform();
                return tr;
            }
            // Only m_Type0 of each RequireComponent is added; Unity also adds the second and third
            // types the attribute can name.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            EngineHost.components.Add(c);
            EngineHost.Refresh(c);
        }

        void UseRectTransform()
        {
            Transform old = tr;
            RectTransform rt = new RectTransform();
            rt.go = this;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentTr = old.parentTr;
            if (old.parentTr != null)
                old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            foreach (Transform child in old.children)
            {
                child.parentTr = rt;
                rt.children.Add(child);
            }
            components[components.IndexOf(old)] = rt;
            old.destroyed = true;
            tr = rt;
            EngineHost.components.Add(rt);
            EngineHost.Refresh(rt);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, true, includeInactive, found);
            return found.ToArray();
        }

        // As Unity: the object called on is always searched; includeInactive decides only for its children.
        static void Collect<T>(GameObject go, bool self, bool includeInactive, List<T> found)
        {
            if (!self && !includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.tr.children)
                Collect(child.gameObject, false, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentTr)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, false);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, true);

        void SendMessage(string methodName, object value, bool hasValue)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    EngineHost.SendByName(c, methodName, value, hasValue);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.gameObjects.ToArray())
            {
                if (!go.InScene)
                    continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.tr.parentTr == null && go.name == path.Substring(0, slash))
                    {
                        Transform t = go.tr.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.InScene)
                            return t.gameObject;
                    }
                }
                else if (go.name == name)
                    return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws; FindGameObjectWithTag
        /// likewise gives null instead of throwing.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in EngineHost.gameObjects.ToArray())
                if (go.InScene && go.tag == tag)
                    found.Add(go);
            return found.ToArray();
        }
    }
}
