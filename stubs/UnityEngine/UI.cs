// Stands in for the Unity engine's UI (uGUI): graphics that hold what the game sets and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        internal override string ShowText { get { return enabled ? text : null; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        internal override bool ShowSprite { get { return enabled && sprite != null; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // The layout pass: the active children stacked downwards, 1.5 units apart.
        void LateUpdate()
        {
            // Unity's vertical layout honours the group's padding, spacing and the children's
            // sizes; this stub ignores all of them and only sets local positions.
            float y = 0f;
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    child.localPosition = new Vector3(0f, y, 0f);
                    y -= 1.5f;
                }
            }
        }
    }
}
