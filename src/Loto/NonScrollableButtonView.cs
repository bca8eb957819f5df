/*
 * Button that ignores drags: CallCallback does nothing when the last release was MaxScrollDistance
 * or farther from where the press began, so scrolling across it does not trigger its action.
 */
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    /// <summary>
    /// Класс вьюхи не реагирует на скроллинг
    /// </summary>
    public class NonScrollableButtonView : ButtonView
    {
        public float MaxScrollDistance = 10f;
        private bool call = true;


        private Vector2 oldPos;

        public override void CallCallback()
        {
            if (Callback == null || !call)
            {
                return;
            }

            Callback();
        }

        protected override void onDown(Vector2 pos)
        {
            oldPos = pos;
        }

        protected override void onUp(Vector2 pos)
        {
            call = Vector2.Distance(oldPos, pos) < MaxScrollDistance;
        }
    }
}
