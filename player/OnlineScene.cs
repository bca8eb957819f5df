using Loto;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The game scenes' online parts: the room, the finish screen, the frames that show in place and the chest menu.
        static void BuildOnline(GameController game)
        {
            if (Program.KegSeconds > 0f)
            {
                Model.Game.OnlineSettings.speed = Program.KegSeconds;
            }

            // The room: the ready mark shows only for a ready player; Ready and Exit have faces.
            var room = (GameRoomMenuView)Get(game, "onlineRoom");
            Set(Get(room.PlayersList, "playerLinePrefab"), "notReadySignal", null);
            foreach (var button in new[] { "readyButton", "exitButton" })
            {
                ((Component)Get(room, button)).gameObject.AddComponent<SpriteRenderer>().sprite = Blank();
            }

            // The boosters light a ticket's cells: the number just drawn, the numbers gone by unmarked.
            var cell = Get(Get(game, "firstTicket"), "firstCell");
            foreach (var light in new[] { "highlightRenderer", "lightMissedRenderer" })
            {
                ((SpriteRenderer)Get(cell, light)).sprite = Blank();
            }

            // The finish screen: a card for each row's winner (a line each), and rank, coins, experience and chest.
            var finish = (OnlineFinishMenuView)Get(game, "onlineFinish");
            finish.AvatarFinishViews = InRow(Many(finish.AvatarFinishViews, Loto.Data.Ticket.rows));
            foreach (var card in finish.AvatarFinishViews)
            {
                Set(card, "Lines", InRow(Many((SpriteRenderer[])Get(card, "Lines"), Loto.Data.Ticket.rows)));
            }
            finish.FinishBonuses = InRow(Many(finish.FinishBonuses, 4));

            // The disconnect menu says so and offers Exit.
            var disconnect = (DisconnectGameMenuView)Get(game, "disconnectMenu");
            disconnect.MessageTextMesh.text = "*You have been disconnected";
            ((Component)Get(disconnect, "exitButton")).gameObject.AddComponent<SpriteRenderer>().sprite = Blank();

            // The disconnect menu, the quick-buy frame and the chest menu show where they lie, on screen.
            float x = 3000f;
            foreach (var name in new[] { "disconnectMenu", "instaBuy", "openChestMenu" })
            {
                ((Component)Get(game, name)).transform.position = new Vector3(x += 300f, 3000f, 0f);
            }

            // Quick-buy: four silver packs on the silver panel, four gold ones on the gold panel.
            var instaBuy = (InstaBuyFrame)Get(game, "instaBuy");
            foreach (var kind in new[] { "Silver", "Gold" })
            {
                var panel = (GameObject)Get(instaBuy, kind.ToLower() + "Panel");
                panel.AddComponent<SpriteRenderer>().sprite = Blank();
                var buttons = InRow(Many((ButtonViewUpDownInt[])Get(instaBuy, "buy" + kind + "Buttons"), 4));
                foreach (var button in buttons)
                {
                    button.transform.SetParent(panel.transform, true);
                }
                Set(instaBuy, "buy" + kind + "Buttons", buttons);
            }

            // The chest menu shows an item of any collection.
            var chestMenu = (OpenChestMenu)Get(game, "openChestMenu");
            var sprites = chestMenu.CollectionsSprites;
            sprites.CollectionsSprites = Many(sprites.CollectionsSprites, Loto.Data.Game.names.Length);
            sprites.CollectionsSprites[0].sprites = Many(sprites.CollectionsSprites[0].sprites, 12);
        }

        // Siblings made by Many lie where the engine placed them: a row beside the first, wherever it was moved.
        static T[] InRow<T>(T[] items) where T : Component
        {
            for (int i = 1; i < items.Length; i++)
            {
                items[i].transform.position = items[0].transform.position + new Vector3(3f * i, 0f, 0f);
            }
            return items;
        }
    }
}
