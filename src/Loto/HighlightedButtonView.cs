/*
 * Wraps a ButtonView's action so that each release first moves the shared border to this button
 * and then runs the original action. With AutoUpdateCallback set, Update re-wraps the button
 * whenever its action has been replaced from elsewhere.
 */
using UnityEngine;

namespace Loto
{
    public class HighlightedButtonView : MonoBehaviour
    {
        System.Action initialCallback;

        public ButtonView Button;
        public bool AutoUpdateCallback;

        public HighlightBorder Border;
        public Rect BorderRect;

        public void Initialization(System.Action callback)
        {
            initialCallback = callback;
            // The button is given the wrapper, and the caller's action is kept in initialCallback.
            Button.Initialization(callCallback);
        }

        public void UpdateCallback()
        {
            if (Button == null)
            {
                return;
            }

            // Delegate equality compares target and method, so this is false only when the wrapper
            // is already installed. Any other action, including null, becomes the new original.
            if (Button.Callback != callCallback)
                initialCallback = Button.Callback;
            Button.Initialization(callCallback);
        }

        void callCallback()
        {
            Highlight();

            if (initialCallback != null)
            {
                initialCallback();
            }
        }

        void Update()
        {
            if (AutoUpdateCallback)
            {
                if (Button != null)
                {
                    // While initialCallback is null, this condition holds every frame, and each
                    // UpdateCallback re-runs the button's Initialization, which resets its press
                    // state.
                    if (initialCallback == null || Button.Callback != callCallback)
                    {
                        UpdateCallback();
                    }
                }
            }
        }

        /// <summary>
        /// By default the move takes 0.2 with easeOutCubic; Border must be assigned.
        /// </summary>
        public void Highlight(float time = 0.2f, iTween.EaseType easing = iTween.EaseType.easeOutCubic)
        {
            Border.Move(this, time, easing);
        }
    }
}
