// Stand-in for Unity's Object (engine not rebuilt): names, ids, the destroyed-equals-null rule, Destroy, Instantiate (a copy with references remapped), FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        string objectName = "";
        internal bool destroyed;
        internal bool dying;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj is null)
                return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child's root is marked here; Unity applies DontDestroyOnLoad only to root objects
            // and warns for a child.
            if (go != null)
                go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Only GameObjects and components are searched, so other Object types are never found;
        /// Unity also returns loaded objects such as ScriptableObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in EngineHost.gameObjects.ToArray())
                    if (!go.destroyed && go.InScene)
                        found.Add(go as T);
                return found.ToArray();
            }
            foreach (Component c in EngineHost.components.ToArray())
                if (c is T t && (c.live || !c.destroyed && c.go.InScene && c.EnabledSelf))
                    found.Add(t);
            return found.ToArray();
        }

        public static Object Instantiate(Object original) => Copy(original, null, false, default, default);

        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Copy(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Copy(original, parent, true, position, rotation);

        static Object Copy(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // MemberwiseClone keeps every field, so non-serialized fields carry the original's
                // values into the copy; Unity rebuilds the object from its serialized data,
                // leaving those at their initial values.
                Object clone = (Object)CloneMethod.Invoke(original, null);
                CopyFields(original, clone, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                clone.name = original.name + "(Clone)";
                return clone;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            EngineHost.building++;
            try
            {
                root = CloneTree(source, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && c.GetType() != typeof(Transform))
                        CopyFields(c, pair.Value, map, 0);
                root.name = source.name + "(Clone)";
                if (parent != null)
                    root.transform.SetParent(parent, false);
                if (setPose)
                {
                    root.transform.position = position;
                    root.transform.rotation = rotation;
                }
            }
            finally
            {
                EngineHost.building--;
            }
            EngineHost.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.activeSelfValue = src.activeSelf;
            if (src.transform is RectTransform)
                dst.AddComponent<RectTransform>();
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            map[st] = dt;
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParent(dt, false);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
            {
                bool all = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            // Any struct counts here, and lists or arrays of lists pass too; Unity needs
            // [Serializable] on a custom struct and does not serialize nested collections.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return PlainSerializable(t);
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v is Delegate del)
                return CloneListener(del, map);
            // A null field of a [Serializable] class stays null in the copy; Unity's serializer
            // gives the copy a new instance instead.
            if (v == null || v is string || v.GetType().IsValueType)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                    list.Add(CloneValue(item, map, depth));
                return list;
            }
            if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d)
                    copy[e.Key] = CloneValue(e.Value, map, depth);
                return copy;
            }
            // From depth 7 on, nested instances are shared with the original instead of copied;
            // Unity's serializer stops at a depth of 10.
            if (!PlainSerializable(t) || depth >= 7)
                return v;
            object clone = CloneMethod.Invoke(v, null);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }

        // A listener on an object of the copy, or a lambda capturing such objects, calls into the copy (Unity remaps persistent listeners).
        static Delegate CloneListener(Delegate del, Dictionary<object, object> map)
        {
            object target = del.Target, mapped = target;
            if (target is Object o)
                mapped = map.TryGetValue(o, out object m) ? m : o;
            else if (target != null && target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            {
                mapped = CloneMethod.Invoke(target, null);
                foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(target) is Object || f.GetValue(target) is Delegate)
                        f.SetValue(mapped, CloneValue(f.GetValue(target), map, 0));
            }
            return mapped == target ? del : Delegate.CreateDelegate(del.GetType(), mapped, del.Method);
        }

        static bool PlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
    }
}
