/*
 * A button whose payload is an int.
 */
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class ButtonViewInt : ButtonViewData<int>
    {
        protected override void Initialization()
        {
            base.Initialization();
            CallbackData = 0;
        }

        public virtual void Initialization(System.Action<int> callback, int data)
        {
            // That call runs the parameterless reset, which sets the payload to 0, so the data is
            // assigned afterwards; passing 3 leaves CallbackData at 3.
            Initialization(callback);
            CallbackData = data;
        }
    }
}
