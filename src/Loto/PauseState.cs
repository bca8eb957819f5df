/*
 * Pause menu state that relays the view's continue and restart presses as its own events. Init
 * must run, either through the three-argument constructor or directly, before presses are relayed;
 * the parameterless constructor leaves the view unbound.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class PauseState : GameMenuState<PauseMenuView>
    {
        
        public static string StateName
        {
            get { return "PauseState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }
        
        public event Action OnContinuePressed;
        public event Action OnRestartPressed;

        public PauseState(){}
        public PauseState(PauseMenuView pauseMenu, Action<GameObject, Action> slideDownAction, Action<GameObject> slideUpAction)
        {
            Init(pauseMenu, slideDownAction, slideUpAction);
        }
        
        /// <summary>
        /// Handlers are added on every call, so calling Init twice with the same view raises each
        /// event twice per press.
        /// </summary>
        public override void Init(PauseMenuView menu, Action<GameObject, Action> slideDownAction, Action<GameObject> slideUpAction)
        {
            base.Init(menu, slideDownAction, slideUpAction);
            
            menu.OnContinuePressed += PauseMenu_OnContinuePressed;
            menu.OnRestartPressed += PauseMenu_OnRestartPressed;
            
        }

        private void PauseMenu_OnRestartPressed()
        {
            if (OnRestartPressed != null)
                OnRestartPressed();
        }

        private void PauseMenu_OnContinuePressed()
        {
            if (OnContinuePressed != null)
                OnContinuePressed();
        }
    }
}
