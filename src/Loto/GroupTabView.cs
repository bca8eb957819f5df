/*
 * Switches between groups of tab frames by sliding the outgoing tab's current frame off to one
 * side point while the incoming tab's frame slides in to CenterPoint. Awake runs Init, which gives
 * each TabFrameView its index and anchor points, subscribes to its back and frame-entered events,
 * and opens startTab. CurrentTab starts at -1, so the first GoToTab treats the start tab as new.
 * Frame-entered events are passed on as (tab, frame) pairs. GoBack returns to startTab, or raises
 * OnExit when already there.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class GroupTabView : MonoBehaviour
    {
        public TabFrameView[] TabsGroups;
        public Transform UpPoint;
        public Transform DownPoint;
        public Transform CenterPoint;
        public Transform LeftPoint;
        public Transform RightPoint;

        [SerializeField] private int startTab;


        public int CurrentTab { get; private set; }
        public int CurrentFrameIndex
        {
            get { return TabsGroups[CurrentTab].CurrentFrameIndex; }
        }

        public TabFrameView CurrentTabFrame
        {
            get { return TabsGroups[CurrentTab]; }
        }

        public event Action OnExit;
        public event OnEnteredFrameDelegate OnEnteredFrame;

        private void Init()
        {
            // -1 makes the first GoToTab take the full switch path and skip moving an outgoing
            // frame.
            CurrentTab = -1;
            for (var i = 0; i < TabsGroups.Length; i++)
            {
                TabsGroups[i].InitTab(i, UpPoint, CenterPoint, DownPoint, RightPoint.position);
                TabsGroups[i].OnGoBackFromThisGroup += GoBack;
                TabsGroups[i].OnEnteredFrame += tabEnteredFrame;
            }

            GoToTab(startTab, 0, true);
        }

        private void tabEnteredFrame(TabFrameView tab)
        {
            if (OnEnteredFrame != null)
            {
                OnEnteredFrame(tab.TabIndex, tab.CurrentFrameIndex);
            }
        }

        public void GoBack()
        {
            if (CurrentTab != startTab)
            {
                GoToTab(startTab, 0, true);
            }
            else
            {
                OnExit.SafeInvoke();
            }

        }

        public void GoToTab(int tab, int frame = 0, bool CallCallback = true)
        {

            // Staying on the same tab changes only the frame, passing false where a tab switch
            // passes true, and never moves frames between side points.
            if (CurrentTab == tab)
            {
                if (CurrentFrameIndex != frame)
                {
                    TabsGroups[CurrentTab].GoToFrame(frame, false, CallCallback);
                }
                return;
            }

            Transform from, to;

            // Direction follows the index order. Going from tab 2 to tab 0, the old frame gets
            // Move(CenterPoint, RightPoint) and the new one gets Move(LeftPoint, CenterPoint).
            // From -1, any tab takes the else branch.
            if (CurrentTab > tab)
            {
                from = RightPoint;
                to = LeftPoint;
            }
            else
            {
                from = LeftPoint;
                to = RightPoint;
            }

            // On the first call there is no outgoing tab, and a tab with no current frame has
            // nothing to move out.
            if(CurrentTab >=0 && TabsGroups[CurrentTab].CurrentFrame != null)
                TabsGroups[CurrentTab].CurrentFrame.Move(CenterPoint, from);
            TabsGroups[tab].GoToFrame(frame, true, CallCallback);
            TabsGroups[tab].CurrentFrame.Move(to, CenterPoint);

            // Updated last so the comparisons above still see the previous tab.
            CurrentTab = tab;
        }


        void Awake()
        {
            Init();
        }

        public delegate void OnEnteredFrameDelegate(int tab, int frame);
    }
}
