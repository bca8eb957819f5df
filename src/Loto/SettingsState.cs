/*
 * Menu state for settings whose only logic copies the frame's big-tickets toggle into
 * Model.Game.UseBigTickets. The handler is attached in the constructor and detached in Dispose,
 * after the base cleanup.
 */
namespace Loto
{
    public class SettingsState : MenuState<SettingsFrameView>
    {
        public SettingsState(SettingsFrameView frame)
        {
            SpecialFrame = frame;

            frame.OnBigTicketsToggle += Frame_OnBigTicketsToggle;
        }

        public static string StateName
        {
            get { return "SettingsState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        public override void Dispose()
        {
            base.Dispose();

            SpecialFrame.OnBigTicketsToggle -= Frame_OnBigTicketsToggle;
        }

        private void Frame_OnBigTicketsToggle(bool obj)
        {
            Model.Game.UseBigTickets = obj;
        }
    }
}
