/*
 * Base for menu controllers. It registers menu states with the Controller and records each state's
 * tab and frame position, so navigation works both by state name and by tab and frame index coming
 * from the tab view. All navigation goes through GoToFrame, which updates CurrentStateName and
 * switches GroupTab, and every entry point does nothing while Blocked is set.
 */
using System;
using System.Collections.Generic;
using Loto;
using UnityEngine;

namespace Loto
{
    public class MenuControllerBase : Controller
    {
        public GroupTabView GroupTab;
        
        public NotificationView Notification;

        /// <summary>
        /// Maps tab index to frame index to state name; a second state on the same tab and frame
        /// overwrites the first.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> framesToStates;

        private bool blocked= false;


        public bool Blocked { get { return blocked; } set { blocked = value; } }

        public override void Init()
        {
            base.Init();
            framesToStates = new Dictionary<int, Dictionary<int, string>>();
            // Frame changes made in the tab view are mapped back to state names through GoToFrame.
            GroupTab.OnEnteredFrame += GoToFrame;
        }

        protected virtual void AddMenuState(MenuState state)
        {
            addMenuStateFinal(state);
        }

        protected void addMenuStateFinal(MenuState state)
        {
            if (!framesToStates.ContainsKey(state.Frame.TabIndex))
            {
                framesToStates.Add(state.Frame.TabIndex, new Dictionary<int, string>());
            }
            framesToStates[state.Frame.TabIndex][state.Frame.Index] = state.Name;
            // Every registered state can raise notifications and navigation requests through this
            // controller.
            state.OnShowNotification += this.Notification.Show;
            state.OnGoToState += this.GoToState;
            base.AddState(state);
        }

        /// <summary>
        /// Returns String.Empty when the tab or frame was never registered.
        /// </summary>
        protected string GetStateByTabFrame(int tab, int frame)
        {
            if (!framesToStates.ContainsKey(tab) || !framesToStates[tab].ContainsKey(frame))
            {
                return String.Empty;
            }
            return framesToStates[tab][frame];
        }

        public void GoToState(string StateName)
        {
            if (Blocked)
            {
                return;
            }
            var frame = ((MenuState)allStates[StateName]).Frame;
            GoToFrame(StateName, frame.TabIndex, frame.Index);
        }

        public void GoToFrame(int tab, int frame)
        {
            if (Blocked)
            {
                return;
            }
            GoToFrame(GetStateByTabFrame(tab, frame), tab, frame);
        }

        public void GoToFrame(string state, int tab, int frame)
        {
            if (Blocked) { return; }
            // An empty name, from an unregistered frame, leaves CurrentStateName unchanged but
            // still switches the tab.
            if (state!=String.Empty)
            {
                CurrentStateName = state;
            }
            this.GroupTab.GoToTab(tab, frame, false);
        }
    }
}
