/*
 * Keeps the daily bonus frame in step with the last billing response and runs the take-bonus
 * request. A click sets disableUpdate and asks billing for the bonus. While the flag is set, every
 * info refresh is ignored, including UpdateInfo. On success, the menu is unblocked and the flag is
 * cleared only inside the notification callback, which then refreshes the frame. On error, the
 * flag is cleared at once, daily_bonus is forced false and the frame is redrawn. menu.Blocked
 * follows daily_bonus on entry and on error.
 */
using Framework;
using Loto.Models;
using Loto.Protocols;

namespace Loto
{
    public class DailyBonusState : MenuState<DailyBonusFrameView>
    {
        public static string StateName { get { return "DailyBonusState"; } }
        public override string Name { get { return StateName; } }

        /// <summary>
        /// When true, Model_Authorization_Billing_OnInfoUpdate returns without touching the frame.
        /// </summary>
        bool disableUpdate = false;

        MenuController menu;

        public DailyBonusState(DailyBonusFrameView frame, MenuController menu)
        {
            this.SpecialFrame = frame;
            this.menu = menu;
            frame.OnTakeBonusClicked += Frame_OnTakeBonusClicked;

            // Draws the frame from the current response before subscribing. The handler reads
            // fields of LastResponse, so LastResponse must already be set when the state is built.
            Model_Authorization_Billing_OnInfoUpdate(Model.Authorization.Billing.LastResponse);
            Model.Authorization.Billing.OnInfoUpdate += Model_Authorization_Billing_OnInfoUpdate;
            // A logged billing event is handled the same way as an info update.
            Model.Authorization.Billing.OnLoggedBilling += Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnDailyBonusSuccess += Model_Authorization_Billing_OnDailyBonusSuccess;
            Model.Authorization.Billing.OnDailyBonusError += Model_Authorization_Billing_OnDailyBonusError;
        }

        public void UpdateInfo()
        {
            Model_Authorization_Billing_OnInfoUpdate(Model.Authorization.Billing.LastResponse);
        }

        public override void Dispose()
        {
            base.Dispose();
            SpecialFrame.OnTakeBonusClicked -= Frame_OnTakeBonusClicked;
            Model.Authorization.Billing.OnInfoUpdate -= Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling -= Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnDailyBonusSuccess -= Model_Authorization_Billing_OnDailyBonusSuccess;
            Model.Authorization.Billing.OnDailyBonusError -= Model_Authorization_Billing_OnDailyBonusError;
        }

        void Model_Authorization_Billing_OnDailyBonusSuccess(DailyBonusProtocol.Response result)
        {
            menu.Blocked = false;
            // With reward 100 and reward_2 5 this gives "+100 " plus the silver text, a newline,
            // then "+5 " plus the gold text.
            ShowNotification(string.Format("+{0} {1}\n+{2} {3}", result.reward, TextManager.GetString("*silver coins"), result.reward_2, TextManager.GetString("*gold coins")), NotificationType.Ok, () =>
            {
                // Updates stay suppressed until this callback runs, so the frame is redrawn only
                // after the notification's callback fires.
                disableUpdate = false;
                UpdateInfo();
            });
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.DailyBonus);
        }

        void Model_Authorization_Billing_OnInfoUpdate(AuthenticationProtocol.Response user)
        {
            if (disableUpdate) return;
            SpecialFrame.SetDay(user.daily_bonus_level, user.daily_bonus);
            // The back button is hidden while daily_bonus is true, the same flag that blocks the
            // menu on entry.
            SpecialFrame.BackButton.gameObject.SetActive(!user.daily_bonus);
            SpecialFrame.UpdateAll(
                user.daily_bonus_level,
                Model.Collections.GetCollectionsBonus(Data.DailyBonus.collectionsBonusSilver),
                Model.Collections.GetCollectionsBonus(Data.DailyBonus.collectionsBonusGold));
        }

        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);
            Model_Authorization_Billing_OnInfoUpdate(Model.Authorization.Billing.LastResponse);
            menu.Blocked = Model.Authorization.Billing.LastResponse.daily_bonus;
        }

        void Frame_OnTakeBonusClicked()
        {
            // The flag is set before the request so billing updates that arrive while it is
            // pending do not redraw the frame.
            disableUpdate = true;
            Model.Authorization.Billing.GetDailyBonus();
        }

        void Model_Authorization_Billing_OnDailyBonusError(string result)
        {
            disableUpdate = false;
            // Forcing the flag false in the shared response lets the redraw show the back button
            // and unblocks the menu on the next line.
            Model.Authorization.Billing.LastResponse.daily_bonus = false;
            UpdateInfo();
            menu.Blocked = Model.Authorization.Billing.LastResponse.daily_bonus;
        }
    }
}
