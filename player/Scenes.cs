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
            Engine.Build<GoogleAnalyticsSingletonInit>("Analytics");
            Engine.Build<FirstLoadingController>("FirstLoading");
        }

        // Sets a serialized field the way a scene file holds it, private ones included.
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
