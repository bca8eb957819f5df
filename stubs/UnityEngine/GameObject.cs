// Stands in for the Unity engine: GameObject, its components and its activation.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal string sceneName;
        internal readonly int serial;
        static int lastSerial;
        Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            sceneName = SceneManager.active.name;
            serial = ++lastSerial;
            Engine.objects.Add(this);
            ownTransform = new Transform { owner = this };
            components.Add(ownTransform);
        }

        public Transform transform { get { return ownTransform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && selfActive && (ownTransform.parentTransform == null || ownTransform.parentTransform.gameObject.activeInHierarchy); }
        }

        public Scene scene { get { return new Scene(ownTransform.root.gameObject.sceneName); } }

        public void SetActive(bool value)
        {
            if (selfActive != value)
            {
                bool was = activeInHierarchy;
                selfActive = value;
                Engine.ActiveChanged(this, was);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Adds what [RequireComponent] asks first; Awake and OnEnable follow at once on an active object.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(ownTransform is RectTransform))
                {
                    ownTransform = ownTransform.BecomeRect();
                    components[0] = ownTransform;
                }
                return ownTransform;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            var c = AddRaw(componentType);
            if (Engine.suspend == 0 && activeInHierarchy)
            {
                Engine.WakeComponent(c);
            }
            return c;
        }

        internal Component AddRaw(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // Calls the method of that exact name (any access, no or one parameter) on each script of an active object.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            // A message that no method takes passes silently in this stub, while Unity's
            // SendMessage by default logs an error when it finds no receiver.
            foreach (var c in components.ToArray())
            {
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    var m = FindMethod(t, methodName);
                    if (m != null)
                    {
                        var ps = m.GetParameters();
                        var args = ps.Length == 0 ? null
                            : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                        Engine.Invoke(m, c, args);
                        break;
                    }
                }
            }
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == name && m.GetParameters().Length <= 1)
                {
                    return m;
                }
            }
            return null;
        }
    }
}
