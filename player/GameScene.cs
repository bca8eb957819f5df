using Loto;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The game scenes (one builder for the three themes): the single game and, through GameController, the online one.
        static void BuildGame()
        {
            Engine.Build<GameSoundManager>("GameSounds");
            var game = Engine.Build<GameController>("Game").GetComponent<GameController>();
            var debug = Engine.Build<DebugSwitchButton>("DebugSwitchButton").GetComponent<DebugSwitchButton>();

            // The buttons' faces; the pause button's label turns to Exit when the game ends.
            var pause = (ButtonViewLabel)Get(game, "pauseButton");
            pause.TextMesh.text = "*Menu";
            var pauseMenu = (PauseMenuView)Get(game, "pauseMenu");
            foreach (var button in new[] { pause.Button, debug.Button, (Component)Get(pauseMenu, "ContinueButton"), (Component)Get(pauseMenu, "RestartButton"),
                (Component)Get(pauseMenu, "exitButton") })
            {
                button.gameObject.AddComponent<SpriteRenderer>().sprite = Blank();
            }

            // The end statistics: a line for the checks, each row, each first row, the difficulty and the total.
            var statistics = (StatisticsMenuView)Get(game, "statistics");
            Set(statistics, "conditions", Many((InfoLineView[])Get(statistics, "conditions"), Loto.Data.Ticket.rows));
            Set(statistics, "firstConditions", Many((InfoLineView[])Get(statistics, "firstConditions"), Loto.Data.Ticket.rows));
            foreach (var lines in new[] { "check", "conditions", "firstConditions", "difficulty", "totalScore" })
            {
                var value = Get(statistics, lines);
                foreach (var line in value as InfoLineView[] ?? new[] { (InfoLineView)value })
                {
                    line.textMeshs = Many(line.textMeshs, 3);
                }
            }
            foreach (var button in new[] { "restartButton", "exitButton" })
            {
                ((Component)Get(statistics, button)).gameObject.AddComponent<SpriteRenderer>().sprite = Blank();
            }

            // Menus rest above the screen (upPoint, inactive) and slide down to the screen's centre.
            ((Transform)Get(game, "upPoint")).position = new Vector3(0f, 20000f, 0f);
            ((Transform)Get(game, "downPoint")).position = new Vector3(-2000f, 2000f, 0f);
            foreach (var menu in new[] { "statistics", "pauseMenu", "onlineFinish", "onlineRoom", "disconnectMenu", "openChestMenu", "instaBuy" })
            {
                var go = ((Component)Get(game, menu)).gameObject;
                go.transform.position = new Vector3(0f, 20000f, 0f);
                go.SetActive(false);
            }

            // Scores offline, balances and bank online.
            var coins = (CoinsPanel)Get(game, "coinsPanel");
            coins.ScoreText.transform.SetParent(((GameObject)Get(coins, "offlineInfo")).transform, true);
            foreach (var text in new[] { coins.SilverText, coins.GoldText, coins.BankText })
            {
                text.transform.SetParent(((GameObject)Get(coins, "onlineInfo")).transform, true);
            }

            // History: the drawn keg and the last historySize behind it; the keg prefab lies off screen.
            var history = (HistoryView)Get(game, "history");
            history.points = Many(history.points, Loto.Data.Ticket.historySize + 1);
            history.prefKeg.transform.position = new Vector3(-50000f, 0f, 0f);

            // Up to six players: their places and the theme's avatars; an avatar shows the three rows' marks.
            Set(game, "avatarPositions", Many((Transform[])Get(game, "avatarPositions"), 6));
            Set(game, "themeAvatars", Many((Sprite[])Get(game, "themeAvatars"), 6));
            var avatar = (AvatarView)Get(game, "firstAvatar");
            Set(avatar, "states", Many((SpriteRenderer[])Get(avatar, "states"), Loto.Data.Ticket.rows));
            Set(avatar, "points", Many((Transform[])Get(avatar, "points"), Loto.Data.Ticket.rows));

            // The ticket: 9 x 3 cells two units apart on a 20 x 7 card, scrolled in a column left of everything else.
            var scroll = (ScrollView)Get(game, "ticketsScroll");
            scroll.transform.position = new Vector3(-1000f, 0f, 0f);
            var ticket = (TicketView)Get(game, "firstTicket");
            Set(ticket, "fullScale", 20f);
            Set(ticket, "shortScale", 18f);
            Object.DestroyImmediate(((Component)Get(ticket, "backgroundGameObject")).gameObject);
            var card = new GameObject("background").AddComponent<SpriteRenderer>();
            card.sprite = Blank();
            card.transform.SetParent(ticket.transform, false);
            card.transform.localScale = new Vector3(20f, 7f, 1f);
            Set(ticket, "backgroundGameObject", card);
            var cell = (TicketCellView)Get(ticket, "firstCell");
            cell.transform.localPosition = new Vector3(-8f, 2f, 0f);
            ((Component)Get(cell, "button")).transform.localPosition = Vector3.zero;
            ((Transform)Get(ticket, "lastCellPlace")).localPosition = new Vector3(8f, -2f, 0f);
            var item = ticket.gameObject.AddComponent<ScrollableComponent>();
            item.GameObject = ticket.gameObject;
            item.Renderer = card;
            var items = (System.Collections.Generic.List<ScrollableComponent>)Get(scroll, "items");
            Object.DestroyImmediate(items[0].gameObject);
            items[0] = item;

            // The scene is laid out for portrait: tickets in a column, players in a row above; landscape puts tickets side by
            // side and players in a column.
            var orientation = (GameOrientationChanger)Get(game, "orientationManager");
            Share(orientation, "TicketsScroll", scroll);
            Share(orientation, "HistoryView", history);
            var room = (GameRoomMenuView)Get(game, "onlineRoom");
            Share(orientation, "PlayersList", room.PlayersList);
            orientation.StartGameText.transform.SetParent(room.transform, true);
            Object.DestroyImmediate(orientation.AvatarViews[0].gameObject);
            orientation.AvatarViews = new AvatarView[0];
            orientation.ScrollRect = new[] { new Rect(-12f, -60f, 24f, 60f), new Rect(-24f, -30f, 48f, 30f) };
            scroll.rect = orientation.ScrollRect[0];
            orientation.PlayersListRect = new Rect[2];
            orientation.StartGameTextWidth = new float[2];
            orientation.ViewportHandlerSize = new float[2];
            var places = (Transform[])Get(game, "avatarPositions");
            orientation.Transforms = new TransformWithVals[places.Length];
            for (int i = 0; i < places.Length; i++)
            {
                places[i].localPosition = new Vector3(-1010f + 4f * i, 20f, 0f);
                orientation.Transforms[i] = new TransformWithVals(places[i], 2);
                orientation.Transforms[i].Vals[1].Position = new Vector3(-1040f, 20f - 4f * i, 0f);
            }
            BuildOnline(game);
        }
    }
}
