/*
 * A menu state for the collections frame that turns frame clicks into actions. A chest click is
 * passed on through OnOpenChest, and an item click shows that item's description in the tooltip.
 * On entering, the state shows the collection for the current game theme. Handlers attached in the
 * constructor are detached in Dispose.
 */
using Loto.Models;
using UnityEngine;
using Loto.Data;

namespace Loto
{
    public class CollectionsState : MenuState<CollectionsFrameView>
    {
        public static string StateName { get { return "CollectionsState"; } }
        public override string Name { get { return StateName; } }

        public event System.Action<Chest> OnOpenChest;

        Tooltip tooltip;

        public CollectionsState(CollectionsFrameView frame, Tooltip tooltip)
        {
            this.SpecialFrame = frame;
            this.tooltip = tooltip;

			// These subscriptions are removed through SpecialFrame in Dispose, so SpecialFrame
			// must still hold this same frame then.
			frame.Collections.OnItemClick += Frame_Collections_OnItemClick;
			frame.Chests.OnChestClick += Frame_Chests_OnChestClick;
		}

		public override void Dispose ()
		{
			base.Dispose ();

            SpecialFrame.Collections.OnItemClick -= Frame_Collections_OnItemClick;
            SpecialFrame.Chests.OnChestClick -= Frame_Chests_OnChestClick;
        }

		void Frame_Chests_OnChestClick (Chest obj)
		{
            // The null check skips the call when nobody has subscribed to OnOpenChest.
            if (OnOpenChest != null)
			    OnOpenChest(obj);
		}

		void Frame_Collections_OnItemClick (int collection, int item)
		{
            tooltip.Show(CollectionsModel.GetDescription(collection, item));
		}

        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);

            SpecialFrame.Collections.ShowCollection(Model.Game.CurrentTheme);
		}
    }
}
