/*
 * Tabbed store state that opens on the silver tab and forwards the frame's gold and silver
 * purchase presses, with their int argument unchanged, as OnBuyGold and OnBuySilver. It only
 * relays these presses; buying happens in whatever subscribes.
 */
using System;

namespace Loto
{
    public class TabbedStoreState : StoreState<TabbedStoreFrameView>
    {
        public TabbedStoreState(TabbedStoreFrameView frame)
        {
            initRestorePurchasesEvent(frame);

            // The silver tab is shown each time an instance is built, whatever tab was open
            // before.
            frame.ShowSilver();

            frame.OnGoldButtonPressed += Frame_OnGoldButtonPressed;
            frame.OnSilverButtonPressed += Frame_OnSilverButtonPressed;
        }

        public static string StateName
        {
            get { return "TabbedStoreState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        public event Action<int> OnBuySilver;

        public event Action<int> OnBuyGold;

        public override void Dispose()
        {
            base.Dispose();

            SpecialFrame.OnGoldButtonPressed -= Frame_OnGoldButtonPressed;
            SpecialFrame.OnSilverButtonPressed -= Frame_OnSilverButtonPressed;
        }

        private void Frame_OnSilverButtonPressed(int obj)
        {
            OnBuySilver.SafeInvoke(obj);
        }

        private void Frame_OnGoldButtonPressed(int obj)
        {
            OnBuyGold.SafeInvoke(obj);
        }
    }
}
