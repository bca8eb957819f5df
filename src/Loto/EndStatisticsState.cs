/*
 * Shows the end-of-game statistics menu and forwards its restart request as OnRestartPressed. On
 * entry it shows the current score, updates the stored statistics, and turns the pause button into
 * an exit button. All buttons stay hidden until the ad delays have passed. The parameterless
 * constructor needs a later Init call before the state is used.
 */
using UnityEngine;

namespace Loto
{
    public class EndStatisticsState : GameMenuState<StatisticsMenuView>
    {
        public event System.Action OnRestartPressed;

        private ButtonViewLabel pauseButton;

        public static string StateName { get { return "StatisticsState"; } }

        public override string Name { get { return StateName; } }

        public EndStatisticsState()
        {}

        public EndStatisticsState(StatisticsMenuView menu, System.Action<GameObject, System.Action> slideDownAction,
           System.Action<GameObject> slideUpAction, ButtonViewLabel pauseButton)
        {
            Init(menu, slideDownAction, slideUpAction, pauseButton);
        }

        public void Init(StatisticsMenuView menu, System.Action<GameObject, System.Action> slideDownAction,
           System.Action<GameObject> slideUpAction, ButtonViewLabel pauseButton)
        {
            base.Init(menu, slideDownAction, slideUpAction);

            this.pauseButton = pauseButton;

            // Each Init call adds another handler, so calling Init twice would raise
            // OnRestartPressed twice per press.
            menu.OnRestartPressed += Menu_OnRestartPressed;
        }



        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);

            pauseButton.Button.Initialization(callOnExitPressed);
            pauseButton.TextMesh.text = TextManager.GetString("*Exit");

            menu.ShowStatistics(Model.Game.CurrentScore);
            Model.Game.UpdateStatistics();

            showButtons(false);

            // The wait is AdDelay plus AfterAdDelay seconds and runs on the menu object, so it
            // stops if that object is deactivated first, leaving the buttons hidden.
            menu.StartCoroutine(Utility.Coroutines.WaitAndDo(GameController.AdDelay + GameController.AfterAdDelay, () => { showButtons(true); }));
        }

        void showButtons(bool enabled)
        {
            pauseButton.gameObject.SetActive(enabled);
            menu.ChangeButtonsEnabled(enabled);
        }

        void Menu_OnRestartPressed()
        {
            OnRestartPressed.SafeInvoke();
        }
    }

}
