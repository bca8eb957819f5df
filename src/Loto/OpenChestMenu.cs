/*
 * A dialog for one chest. Initialization shows it, sets up the chest visual and cost labels, and
 * starts in open/close mode. Open checks the balance against the cost and asks the model to open
 * the chest; on success the won item is shown and only Return is offered. Close either sends the
 * chest to the inventory, asking first when four or more chests are held, or closes at once for a
 * chest already there. The return and send paths end in removePendingAndClose.
 */
using UnityEngine;

namespace Loto
{
    public class OpenChestMenu : MonoBehaviour
    {
        public ChestOpening Chest;
        public ButtonView OpenButton;
        public ButtonView CloseButton;
        public ButtonView ReturnButton;
        public Utility.CollectionSpritesArray CollectionsSprites;
        public TextMesh OpenLabel;
        public TextMesh OpenText;

        public delegate void OnShowNotificationDelegate(string msg, NotificationType type, System.Action callback);
        public event OnShowNotificationDelegate OnShowNotification;
        public event System.Action OnClosed;

        private Models.Chest chest;

        /// <summary>
        /// True while Open and Close are offered, and false once the chest is opened and only
        /// Return is offered.
        /// </summary>
        bool openClose = true;

        public void Initialization(Models.Chest chest)
        {
            gameObject.SetActive(true);
            this.chest = chest;

            Chest.Init(chest.Type);

            OpenText.text = string.Format("{0} {1}", TextManager.GetString("*Now"), chest.Cost.ToString());
            OpenLabel.text = string.Format("{0} {1} {2}?", TextManager.GetString("*OpenChest?"), chest.Cost, TextManager.GetString("*chestCoins"));

            ChangeButtons();
        }

        protected void ShowNotification(string msg, NotificationType type, System.Action callback = null)
        {
            // With no subscribers, nothing is shown and the given callback is not run.
            OnShowNotification?.Invoke(msg, type, callback);
        }

        #region IO

        #region Buttons

        /// <summary>
        /// Hiding or restoring the buttons keeps the current mode; after a successful open,
        /// SetButtonsActive(true) shows only Return.
        /// </summary>
        void SetButtonsActive(bool active)
        {
            OpenButton.gameObject.SetActive(active && openClose);
            CloseButton.gameObject.SetActive(active && openClose);
            ReturnButton.gameObject.SetActive(active && !openClose);
        }

        void ChangeButtons(bool OpenClose = true)
        {
            openClose = OpenClose;
            OpenButton.gameObject.SetActive(OpenClose);
            CloseButton.gameObject.SetActive(OpenClose);
            ReturnButton.gameObject.SetActive(!OpenClose);
        }

        #endregion

        #region Chest

        void tryOpenChest()
        {
            // The check uses the balance held in the last billing response.
            if (Model.Authorization.Billing.LastResponse.balance < chest.Cost)
            {
                ShowNotification(TextManager.GetString("*UnableToOpenChestInsufficientMoney"), NotificationType.Ok);
                return;
            }

            // The buttons stay hidden until the open request's success or failure handler shows
            // them again.
            SetButtonsActive(false);

            // Success goes to openedChest. Failure goes to errorOpening, where true selects the
            // timeout message.
            Model.Chests.OpenChest(chest, openedChest, errorOpening, 5f);
        }

        void openedChest(int collection, int item)
        {
            // Collection and item are indices into CollectionsSprites, so both must be in range
            // for the configured sprite lists.
            Chest.Open(CollectionsSprites.CollectionsSprites[collection].sprites[item]);

            // Switching modes also makes the buttons visible again after SetButtonsActive(false)
            // hid them.
            ChangeButtons(false);
        }

        void errorOpening(bool timeout)
        {
            SetButtonsActive(true);

            if (timeout)
            {
                ShowNotification(TextManager.GetString("*UnableToOpenChestDueToTimeout"), NotificationType.Ok);
            }
            else
            {
                ShowNotification(TextManager.GetString("*UnableToOpenChest"), NotificationType.Ok);
            }
        }

        void trySendChestToInventory()
        {
            SetButtonsActive(false);

            Model.Chests.SendChestToInventory(chest, successfulySent, errorWhileSending, 5f);
        }

        void successfulySent()
        {
            SetButtonsActive(true);

            removePendingAndClose();
        }

        void errorWhileSending(bool timeout)
        {
            SetButtonsActive(true);

            if (timeout)
            {
                // After a timeout the player is asked to confirm, with removePendingAndClose
                // passed as the notification's callback; any other failure closes at once.
                ShowNotification(TextManager.GetString("*UnableToConnect.YouWillBePromptedAgain.Quit?"), NotificationType.OkCancel, removePendingAndClose);
            }
            else
            {
                removePendingAndClose();
            }
        }

        #endregion

        #endregion

        #region Callbacks

        #region Buttons

        void openChest()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);

            tryOpenChest();
        }

        void onCloseButton()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);

            if (!chest.InInventory)
            {
                Model.Chests.UpdateChests();

                // The count is read right after UpdateChests. Four or more triggers a confirmation
                // whose callback runs the send.
                if (Model.Chests.Chests.Count >= 4)
                {
                    ShowNotification(TextManager.GetString("*NotEnoughSpaceInventory.ExitAnyway?"), NotificationType.OkCancel, trySendChestToInventory);
                }
                else
                {
                    trySendChestToInventory();
                }
            }
            else
            {
                // A chest already in the inventory needs no request, so the menu closes without
                // syncing.
                close();
            }
        }

        void onReturnButton()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);

            removePendingAndClose();
        }

        void removePendingAndClose()
        {
            // Only a chest not yet in the inventory is removed from the pending queue; Sync runs
            // either way.
            if (!chest.InInventory)
            {
                Model.Chests.DequeuePendingChest(chest.Id);
            }

            Model.Chests.Sync();

            close();
        }

        void close()
        {
            // The object is deactivated before OnClosed fires, so subscribers see the menu hidden.
            gameObject.SetActive(false);
            Chest.StopSparkles();
            OnClosed.SafeInvoke();
        }

        #endregion

        #endregion


        #region MonoBehaviour

        void Awake()
        {
            // The buttons are wired once here, so Initialization can be called again for other
            // chests without rewiring.
            OpenButton.Initialization(openChest);
            CloseButton.Initialization(onCloseButton);
            ReturnButton.Initialization(onReturnButton);
        }

        #endregion
    }
}
