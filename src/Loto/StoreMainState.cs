/*
 * Store landing state whose gold and silver buttons both request TabbedStoreState. When a tabbed
 * frame is passed in, the same buttons also switch that frame to the matching tab.
 * disposeReferences remembers how to detach those extra handlers, and Dispose calls it only if it
 * was set.
 */
using System;

namespace Loto
{
    public class StoreMainState : StoreState<StoreMainFrameView>
    {
        private Action disposeReferences;

        public StoreMainState(
            StoreMainFrameView frame,
            TabbedStoreFrameView tabbedFrame = null
        )
        {
            // Must run first: it assigns SpecialFrame, which the subscriptions below use.
            initRestorePurchasesEvent(frame);

            if (tabbedFrame != null)
            {
                // Attached before this state's own handlers, so the tab is switched before the
                // transition is requested.
                frame.OnGoldButtonPressed += tabbedFrame.ShowGold;
                frame.OnSilverButtonPressed += tabbedFrame.ShowSilver;

                disposeReferences = () =>
                {
                    frame.OnGoldButtonPressed -= tabbedFrame.ShowGold;
                    frame.OnSilverButtonPressed -= tabbedFrame.ShowSilver;
                };
            }

            SpecialFrame.OnGoldButtonPressed += Frame_OnGoldButtonPressed;
            SpecialFrame.OnSilverButtonPressed += Frame_OnSilverButtonPressed;
        }

        public static string StateName
        {
            get { return "StoreMainState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        private void Frame_OnSilverButtonPressed()
        {
            GoToState(TabbedStoreState.StateName);
        }

        private void Frame_OnGoldButtonPressed()
        {
            GoToState(TabbedStoreState.StateName);
        }

        public override void Dispose()
        {
            base.Dispose();

            SpecialFrame.OnGoldButtonPressed -= Frame_OnGoldButtonPressed;
            SpecialFrame.OnSilverButtonPressed -= Frame_OnSilverButtonPressed;

            if (disposeReferences != null)
                disposeReferences.Invoke();
        }
    }
}
