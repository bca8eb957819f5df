/*
 * A button whose payload is set to itself on reset, so one handler shared by several buttons can
 * tell which one was released.
 */
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class ButtonViewSender : ButtonViewData<ButtonViewSender>
    {
        protected override void Initialization()
        {
            base.Initialization();
            CallbackData = this;
        }
    }
}
