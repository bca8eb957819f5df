/*
 * Toggles Debug.Enable when the button is clicked three times in quick succession. Each click
 * raises a counter and starts a 0.5 second Coroutines.WaitAndDo that lowers it again, so only
 * clicks inside that window add up.
 */
using UnityEngine;
using Loto.Utility;

namespace Loto
{
    public class DebugSwitchButton : MonoBehaviour
    {
        public ButtonView Button;

        private int clicks;

        void Awake ()
        {
            clicks = 0;
            Button.Initialization(countClicks);
        }

        void countClicks ()
        {
            StartCoroutine(Coroutines.WaitAndDo(.5f, () => clicks--));
            clicks++;

            // The check is for equality, so the toggle fires when the count reaches exactly three
            // and a fourth quick click does not toggle again.
            if (clicks == 3)
                switchDebug();
        }

        void switchDebug ()
        {
            Debug.Log("Debug log turning off");
            Debug.Enable = !Debug.Enable;
            Debug.Log("Debug log turned on");
        }
    }

}
