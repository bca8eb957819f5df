/*
 * Main menu state for picking a theme and a game mode. Each mode button stores the chosen theme in
 * Model.Game.CurrentTheme before acting, so the next step reads it from there. The daily-bonus
 * indicator is set from the saved billing response and then kept in sync by handling both
 * info-update and login events. Clicks in the collections view show a description in the shared
 * tooltip. Dispose detaches every handler the constructor attached.
 */
using System;
using Loto.Models;

namespace Loto
{
    public class ThemeSelectState : MenuState<ThemeSelectFrameView>
    {
        private Tooltip tooltip;

        public ThemeSelectState(ThemeSelectFrameView frame, Tooltip tooltip)
        {
            SpecialFrame = frame;

            frame.OnDailyBonusPressed += Frame_OnDailyBonusPressed;
            frame.OnMultiPlayerPressed += Frame_OnMultiPlayerPressed;
            frame.OnSinglePlayerPressed += Frame_OnSinglePlayerPressed;
            frame.OnRewardedPressed += Frame_OnRewardedPressed;

            Model.Authorization.Billing.OnInfoUpdate += Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling += Model_Authorization_Billing_OnInfoUpdate;

            SpecialFrame.SetBonusActive(Model.Authorization.Billing.LastResponse.daily_bonus);
            
            this.tooltip = tooltip;
            // The collections view is initialized before its OnItemClick is subscribed below.
            frame.InitCollectionsView();
            frame.CollectionsView.OnItemClick += Frame_CollectionsView_OnItemClick;
            frame.OnCollectionPressed += Frame_OnCollectionPressed;
        }

        public static string StateName
        {
            get { return "ThemeSelectState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        public event Action OnMultiplayerStart;

        private void Frame_OnCollectionPressed()
        {
            // The frame's SelectedFrame value is stored as the current theme before moving to
            // CollectionsState.
            Model.Game.CurrentTheme = SpecialFrame.SelectedFrame;
            GoToState(CollectionsState.StateName);
        }

        public override void Dispose()
        {
            base.Dispose();

            SpecialFrame.OnDailyBonusPressed -= Frame_OnDailyBonusPressed;
            SpecialFrame.OnMultiPlayerPressed -= Frame_OnMultiPlayerPressed;
            SpecialFrame.OnSinglePlayerPressed -= Frame_OnSinglePlayerPressed;
            SpecialFrame.OnRewardedPressed -= Frame_OnRewardedPressed;

            Model.Authorization.Billing.OnInfoUpdate -= Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling -= Model_Authorization_Billing_OnInfoUpdate;

            SpecialFrame.CollectionsView.OnItemClick -= Frame_CollectionsView_OnItemClick;
            SpecialFrame.OnCollectionPressed -= Frame_OnCollectionPressed;
        }

        private void Frame_CollectionsView_OnItemClick(int collection, int item)
        {
            tooltip.Show(CollectionsModel.GetDescription(collection, item));
        }

        private void Model_Authorization_Billing_OnInfoUpdate(Protocols.AuthenticationProtocol.Response user)
        {
            SpecialFrame.SetBonusActive(user.daily_bonus);
        }

        /// <summary>
        /// The rewarded button leads to the tabbed store.
        /// </summary>
        private void Frame_OnRewardedPressed()
        {
            GoToState(TabbedStoreState.StateName);
        }

        private void Frame_OnSinglePlayerPressed(int theme)
        {
            Model.Game.CurrentTheme = theme;
            GoToState(SinglePlayerSettingsState.StateName);
        }

        /// <summary>
        /// Unlike single player, multiplayer does not call GoToState; it raises OnMultiplayerStart
        /// and leaves the transition to its subscriber.
        /// </summary>
        private void Frame_OnMultiPlayerPressed(int theme)
        {
            Model.Game.CurrentTheme = theme;
            OnMultiplayerStart.SafeInvoke();
        }

        private void Frame_OnDailyBonusPressed()
        {
            GoToState(DailyBonusState.StateName);
        }
    }
}
