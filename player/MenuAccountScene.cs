// main_menu's account, friends and store frames: what their scene file holds beyond what BuildMainMenu sets.
using Loto;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static void BuildAccountFrames(MenuController menu)
        {
            // Texts of the scene that the language switch translates.
            Label(menu.AuthorizationFrame, "hint", "*Sign in with social network account to keep your progress safe");
            Label(menu.TabbedStoreFrame, "adsNote", "*After purchasing any amount of coins, all ads will be removed");

            // A friend's row: its invite text is a button calling FriendFieldView.OnClickInvite.
            var row = menu.FriendsFrame.prefFriendField.GetComponent<FriendFieldView>();
            var invite = row.invite_t.gameObject.AddComponent<UiButton>();
            invite.Target = row;
            invite.Method = "OnClickInvite";

            // Four packs on each of the store's panels; the info bar is a button too.
            Packs(menu.TabbedStoreFrame, "buySilverButtons", "silverPanel");
            Packs(menu.TabbedStoreFrame, "buyGoldButtons", "goldPanel");
            menu.InfoBar.gameObject.AddComponent<ButtonView>();
        }

        static void Label(Component frame, string name, string key)
        {
            var text = Engine.Build(name, typeof(TextMesh));
            text.transform.SetParent(frame.transform, true);
            text.GetComponent<TextMesh>().text = key;
        }

        static void Packs(TabbedStoreFrameView store, string field, string panel)
        {
            var buttons = Many((ButtonViewUpDownInt[])Get(store, field), 4);
            foreach (var button in buttons)
            {
                button.transform.SetParent(((GameObject)Get(store, panel)).transform, true);
            }
            Set(store, field, buttons);
        }
    }

    // A uGUI button as its scene file holds it: a tap calls the persistent listener, Method of Target.
    public class UiButton : ButtonView
    {
        public MonoBehaviour Target;
        public string Method;

        void Awake()
        {
            Initialization(() => Target.SendMessage(Method));
        }
    }
}
