/*
 * A row of int buttons with one selected, plus a slider bar anchored at the last button's right
 * edge and scaled to reach the selected button. Each button's payload is its index, and a release
 * sets SelectedNum. The setter swaps which button renderer is visible and rescales the bar,
 * animating when Animate is true. OnSelectedChanged fires after every click, even on the current
 * button.
 */
using UnityEngine;

namespace Loto
{
    public class SliderSelectView : MonoBehaviour
    {
        [SerializeField]
        private ButtonViewInt[] buttons;

        private SpriteRenderer[] buttonsRenderers;
        [SerializeField]
        private SpriteRenderer slider;

        private int selectedNum;
        public int SelectedNum
        {
            get
            {
                return selectedNum;
            }
            set
            {
                // Before Init has run the renderer array does not exist, so the old highlight is
                // cleared only once init is set. The value must be a valid button index.
                if (init)
                    buttonsRenderers[selectedNum].enabled = false;
                selectedNum = value;

                // Setting the value before Awake builds everything here, and Init then enables the
                // button that matches the new value.
                if(!init)
                {
                    Init();
                }
                buttonsRenderers[selectedNum].enabled = true;

                AdjustSlider(Animate);
            }
        }

        private float scale;
        private bool  init;

        public bool Animate = true;

        public event System.Action<int> OnSelectedChanged;

        void Awake()
        {
            Init();
        }

        float getScale(int i)
        {
            // The gap from the given button to the last one, measured in widths of the slider
            // sprite. Buttons at x 1 and x 4 with a sprite 0.5 wide give 6, and the last button
            // gives 0.
            return (buttons[buttons.Length - 1].transform.position.x - buttons[i].transform.position.x) / slider.sprite.bounds.size.x;
        }

        public void Init()
        {
            buttonsRenderers = new SpriteRenderer[buttons.Length];
            for (int i = 0; i < buttons.Length; ++i)
            {
                buttons[i].Initialization(buttonClick, i);
                buttonsRenderers[i] = buttons[i].GetComponent<SpriteRenderer>();
                buttonsRenderers[i].enabled = i == SelectedNum;
            }

            // The bar is anchored half the last button's width to the right of that button's
            // centre.
            slider.transform.position = buttons[buttons.Length - 1].transform.position + new Vector3(buttonsRenderers[buttons.Length - 1].bounds.size.x * 0.5f, 0.0f, 0.0f);

            AdjustSlider(false);

            init = true;
        }

        private void buttonClick(int num)
        {
            SelectedNum = num;

            OnSelectedChanged.SafeInvoke(num);
        }

        public void AdjustSlider(bool animation = true)
        {
            Vector3 newScale = new Vector3(getScale(selectedNum), slider.transform.localScale.y, slider.transform.localScale.z);
            if (!animation)
            {
                slider.transform.localScale = newScale;
            }
            else
            {
                // When the bar must grow, it first jumps wider by one last-button width, in
                // slider-sprite widths, and then tweens to the target over 0.5.
                if (newScale.x > slider.transform.localScale.x) {
                    slider.transform.localScale = new Vector3(slider.transform.localScale.x + buttonsRenderers[buttons.Length - 1].bounds.size.x / slider.sprite.bounds.size.x, slider.transform.localScale.y, slider.transform.localScale.z);
                }

                iTween.ScaleTo(slider.gameObject, iTween.Hash("scale", newScale, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuart));
            }
        }

    }
}
