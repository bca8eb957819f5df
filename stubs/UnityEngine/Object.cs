// Stands in for the Unity engine: Object, its lifetime (destroy, keep across scenes) and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        // Destroyed objects compare equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o == null);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // At the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.doomed.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // In Unity only a root GameObject, or a component on one, is kept across loads,
                // and any other target gets a warning; here the whole root above a child is kept
                // instead.
                go.transform.root.gameObject.sceneName = Engine.KeptScene;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go.components)
                    {
                        if (c is T t && !c.destroyed)
                        {
                            return t;
                        }
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false);
        }

        // The copy keeps its local placement under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true);
        }

        static Object Clone(Object original, Transform parent, bool underParent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // This is a shallow copy, so list, array and class fields are shared with the
                // original, whereas Unity's Instantiate copies a ScriptableObject's serialized
                // data and the copy gets its own lists.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.suspend++;
            try
            {
                root = CopyTree(source, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component from)
                    {
                        var to = (Component)pair.Value;
                        if (from is Behaviour b)
                        {
                            ((Behaviour)to).enabledSelf = b.enabledSelf;
                        }
                        CopyFields(from, to, from.GetType(), map, 0);
                    }
                }
                root.name = source.name + "(Clone)";
                if (underParent && parent != null)
                {
                    root.transform.SetParent(parent, false);
                }
                else
                {
                    root.transform.localPosition = source.transform.position;
                    root.transform.localRotation = source.transform.rotation;
                }
            }
            finally
            {
                Engine.suspend--;
            }
            Engine.Wake(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.selfActive = source.selfActive;
            map[source] = copy;
            var from = source.transform;
            if (from is RectTransform)
            {
                copy.AddComponent<RectTransform>();
            }
            var to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (var c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.AddRaw(c.GetType());
                }
            }
            foreach (var child in from.children)
            {
                var childCopy = CopyTree(child.gameObject, map).transform;
                childCopy.parentTransform = to;
                to.children.Add(childCopy);
            }
            return copy;
        }

        // Engine components keep all their state; scripts keep their serialized fields.
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine || IsSerialized(f))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy, where Unity's serializer gives an empty array
            // or list, or a new instance of a plain serializable class. A struct is returned as it
            // is, so a list or array inside a serialized struct is shared with the original rather
            // than copied as Unity does.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                }
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth));
                }
                return list;
            }
            if (IsPlainSerializable(type) && depth < 10)
            {
                var copy = Create(type);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            return value;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        internal static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // The serialized fields of a script or [Serializable] class, by Unity's rules.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Assembly == typeof(Object).Assembly || IsPlainSerializable(t);
        }

        internal static bool IsPlainSerializable(Type t)
        {
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !t.IsPrimitive && !t.IsEnum
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }
    }

    public class ScriptableObject : Object
    {
    }
}
