/*
 * Gives menu states a frame to show and a notification event. The generic form stores a typed
 * frame in SpecialFrame and returns it as Frame; the menu controller reads the tab and frame
 * indices from that Frame when it registers the state.
 */
using System;

namespace Loto
{
    public abstract class MenuState<T> : MenuState where T: FrameView
    {

        public T SpecialFrame;

        public override FrameView Frame
        {
            get
            {
                return SpecialFrame;
            }
        }
    }

    public abstract class MenuState : State
    {
        public delegate void OnShowNotificationDelegate(string msg, NotificationType type, System.Action callback, System.Action cancelCallback, string okText, string cancelText);

        public event OnShowNotificationDelegate OnShowNotification;


        /// <summary>
        /// Does nothing when no listener is attached.
        /// </summary>
        protected void ShowNotification(string msg, NotificationType type, System.Action callback = null, System.Action cancelCallback = null, string okText=null, string cancelText = null)
        {
            if (OnShowNotification != null)
            {
                OnShowNotification(msg, type, callback, cancelCallback, okText, cancelText);
            }
        }

        public abstract FrameView Frame
        {
            get;
        }
            
    }
}
