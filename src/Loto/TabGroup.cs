/*
 * Tracks a single selected tab button: Awake wires each button to the same handler, numbers them
 * when ChangeTabsData is set and selects the first. Clicks and ChangeTab both go through
 * changeTab, which raises TabChanged with the old and new tab before CurrentTab moves on.
 */
using UnityEngine;

namespace Loto
{
	public class TabGroup : MonoBehaviour {
		public delegate void OnTabChangedDelegate(TabButtonView oldTab, TabButtonView newTab);
		public event OnTabChangedDelegate TabChanged;

		[SerializeField]
		private TabButtonView[] tabs;

		private int selectedIndex = 0;

		public TabButtonView CurrentTab { get; private set; }

		public bool ChangeTabsData = true;

		public bool Blocked {
			get {
				return blocked;
			}
			set {
				blocked = value;

				for(int i = 0; i < tabs.Length; ++i) {
					tabs[i].enabled = !value;
				}
			}
		}

		private bool blocked = false;

		#region UnityMethods

		private void Awake() {
			CurrentTab = tabs[selectedIndex];
			for(int i = 0; i < tabs.Length; ++i) {
				tabs[i].Initialization(changeTab);
				if(ChangeTabsData) {
					tabs[i].Data = i;
				}
				tabs[i].IsSelected = i == selectedIndex;
			}
		}

		#endregion

		private void changeTab(TabButtonView tab) {
			changeTab(tab, true);
		}

		private void changeTab(TabButtonView tab, bool call) {
			tab.IsSelected = true;
			if(CurrentTab != null) {
				CurrentTab.IsSelected = false;
			}
			tab.IsSelected = true;
			// CurrentTab still holds the old tab here, so listeners get both; clicks always raise
			// this, even on the tab already selected.
			if (call && TabChanged != null) {
				TabChanged(CurrentTab, tab);
			}
			CurrentTab = tab;
		}

		/// <summary>
		/// Unlike a click, this is silent unless CallCallback is set, and it does nothing for an
		/// out-of-range index or the current tab.
		/// </summary>
		public void ChangeTab(int index, bool CallCallback = false) {
			if(index < 0 || index >= tabs.Length) {
				return;
			}

			TabButtonView tab = tabs[index];

			if(tab == CurrentTab) {
				return;
			}

			selectedIndex = index;

			changeTab(tab, CallCallback);
		}

		public void UpdateAllTabs() {
			for(int i = 0; i < tabs.Length; ++i) {
				// Assigns each value to itself so the IsSelected setter runs again with the
				// current state.
				tabs[i].IsSelected = tabs[i].IsSelected;
			}
		}
	}
}
