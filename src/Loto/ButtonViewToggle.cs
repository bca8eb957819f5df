/*
 * An on/off button. Each release flips its bool payload before the action runs, so the action gets
 * the new value. Two optional sprite renderers show the current state.
 */
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class ButtonViewToggle : ButtonViewData<bool>
    {
        [SerializeField]
        private SpriteRenderer onRenderer;
        [SerializeField]
        private SpriteRenderer offRenderer;

        protected override void Initialization()
        {
            base.Initialization();
            CallbackData = false;
            updateRenderers();
        }

        public virtual void Initialization(System.Action<bool> callback, bool data)
        {
            // That call resets the payload to false and redraws. The given state then replaces it,
            // and the renderers are redrawn again.
            Initialization(callback);
            CallbackData = data;
            updateRenderers();
        }

        protected override void onUp(Vector2 pos)
        {
            base.onUp(pos);
            // The flip happens here, before the base release path calls CallCallback, so a button
            // that was off hands true to its action.
            CallbackData = !CallbackData;
            updateRenderers();
        }

        void updateRenderers()
        {
            // Either renderer may be left unassigned; only the assigned ones are switched.
            if (onRenderer != null)
            {
                onRenderer.enabled = CallbackData;
            }

            if (offRenderer != null)
            {
                offRenderer.enabled = !CallbackData;
            }
        }

        /// <summary>
        /// Do not call callback
        /// </summary>
        /// <param name="value"></param>
        public void SetToggle(bool value)
        {
            // Lets code match the visual to an outside state; the next release flips from this
            // value.
            CallbackData = value;
            updateRenderers();
        }
    }
}
