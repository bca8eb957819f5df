/*
 * Menu state that re-raises the frame's play press as OnStartSingleGame, carrying the chosen
 * GameSettings. It does not switch states itself; whoever subscribes to OnStartSingleGame decides
 * how the game starts.
 */
using System;

namespace Loto
{
    public class SinglePlayerSettingsState : MenuState<SinglePlayerSettingsFrameView>
    {
        public SinglePlayerSettingsState(SinglePlayerSettingsFrameView frame)
        {
            SpecialFrame = frame;

            frame.OnPlayPressed += callOnStartSingleGame;
        }

        public static string StateName
        {
            get { return "SinglePlayerSettingsState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        public event Action<Models.GameSettings> OnStartSingleGame;
        private void callOnStartSingleGame(Models.GameSettings settings)
        {
            OnStartSingleGame.SafeInvoke(settings);
        }
    }
}
