/*
 * Keeps per-orientation layout values for the game screen in arrays indexed by the orientation's
 * integer value. SaveValues copies the live values into the current orientation's slot. LoadValues
 * writes them back and refreshes the views that depend on layout. Optional views are null-checked;
 * TicketsScroll and GameController must be assigned.
 */
using UnityEngine;

namespace Loto
{
	public class GameOrientationChanger : OrientationChanger
	{
		public ScrollView TicketsScroll;
		public AvatarView[] AvatarViews;
		public HumanPlayer HumanPlayer;
		public PlayersListView PlayersList;
	
		public Rect[] ScrollRect;
		public Rect[] PlayersListRect;

        public float[] StartGameTextWidth;
        public TextMeshWordWrap StartGameText;

        public HistoryView HistoryView;
        public GameController GameController;
        public GameRoomState GameRoomState;


		protected override void init()
		{
			if (this.ScrollRect == null)
			{
				// Two slots per array, one per orientation index, are created before base.init
				// runs.
				this.ScrollRect = new Rect[2];
                this.PlayersListRect = new Rect[2];
                this.StartGameTextWidth = new float[2];
			}
			base.init();
		}

		public override void LoadValues(Orientation orientation)
		{
			base.LoadValues(orientation);

            if (this.HumanPlayer != null)
            {
                this.HumanPlayer.ScaleDown = orientation == Orientation.Landscape;
            }

			if (this.AvatarViews != null) {
                for (int i = 0; i < this.AvatarViews.Length; i++)
                {
                    // Landscape uses each avatar's horizontal badge layout.
                    this.AvatarViews[i].SwitchMode(orientation == Orientation.Landscape);
                }
            }

			if (this.PlayersList != null)
			{
				this.PlayersList.width = this.PlayersListRect[(int)orientation].width;
				this.PlayersList.height = this.PlayersListRect[(int)orientation].height;
				// Recomputes the list height after width and height are set.
				this.PlayersList.UpdateHeight();
			}

            if (this.HistoryView != null)
            {
                this.HistoryView.UpdatePositions();
            }

			// The scroll is rebuilt by Initialization after its rect and centring mode change;
			// portrait centres only.
			this.TicketsScroll.rect = this.ScrollRect[(int)orientation];
            this.TicketsScroll.CenterOnly = orientation == Orientation.Portrait;
			this.TicketsScroll.Initialization();

            if (this.GameRoomState != null)
            {
                this.GameRoomState.UpdateView();
            }

            // The bounds check lets StartGameTextWidth be shorter than the orientation count.
            if (this.StartGameText != null
                && this.StartGameTextWidth != null && (int)orientation < this.StartGameTextWidth.Length)
            {
                this.StartGameText.Width = this.StartGameTextWidth[(int)orientation];
            }

            // Sliding menus are updated last, after every other layout change.
            this.GameController.UpdateSlidingMenus();
		}

		public override void SaveValues(Orientation orientation)
		{
			base.SaveValues( orientation );

			this.ScrollRect[(int)orientation] = this.TicketsScroll.rect;

			if (this.PlayersList != null)
			{
				// Only the width and height of the players list are kept; the rect's origin is
				// unused.
				this.PlayersListRect[(int)orientation] = new Rect(0, 0, this.PlayersList.width, this.PlayersList.height);
			}

            if (this.StartGameText != null
                    && this.StartGameTextWidth != null && (int)orientation < this.StartGameTextWidth.Length)
            {
                this.StartGameTextWidth[(int)orientation] = this.StartGameText.Width;
            }
		}
	}
}
