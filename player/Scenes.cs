// The scenes' builders: each sets only what a scene file would hold and the code needs; the engine fills the rest.
using System.Reflection;
using Lean;
using Loto;
using Loto.FirstLoading;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        public const string FirstLoading = "first_loading";

        public static void Register()
        {
            Engine.RegisterScene(FirstLoading, BuildFirstLoading);
            Engine.RegisterScene("main_menu", BuildMainMenu);
            foreach (var scene in Loto.Data.Game.sceneNames)
            {
                Engine.RegisterScene(scene, BuildGame);
            }
        }

        static void BuildFirstLoading()
        {
            Engine.Build<LeanTouch>("LeanTouch");
            Engine.Build<ScreenManager>("ScreenManager");
            Engine.Build("Analytics", typeof(GoogleAnalyticsV3), typeof(GoogleAnalyticsSingletonInit));
            var first = Engine.Build<FirstLoadingController>("FirstLoading").GetComponent<FirstLoadingController>();
            // The loader is a root object: it keeps itself across the load it starts.
            Share(first, "loader", Engine.Build<Loader>("Loader").GetComponent<Loader>());
        }

        // Sets a serialized field the way a scene file holds it, private ones included.
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        // Points a field at an object the scene shares, in place of the one the engine made for it.
        static void Share(Component target, string field, Component shared)
        {
            Object.DestroyImmediate(((Component)Get(target, field)).gameObject);
            Set(target, field, shared);
        }

        // An array of that length from the engine's one element: assets repeat it; components get siblings
        // like it, named name0, name1, ...
        static T[] Many<T>(T[] one, int length) where T : Object
        {
            var all = new T[length];
            var first = one[0] as Component;
            string name = first == null ? null : first.gameObject.name;
            for (int i = 0; i < length; i++)
            {
                all[i] = one[0];
                if (first != null)
                {
                    if (i > 0)
                    {
                        var go = Engine.Build(name, first.GetType());
                        go.transform.SetParent(first.transform.parent, true);
                        all[i] = go.GetComponent<T>();
                    }
                    all[i].name = name + i;
                }
            }
            return all;
        }

        // The scene's object for that field carries more components: a new one in place of the engine's.
        static void Extend<T>(Component target, string field, params System.Type[] more) where T : Component
        {
            var old = (Component)Get(target, field);
            var types = new System.Collections.Generic.List<System.Type>(more);
            types.Insert(0, old.GetType());
            var go = Engine.Build(old.gameObject.name, types.ToArray());
            go.transform.SetParent(old.transform.parent, true);
            Object.DestroyImmediate(old.gameObject);
            Set(target, field, go.GetComponent<T>());
        }

        // A prefab the scene copies (a GameObject field): one made with its component in place of the engine's empty one.
        static GameObject Prefab(Component target, string field, System.Type type)
        {
            var go = Engine.Build(field, type);
            go.transform.SetParent(target.transform, true);
            Object.DestroyImmediate((GameObject)Get(target, field));
            return go;
        }

        static Sprite Blank()
        {
            return Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
        }
    }
}
