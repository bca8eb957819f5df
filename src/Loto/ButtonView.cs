/*
 * A button that runs a stored parameterless action on release. Initialization resets the press
 * state and replaces the action, and a null action makes a release do nothing.
 */
using UnityEngine;
using Lean;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class ButtonView : BaseButtonView
    {
        System.Action callback;
        /// <summary>
        /// Exposed so that a wrapper can compare the installed action with its own.
        /// </summary>
        public System.Action Callback
        {
            get
            {
                return callback;
            }
        }

        public virtual void Initialization(System.Action callback)
        {
            Initialization();
            this.callback = callback;
        }

        public override void CallCallback()
        {
            if (callback == null)
            {
                return;
            }

            callback();
        }
    }
}
