/*
 * Tab buttons whose selected look is set from outside through IsSelected. The non-generic form
 * passes itself as the payload and carries a spare int Data for the caller.
 */
using UnityEngine;

namespace Loto
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class TabButtonView : TabButtonView<TabButtonView>
    {
        public int Data;

        protected override void Initialization()
        {
            base.Initialization();
            CallbackData = this;
        }
    }

    [RequireComponent(typeof(BoxCollider2D))]
    public class TabButtonView<T> : ButtonViewData<T>
    {
        [SerializeField]
        protected GameObject onGameObject;
        [SerializeField]
        protected GameObject offGameObject;
        protected  bool isSelected;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Assigning switches the on and off objects, either of which may be unassigned,
                // and never calls the action. Pressing the tab does not change this value.
                isSelected = value;

                if (onGameObject != null)
                {
                    onGameObject.SetActive(isSelected);
                }

                if (offGameObject != null)
                {
                    offGameObject.SetActive(!isSelected);
                }
            }
        }
    }
}
