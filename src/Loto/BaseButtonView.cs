/*
 * Turns LeanTouch finger events into press and release hooks for this object's 2D collider. While
 * the component is enabled it listens to finger-down and finger-up. A finger-down over this
 * collider marks the button pressed and calls onDown. A later finger-up over the same collider
 * calls onUp and then CallCallback. Subclasses override these hooks and the isDown storage, and
 * they call Initialization themselves to reset state.
 */
using UnityEngine;
using Lean;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class BaseButtonView : MonoBehaviour
    {
        protected RaycastHit2D hit;
        protected virtual bool isDown { get; set; }

        void OnEnable()
        {
            LeanTouch.OnFingerDown += onFingerDown;
            LeanTouch.OnFingerUp += onFingerUp;
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= onFingerDown;
            LeanTouch.OnFingerUp -= onFingerUp;
        }

        protected virtual void Initialization()
        {
            hit = new RaycastHit2D();
            isDown = false;
        }

        public virtual void CallCallback()
        {

        }

        protected virtual void onDown(Vector2 pos)
        {

        }

        protected virtual void onUp(Vector2 pos)
        {

        }
        
        void onFingerDown(LeanFinger finger)
        {
            var pos = finger.GetWorldPosition(null);

            // With a zero direction the raycast only tests the touch point, so it returns the
            // collider under the finger.
            hit = Physics2D.Raycast(pos, Vector2.zero, 15f);
            if (hit.collider == null)
                return;

            if (hit.collider.gameObject != gameObject)
                return;

            isDown = true;
            onDown(pos);
        }
        
        void onFingerUp(LeanFinger finger)
        {
            if (!isDown)
                return;

            var pos = finger.GetWorldPosition(null);

            hit = Physics2D.Raycast(pos, Vector2.zero, 15f);
            // The press is cleared before the collider checks, so releasing away from the button
            // ends the press without firing.
            isDown = false;
            
            if (hit.collider == null)
                return;

            if (hit.collider.gameObject != gameObject)
                return;

            // onUp runs before CallCallback, so a subclass can change the payload that the
            // callback then receives.
            onUp(pos);
            CallCallback();
        }
    }
}
