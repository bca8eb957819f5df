/*
 * A generic button that passes its public CallbackData to the stored action on release. The value
 * is read at that moment, so changes made earlier, including in onUp, are what the action gets.
 */
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class ButtonViewData<T> : BaseButtonView
    {
        System.Action<T> callback;
        public T CallbackData;

        public virtual void Initialization(System.Action<T> callback)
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

            callback(CallbackData);
        }
    }
}
