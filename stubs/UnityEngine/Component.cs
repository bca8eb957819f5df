// Stands in for the Unity engine: Component, Behaviour and MonoBehaviour with their coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;
        // OnEnable was sent and OnDisable not yet.
        internal bool live;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner == null ? null : owner.transform; } }

        public override string name
        {
            get { return owner == null ? base.name : owner.name; }
            set
            {
                if (owner == null)
                {
                    base.name = value;
                }
                else
                {
                    owner.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            owner.SendMessage(methodName, value);
        }

        internal virtual bool isOn { get { return true; } }

        // For Engine.Show: text components (TextMesh, UI Text) return the text they show (null or "" for none);
        // sprite components (SpriteRenderer, Image) return true while they show a sprite. Override them in those.
        internal virtual string ShowText { get { return null; } }

        internal virtual bool ShowSprite { get { return false; } }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf != value)
                {
                    enabledSelf = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledSelf && owner != null && owner.activeInHierarchy; } }

        internal override bool isOn { get { return enabledSelf; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        // Runs the routine up to its first yield now; null (and an error) on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in routines.ToArray())
            {
                c.Stop();
            }
        }
    }
}
