/*
 * Shared base for store states that re-raises the frame's restore-purchases press as
 * OnRestorePurchases.
 */
using System;

namespace Loto
{
    public abstract class StoreState<T> : MenuState<T> where T : StoreFrameView
    {
        public event Action OnRestorePurchases;

        protected StoreState()
        {
        }

        /// <summary>
        /// Subclasses call this in their constructor; it is where SpecialFrame gets assigned, and
        /// Dispose relies on it having run.
        /// </summary>
        protected void initRestorePurchasesEvent(T frame)
        {
            SpecialFrame = frame;
            SpecialFrame.OnRestorePurchasesPressed += SpecialFrame_OnRestorePurchasesPressed;
        }

        private void SpecialFrame_OnRestorePurchasesPressed()
        {
            OnRestorePurchases.SafeInvoke();
        }

        public override void Dispose()
        {
            base.Dispose();

            SpecialFrame.OnRestorePurchasesPressed -= SpecialFrame_OnRestorePurchasesPressed;
        }
    }
}
