using Loto;
using Loto.Models;
using Loto.Utility;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static void BuildMainMenu()
        {
            Engine.Build<MenuSoundManager>("MenuSounds");
            var menu = Engine.Build<MenuController>("MainMenu").GetComponent<MenuController>();

            // Each menu state's frame in its own tab and index; tab 1 frame 0 (theme choice) is where the menu starts.
            var tab = menu.GroupTab;
            Object.DestroyImmediate(tab.TabsGroups[0].gameObject);
            tab.TabsGroups = new[]
            {
                Tab(tab, "Tab0", menu.ProfileFrame, menu.AuthorizationFrame, menu.FriendsFrame, menu.StatisticsFrame),
                Tab(tab, "Tab1", menu.ThemeSelectFrame, menu.SinglePlayerSettingsFrame, menu.CollectionsFrame, menu.DailyBonusFrame),
                Tab(tab, "Tab2", menu.TabbedStoreFrame),
                Tab(tab, "Tab3", menu.SettingsFrame, menu.RulesFrame, menu.LeaderboardFrame)
            };
            Set(tab, "startTab", 1);
            // The shown frame sits on screen clear of the rest, the hidden ones off screen (show and tap skip them).
            tab.CenterPoint.position = new Vector3(0f, 2000f, 0f);
            tab.UpPoint.position = new Vector3(0f, 20000f, 0f);
            tab.DownPoint.position = new Vector3(0f, -20000f, 0f);
            tab.LeftPoint.position = new Vector3(-20000f, 2000f, 0f);
            tab.RightPoint.position = new Vector3(20000f, 2000f, 0f);

            var orientation = (MenuOrientationChangerT)Get(menu, "orientationManager");
            orientation.ViewportHandlerSize = new float[2];
            Share(orientation, "ThemeSelectFrameView", menu.ThemeSelectFrame);

            // Three themes: their arts, and the theme view (a prefab) whose buttons lie on the panel the selected theme shows.
            var themes = menu.ThemeSelectFrame;
            themes.ThemesNumber = Loto.Data.Game.sceneNames.Length;
            themes.Arts = Many(themes.Arts, themes.ThemesNumber);
            var theme = themes.ThemeFrameViewPrefab;
            var singleTab = (GameObject)Get(theme, "singleTab");
            var multiTab = (GameObject)Get(theme, "multiTab");
            foreach (var part in new[] { theme.PlayButton.gameObject, ((Component)Get(theme, "singleplayerButton")).gameObject, ((Component)Get(theme, "multiplayerButton")).gameObject, singleTab, multiTab })
            {
                part.transform.SetParent(theme.Panel.transform, true);
            }
            foreach (var art in new[] { theme.Panel, singleTab, multiTab })
            {
                art.AddComponent<SpriteRenderer>().sprite = Blank();
            }
            theme.transform.position = new Vector3(-50000f, 0f, 0f);  // a prefab: off screen
            var snap = (ScrollRectSnap_CS)Get(themes, "scrollRectSnap");
            snap.panel.position = themes.transform.position + new Vector3(0f, 500f, 0f);
            Object.DestroyImmediate(themes.CollectionsView.gameObject);
            themes.CollectionsView = null;
            themes.CollectionsViewPrefab.gameObject.SetActive(false);
            Extend<ButtonView>(themes, "dailyBonusButton", typeof(AnimatedIconView));
            var icon = themes.GetAnimatedIcon();
            icon.raySpriteRender.sprite = icon.bonusSpriteRender.sprite = Blank();

            ((SpriteRenderer)Get(menu.ProfileFrame, "profilePictureRenderer")).sprite = Blank();

            // Collections: twelve items a theme, their sprites one asset; four chest places.
            var sprites = menu.CollectionsFrame.Collections.CollectionsSprites;
            sprites.CollectionsSprites = Many(sprites.CollectionsSprites, themes.ThemesNumber);
            sprites.CollectionsSprites[0].sprites = Many(sprites.CollectionsSprites[0].sprites, 12);
            foreach (var view in new[] { menu.CollectionsFrame.Collections, themes.CollectionsViewPrefab })
            {
                view.Items = Many(view.Items, 12);
                view.CollectionsSprites = sprites;
                foreach (var item in view.Items)
                {
                    item.gameObject.AddComponent<ButtonViewInt>();
                }
            }
            menu.CollectionsFrame.Chests.Chests = Many(menu.CollectionsFrame.Chests.Chests, 4);
            foreach (var place in menu.CollectionsFrame.Chests.Chests)
            {
                // A place's price and timer show only while a chest is in it.
                place.PriceText.transform.SetParent(place.OpenText.transform, true);
                place.TimeText.transform.SetParent(place.TimePanel.transform, true);
            }
            // The chest menu and the tooltip wait hidden; the chest menu shows an item of any collection.
            menu.OpenChestMenuView.CollectionsSprites = sprites;
            menu.OpenChestMenuView.gameObject.SetActive(false);
            menu.Tooltip.gameObject.SetActive(false);

            // Single-player settings: a slider button for each choice.
            var single = menu.SinglePlayerSettingsFrame;
            Slider(single, "playerSelect", GameSettings.IntervalPlayers.Length);
            Slider(single, "ticketsSelect", GameSettings.IntervalTickets.Length);
            Slider(single, "speedSelect", GameSettings.IntervalSpeed.Length);

            // Daily bonus: a field and a tracker mark for each day.
            var bonus = menu.DailyBonusFrame;
            int days = Loto.Data.DailyBonus.silverCoinsCount.Length;
            Set(bonus, "Fields", Many((DailyBonusFieldView[])Get(bonus, "Fields"), days));
            var tracker = (BonusTrackerSmall)Get(bonus, "SmallTracker");
            tracker.DaysRenderers = Many(tracker.DaysRenderers, days);

            // Leaderboard and friends: the top three, and the rows' prefabs.
            menu.LeaderboardFrame.leaders = Many(menu.LeaderboardFrame.leaders, 3);
            menu.LeaderboardFrame.boardFieldPref = Prefab(menu.LeaderboardFrame, "boardFieldPref", typeof(BoardFieldView));
            menu.FriendsFrame.prefFriendField = Prefab(menu.FriendsFrame, "prefFriendField", typeof(FriendFieldView));

            menu.StatisticsFrame.totalConditionFirstCount = Many(menu.StatisticsFrame.totalConditionFirstCount, new StatisticsModel().totalConditionFirstCount.Length);

            // Settings: one highlight border for the languages, one for the orientations.
            var settings = menu.SettingsFrame;
            HighlightBorder border = null;
            foreach (var name in new[] { "ruButton", "enButton", null, "autoOrientationButton", "landscapeButton", "portraitButton" })
            {
                var button = name == null ? null : (HighlightedButtonView)Get(settings, name);
                if (button == null)
                {
                    border = null;
                }
                else if (border == null)
                {
                    border = button.Border;
                    border.BorderSprite.sprite = Blank();
                }
                else
                {
                    Object.DestroyImmediate(button.Border.gameObject);
                    button.Border = border;
                }
            }
            BuildAccountFrames(menu);
        }

        static TabFrameView Tab(GroupTabView group, string name, params FrameView[] frames)
        {
            var go = new GameObject(name);
            go.transform.SetParent(group.transform, true);
            var tab = go.AddComponent<TabFrameView>();
            tab.Frames = frames;
            return tab;
        }

        // The slider's buttons (buttons0, buttons1, ...) each show a sprite when selected.
        static void Slider(Component frame, string field, int length)
        {
            var slider = (SliderSelectView)Get(frame, field);
            var buttons = Many((ButtonViewInt[])Get(slider, "buttons"), length);
            foreach (var button in buttons)
            {
                button.gameObject.AddComponent<SpriteRenderer>().sprite = Blank();
            }
            Set(slider, "buttons", buttons);
            ((SpriteRenderer)Get(slider, "slider")).sprite = Blank();
        }
    }
}
