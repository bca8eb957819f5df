/*
 * Shows the leaderboard from billing responses. The constructor subscribes and then requests the
 * board. Each VK login or logout requests it again, and every success response replaces the
 * frame's contents. Entering the state does not refetch. Dispose detaches all three handlers.
 */
using Loto.Protocols;

namespace Loto
{
    public class LeaderboardState : MenuState<LeaderboardFrameView>
    {
        public static string StateName { get { return "LeaderboardState"; } }
        public override string Name { get { return StateName; } }

        public LeaderboardState(LeaderboardFrameView frame)
        {
            this.SpecialFrame = frame;
            // The success handler is attached before GetLeaderboard below, so a response that
            // arrives right away is not lost.
            Model.Authorization.Billing.OnLeaderboardSuccess += Model_Authorization_Billing_OnLeaderboardSuccess;
            Model.Authorization.VK.OnLoggedVK += Model_Authorization_VK_OnLoggedVK;
            Model.Authorization.VK.OnLoggedOutVK += Model_Authorization_VK_OnLoggedOutVK;
            Model.Authorization.Billing.GetLeaderboard();
        }

        void Model_Authorization_VK_OnLoggedOutVK()
        {
            // Login changes trigger a fresh request, and the result arrives through
            // OnLeaderboardSuccess.
            Model.Authorization.Billing.GetLeaderboard();
        }

        void Model_Authorization_VK_OnLoggedVK(string user_id)
        {
            Model.Authorization.Billing.GetLeaderboard();
        }

        public override void Dispose()
        {
            base.Dispose();
            Model.Authorization.Billing.OnLeaderboardSuccess -= Model_Authorization_Billing_OnLeaderboardSuccess;
            Model.Authorization.VK.OnLoggedVK -= Model_Authorization_VK_OnLoggedVK;
            Model.Authorization.VK.OnLoggedOutVK -= Model_Authorization_VK_OnLoggedOutVK;
        }

        public override void OnEnter(State oldState)
        {
            // Only the base behaviour runs here, so the frame shows the last board received.
            base.OnEnter(oldState);
        }

        void Model_Authorization_Billing_OnLeaderboardSuccess(LeaderboardProtocol.Response result)
        {
            SpecialFrame.InitLeaderboard(result);
        }
    }
}
