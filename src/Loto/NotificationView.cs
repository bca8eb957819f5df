/*
 * Shows a message with no buttons, one OK button, or OK and Cancel, and runs the stored callback
 * when a button is pressed. Every Show overload ends in the six-argument one. That overload
 * cancels any pending delayed mode switch, activates the object, sets the texts and button
 * visibility, and replaces both callbacks. Pressing a button hides the view before running its
 * callback. Hide also cancels the delayed switch, so a switch started for one message never alters
 * a later one.
 */
using UnityEngine;

namespace Loto
{
    /// <summary>
    /// Класс Вьюхи нотификации
    /// </summary>
    public class NotificationView : MonoBehaviour
    {
        #region Режим "Ок"

        /// <summary>
        /// Кнопка "Ок"
        /// </summary>
        public ButtonView buttonOk;
        
        /// <summary>
        /// Текст у кнопки "Ок"
        /// </summary>
        public TextMesh OkText;
        #endregion
        #region Режим "Ок/Отмена"
        
        /// <summary>
        /// Кнопка "Да"
        /// </summary>
        public ButtonView buttonOkTwo;
        /// <summary>
        /// Текст у кнопки "Да"
        /// </summary>
        public TextMesh OkTwoText;

        /// <summary>
        /// Кнопка "Отмена"
        /// </summary>
        public ButtonView buttonCancel;

        /// <summary>
        /// Текст у кнопки "Отмена"
        /// </summary>
        public TextMesh CancelText;

        #endregion

        #region Режим сообщения

        /// <summary>
        /// Текст сообщения
        /// </summary>
        public TextMesh notifyText;
        #endregion Режим сообщения



        
        /// <summary>
        /// Действия по нажатии кнопки "Да"
        /// </summary>
        private System.Action callback;

        /// <summary>
        /// Действия по нажатии кнопки "Отмена"
        /// </summary>
        private System.Action cancelCallback;

        /// <summary>
        /// Ожидающая корутина
        /// </summary>
        private Coroutine waitCoroutine;
        

        /// <summary>
        /// Hides the view and hands the handlers to its buttons as soon as the component loads.
        /// </summary>
        private void Awake()
        {
            Initialization();
        }

        /// <summary>
        /// Each button is optional; a missing one is skipped. Calling this again hides the view and
        /// passes the handlers to the buttons again.
        /// </summary>
        public void Initialization()
        {
            Hide();
            if (buttonOk != null)
            {
                buttonOk.Initialization(OnButtonClick);
            }

            if (buttonOkTwo != null)
            {
                buttonOkTwo.Initialization(OnButtonOkTwo);
            }
            
            if (buttonCancel != null)
            {
                buttonCancel.Initialization(OnButtonCancel);
            }
        }

        /// <summary>
        /// Отображается ли вьюха на сцене
        /// </summary>
        /// <returns></returns>
        public bool IsShowing()
        {
            // Reports activeInHierarchy, so it is false while any parent is inactive, even after
            // Show.
            return gameObject.activeInHierarchy;
        }
        
        /// <summary>
        /// Отображает вьюху с определённым текстом
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <param name="type">Тип режима отображения вьюхи(без кнопок/с кнопками "Да" и "Отмена" /одна кнопка "Ок")</param>
        public void Show(string message, NotificationType type)
        {
            Show(message, type, null, null);
        }

        public void Show(string message, NotificationType type, System.Action callback)
        {
            Show(message, type, callback, null);
        }

        public void Show(string message, NotificationType type, System.Action callback, System.Action cancelCallback, string okText)
        {
            Show(message, type, callback, cancelCallback, okText, null);
        }

        public void Show(string message, NotificationType type, System.Action callback, System.Action cancelCallback)
        {
            // Button labels default to the localized *Ok and *Cancel strings.
            Show(message, type, callback, cancelCallback, TextManager.GetString("*Ok"), TextManager.GetString("*Cancel"));
        }

        /// <summary>
        /// Отображает вьюху с определённым текстом
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <param name="type">Тип режима отображения вьюхи(без кнопок/с кнопками "Да" и "Отмена" /одна кнопка "Ок")</param>
        /// <param name="callback">Действие при нажатии на кнопку "Да"</param>
        /// <param name="cancelCallback">Действие при нажатии на кнопку "Нет"</param>
        public void Show(string message, NotificationType type, System.Action callback, System.Action cancelCallback, string okText, string cancelText)
        {
            // Without this, a delayed type change from an earlier Show could later switch the
            // buttons of this new message.
            stopWaiting();

            gameObject.SetActive(true);
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }

            notifyText.text = message;
            updateType(type);

            if (OkText != null)
            {
                // A null label falls back to the localized default string.
                OkText.text = okText ?? TextManager.GetString("*Ok");
            }

            if (OkTwoText != null)
            {
                // The single OK button and the OK of the OK/Cancel pair share the same label.
                OkTwoText.text = okText ?? TextManager.GetString("*Ok");
            }

            if (CancelText != null)
            {
                CancelText.text = cancelText ?? TextManager.GetString("*Cancel");
            }

            // Both callbacks are overwritten on every Show, so passing null clears an action left
            // from an earlier notification.
            this.callback = callback;
            this.cancelCallback = cancelCallback;
        }

        /// <summary>
        /// Отобразить вьюху с текстом через определённое время изменив режим отображения
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        /// <param name="delayTime">Время ожидания, перед изменением типа</param>
        /// <param name="typeAfterDelay">Тип на который меняем</param>
        /// <param name="callback"></param>
        /// <param name="cancelCallback"></param>
        public void Show(string message, NotificationType type, float delayTime, NotificationType typeAfterDelay, System.Action callback = null,
            System.Action cancelCallback = null)
        {
            // Show runs first because it stops any waiting coroutine; starting the wait before it
            // would cancel the new wait at once.
            Show(message, type, callback, cancelCallback);

            WaitAndChangeType(delayTime, typeAfterDelay);
        }

        /// <summary>
        /// Скрывает Вьюху с нотификацией
        /// </summary>
        public void Hide()
        {
            // Cancelling here keeps a pending mode switch from firing after the view is dismissed.
            stopWaiting();

            gameObject.SetActive(false);
        }


        private void OnButtonCancel()
        {
            // The view is hidden before the callback runs, so a callback that calls Show for a
            // follow-up notification is not hidden afterwards.
            Hide();
            if (cancelCallback != null)
            {
                cancelCallback();
            }
        }

        /// <summary>
        /// Действия при нажатии на кнопку "Ок"
        /// </summary>
        private void OnButtonClick()
        {
            Hide();
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Handler for OK in the OK/Cancel pair; it runs the same callback as the single OK button.
        /// </summary>
        private void OnButtonOkTwo()
        {
            Hide();
            if (callback != null)
            {
                callback();
            }
        }

        public void WaitAndChangeType(float time, NotificationType type)
        {
            stopWaiting();

            // Only one delayed switch exists at a time; an earlier one is stopped before the new
            // coroutine is stored.
            waitCoroutine = StartCoroutine(waitAndChangeType(time, type));
        }

        private void stopWaiting()
        {
            if (waitCoroutine != null)
            {
                StopCoroutine(waitCoroutine);

                waitCoroutine = null;
            }
        }

        /// <summary>
        /// Ok shows only buttonOk, OkCancel shows buttonOkTwo and buttonCancel, and any other type
        /// hides all three, leaving a message-only view.
        /// </summary>
        private void updateType(NotificationType type)
        {
            if (buttonOk != null)
            {
                buttonOk.gameObject.SetActive(type == NotificationType.Ok);
            }

            if (buttonOkTwo != null)
            {
                buttonOkTwo.gameObject.SetActive(type == NotificationType.OkCancel);
            }

            if (buttonCancel != null)
            {
                buttonCancel.gameObject.SetActive(type == NotificationType.OkCancel);
            }
        }

        private System.Collections.IEnumerator waitAndChangeType(float time, NotificationType type)
        {
            // WaitForSeconds uses scaled time, so a timeScale of zero holds the switch back until
            // time runs again.
            yield return new WaitForSeconds(time);
            updateType(type);
        }
    }
}
