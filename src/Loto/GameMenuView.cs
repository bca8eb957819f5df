/*
 * Base for menu views: Awake runs the virtual Init, which wires the optional exit button to raise
 * OnExitPressed. Subclasses override Init and call base to keep that wiring.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class GameMenuView : MonoBehaviour
	{
        [SerializeField]
        protected ButtonView exitButton;
        public event Action OnExitPressed;


        protected virtual void Init()
        {
            if (this.exitButton != null)
            {
                this.exitButton.Initialization(this.CallOnExitPressed);
            }
        }

        private void Awake()
        {
            this.Init();
        }

        protected void CallOnExitPressed()
        {
            this.OnExitPressed.SafeInvoke();
        }

        public virtual void ShowExitButton(bool show)
        {
            // Unlike Init, this expects exitButton to be assigned.
            this.exitButton.gameObject.SetActive(show);
        }
    }
}
