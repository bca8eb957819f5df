/*
 * Shows one ticket cell as either a number or a blank, and tells subscribers when the player
 * presses it. InitNumber resets every overlay and the number text, and wires the button only for
 * numbered cells. The checked and missed marks share one renderer: each setter swaps its sprite
 * and plays a sound, and AnimateCheck swings it.
 */
using System.Collections;
using UnityEngine;

namespace Loto
{
    public class TicketCellView : MonoBehaviour
    {
        public event System.Action<TicketCellView> OnCellPressed;

        public Sprite CheckSprite;

        public Sprite MissedSprite;

        public Sprite BlankSprite;

        public Sprite FilledSprite;

        [SerializeField]
        private SpriteRenderer highlightRenderer;

        [SerializeField]
        private SpriteRenderer lightMissedRenderer;

        [SerializeField]
        private SpriteRenderer blankRenderer;

        [SerializeField]
        private SpriteRenderer missedRenderer;

        [SerializeField]
        private TextMesh numberTextMesh;

        [SerializeField]
        private ButtonView button;

        private int number;
        
        private bool isChecked;

        private bool isMissed;

        public int Index;

        /// <summary>
        /// A number of -1 marks a blank cell; it hides the text and disables the button, so a blank
        /// cell can never raise OnCellPressed.
        /// </summary>
        public void InitNumber(int index, int number = -1)
        {
            blankRenderer.sprite = number == -1 ? BlankSprite : FilledSprite;

            lightMissedRenderer.enabled = false;
            
            highlightRenderer.enabled = false;
            
            missedRenderer.enabled = false;

            isChecked = false;

            isMissed = false;

            Number = number;

            Index = index;

            numberTextMesh.gameObject.SetActive(number != -1);

            if (number != -1)
            {
                button.enabled = true;

                button.Initialization(callOnCellPressed);
            }
            else
            {
                button.enabled = false;
            }
        }

        public void AnimateCheck()
        {
            // Starting tilted at -30 degrees and rotating back to 0 over 0.6 seconds with elastic
            // easing produces the swing on whichever mark is showing.
            missedRenderer.transform.rotation = Quaternion.Euler(0f, 0f, -30f);

            Hashtable data = iTween.Hash("z", 0, "time", 0.6f, "easetype", iTween.EaseType.easeOutElastic);
            
            iTween.RotateTo(missedRenderer.gameObject, data);
        }

        private void callOnCellPressed()
        {
            // The event is null when nothing has subscribed.
            if (OnCellPressed != null)
            {
                OnCellPressed(this);
            }
        }

        public int Number
        {
            get { return number; }
            set
            {
                number = value;

                numberTextMesh.text = number == -1 ? string.Empty : number.ToString();
            }
        }

        public bool IsBlank
        {
            // Blankness comes from the sprite chosen in InitNumber, not from the number field.
            get { return blankRenderer.sprite == BlankSprite; }
        }

        public bool Highlighted
        {
            get { return highlightRenderer.enabled; }
            set { highlightRenderer.enabled = value; }
        }

        public bool MissedHighlighted
        {
            get { return lightMissedRenderer.enabled; }
            set { lightMissedRenderer.enabled = value; }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // IsMissed = false hides the shared renderer, so the enabled assignment below must
                // come after it to show the check mark again.
                if (value)
                {
                    IsMissed = false;
                    MissedHighlighted = false;
                }
                missedRenderer.enabled = value;
                isChecked = value;
                if (value)
                {
                    // The sound plays on every true assignment, even when the cell is already
                    // checked.
                    SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.PlaceToken);
                    missedRenderer.sprite = CheckSprite;
                }
            }
        }

        public bool IsMissed
        {
            get { return isMissed; }
            set
            {
                // Marking a cell missed leaves isChecked unchanged; only the shared renderer shows
                // the missed sprite.
                missedRenderer.enabled = value;
                isMissed = value;
                if (value)
                {
                    SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.MissedToken);
                    missedRenderer.sprite = MissedSprite;
                }
            }
        }
    }
}
