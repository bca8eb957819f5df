using UnityEngine;
using Lean;

namespace Loto
{
    /// <summary>
    /// Text placed into MonoBehaviour with modified rectangle sprite.
    /// When tooltip is shown it will display its text at touch point and
    /// hide itself when player taps outside its box collider
    /// </summary>
    public class Tooltip : MonoBehaviour
    {
        /// <summary>
        /// Show hides any current tooltip and places it at the point. It waits until the end of the
        /// frame before showing the text and listening for finger-down; Hide and OnDestroy stop
        /// that listening.
        /// </summary>
        public TextMeshWordWrap TextMesh;

        public GameObject Rectangle;
        public float MaxX;

        public BoxCollider2D BoxCollider;

        bool ignoreTouch;

        public string Text
        {
            get
            {
                return TextMesh.text;
            }
            set
            {
                TextMesh.text = value;
            }
        }

        public void Show(Vector2 point, string text)
        {
            // If the tooltip was already showing, the first finger-down after listening resumes is
            // ignored, so it cannot hide the new tooltip.
            ignoreTouch = gameObject.GetActive();
            Hide();
            Text = text;

            TextMesh.gameObject.SetActive(false);
            transform.position = new Vector3(point.x, point.y, 0);

            // The box is shifted by MaxX toward x = 0: to the left when x is positive and to the
            // right otherwise. A point at x 2 with MaxX 1 puts the box at local x -1.
            if (point.x > 0)
            {
                Rectangle.transform.localPosition = new Vector3(-MaxX, Rectangle.transform.localPosition.y);
            }
            else
            {
                Rectangle.transform.localPosition = new Vector3(MaxX, Rectangle.transform.localPosition.y);
            }

            gameObject.SetActive(true);

            // Waiting means finger-downs already raised this frame never reach the handler. If the
            // object is deactivated before then, Unity stops the coroutine and the listener is
            // never added.
            StartCoroutine(waitEndFrame(() =>
            {
                TextMesh.gameObject.SetActive(true);
                LeanTouch.OnFingerDown += OnFingerDown;
            }));
        }

        Vector2? getTouchPosition()
        {
            if (LeanTouch.Fingers.Count == 0)
            {
                return null;
            }

            // Uses the first finger, in the main camera's world space.
            return LeanTouch.Fingers[0].GetWorldPosition(Camera.main);
        }

        public void Show(string text)
        {
            Vector2? pos = getTouchPosition();
            // With no finger touching, nothing is shown.
            if (pos != null)
            {
                Show(pos.Value, text);
            }
        }

        public void Hide()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            gameObject.SetActive(false);
        }

        void Start()
        {

        }

        void OnDestroy()
        {
            // LeanTouch's event is static, so the handler is removed to keep it from calling into
            // a destroyed object.
            LeanTouch.OnFingerDown -= OnFingerDown;
        }

        public void OnFingerDown(LeanFinger finger)
        {
            if (ignoreTouch)
            {
                ignoreTouch = false;
                return;
            }

            // A tap inside the collider leaves the tooltip open.
            if (!BoxCollider.OverlapPoint(finger.GetWorldPosition(Camera.main)))
            {
                Hide();
            }
        }

        System.Collections.IEnumerator waitEndFrame(System.Action a)
        {
            yield return new WaitForEndOfFrame();
            a();
        }
    }
}
