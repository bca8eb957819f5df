/*
 * Room menu with a ready button and an exit button. The ready button shows only while the player
 * is not ready, HideButtons hides the exit button, and Escape acts as cancel or exit. Every state
 * change goes through updateButtons, which re-applies the exit wiring, sprite and text.
 */
using UnityEngine;
using System;

namespace Loto
{
    public class GameRoomMenuView : GameMenuView
    {
        public LoadingRotationView LoadingView;
        public PlayersListView PlayersList;

        [SerializeField]
        private ButtonView readyButton;

        [SerializeField]
        private SpriteRenderer cancelButtonRenderer;
        [SerializeField]
        private Sprite exitSprite;
        [SerializeField]
        private Sprite cancelSprite;

        [SerializeField]
        private TextMesh cancelText;

        private bool hidingButtons = false;
        /// <summary>
        /// Starts ready, so the ready button stays hidden until SetReadyMode(false).
        /// </summary>
        private bool ready = true;


        public event Action OnReadyPressed;
        public event Action OnCancelPressed;


        protected override void Init()
        {
            // The base wires the exit button first; updateButtons then sets the initial
            // visibility.
            base.Init();
            
            this.readyButton.Initialization(this.callOnReadyPressed);
            if (this.cancelText != null)
            {
                this.cancelText.text = TextManager.GetString("*Exit");
            }
            this.updateButtons();
        }

        public void HideButtons(bool hide)
        {
            this.hidingButtons = hide;
            this.updateButtons();
        }

        public bool HidingButtons
        {
            get
            {
                return this.hidingButtons;
            }
        }

        public bool Ready
        {
            get
            {
                return this.ready;
            }
        }

        public void SetReadyMode(bool ready)
        {
            this.ready = ready;
            this.updateButtons();
        }

        private void updateButtons()
        {
            this.readyButton.gameObject.SetActive(!this.ready);
            // The button is re-wired and given the exit sprite and text on every update, so it
            // always raises OnExitPressed.
            this.exitButton.Initialization(this.CallOnExitPressed);
            this.cancelButtonRenderer.sprite = this.exitSprite;
            if (this.cancelText != null)
            {
                this.cancelText.text = TextManager.GetString("*Exit");
            }
            this.exitButton.gameObject.SetActive(!this.hidingButtons);
        }

        private void callOnReadyPressed()
        {
            this.OnReadyPressed.SafeInvoke();
        }

        private void callOnCancelPressed()
        {
            this.OnCancelPressed.SafeInvoke();
        }

        private void Update()
        {
            // Escape is ignored while the menu is inactive or its buttons are hidden.
            if (
                this.gameObject.activeInHierarchy &&
                Input.GetKeyDown(KeyCode.Escape) &&
                !this.HidingButtons
                )
            {
                // A ready player gets OnCancelPressed; a player not yet ready gets OnExitPressed.
                if (this.Ready)
                {
                    this.OnCancelPressed.SafeInvoke();

                }
                else
                {
                    this.CallOnExitPressed();
                }
            }
        }

        public void UpdateView()
        {
            // Public entry point for re-applying the button state.
            this.updateButtons();
        }

    }
}
