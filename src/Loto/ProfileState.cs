/*
 * Shows the player's profile and routes its buttons to other menu states. The constructor fills
 * the frame once from the saved billing response, then keeps it current by handling both
 * info-update and login events with the same method; Dispose removes those two model
 * subscriptions. The avatar is requested again only when the response's avatar string changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Loto
{
    public class ProfileState : MenuState<ProfileFrameView>
    {
        private string lastAvatar;

        public ProfileState(ProfileFrameView frame)
        {
            SpecialFrame = frame;
            // Recorded before the direct handler call below, so that call does not request the
            // avatar a second time.
            lastAvatar = Model.Authorization.Billing.LastResponse.avatar;
            Model.Authorization.Billing.GetAvatar(updatePicture);

            Model_Authorization_Billing_OnInfoUpdate(Model.Authorization.Billing.LastResponse);

            Model.Authorization.Billing.OnInfoUpdate += Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling += Model_Authorization_Billing_OnInfoUpdate;

            SpecialFrame.OnAccountPressed += SpecialFrame_OnAccountPressed;
            SpecialFrame.OnDailyBonusPressed += SpecialFrame_OnDailyBonusPressed;
            SpecialFrame.OnFriendsPressed += SpecialFrame_OnFriendsPressed;
            SpecialFrame.OnStatisticsPressed += SpecialFrame_OnStatisticsPressed;
            SpecialFrame.OnStorePressed += SpecialFrame_OnStorePressed;
        }

        public static string StateName
        {
            get { return "ProfileState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        /// <summary>
        /// Each button handler only requests a transition by state name; the switch itself happens
        /// wherever OnGoToState is handled.
        /// </summary>
        private void SpecialFrame_OnStorePressed()
        {
            GoToState(TabbedStoreState.StateName);
        }

        private void SpecialFrame_OnStatisticsPressed()
        {
            GoToState(StatisticsState.StateName);
        }

        private void SpecialFrame_OnFriendsPressed()
        {
            GoToState(FriendsState.StateName);
        }

        private void SpecialFrame_OnDailyBonusPressed()
        {
            GoToState(DailyBonusState.StateName);
        }

        private void SpecialFrame_OnAccountPressed()
        {
            GoToState(AuthorizationState.StateName);
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.Authorization.Billing.OnInfoUpdate -= Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling -= Model_Authorization_Billing_OnInfoUpdate;
        }

        /// <summary>
        /// SetValues shows exp minus exps[0]; for example exp 150 with exps[0] 100 displays 50, so
        /// exps needs at least one entry.
        /// </summary>
        private void Model_Authorization_Billing_OnInfoUpdate(Protocols.AuthenticationProtocol.Response user)
        {
            if (user.avatar != lastAvatar)
            {
                lastAvatar = user.avatar;
                Model.Authorization.Billing.GetAvatar(updatePicture);
            }

            SpecialFrame.SetValues(
                user.lvl,
                user.exp - user.exps[0],
                user.balance,
                user.second_balance,
                user.username);
        }

        private void updatePicture(Sprite pic)
        {
            SpecialFrame.ProfilePicture = pic;
        }
    }
}
