/*
 * Renders one day slot of the daily bonus: a silver amount label and a background whose sprite
 * follows the State it is given.
 */
using UnityEngine;

namespace Loto
{
    public class DailyBonusFieldView : MonoBehaviour
    {
        public enum State
        {
            Active,
            Gold,
            Inactive
        }

        public TextMesh SilverTextMesh;
        public SpriteRenderer[] Back;
        public Sprite BackActive, BackInactive, BackGold;

        /// <summary>
        /// Without a state argument the slot starts as Inactive.
        /// </summary>
        public void Initialization(int silverCount, State state = State.Inactive)
        {
            SilverTextMesh.text = string.Format("+{0}", silverCount);
            SetState(state);
        }

        public void SetState(State state)
        {
            switch (state)
            {
                case State.Active:
                    SetBackSprite(BackActive);
                    break;
                case State.Gold:
                    SetBackSprite(BackGold);
                    break;
                case State.Inactive:
                    SetBackSprite(BackInactive);
                    break;
            }
        }

        /// <summary>
        /// The same sprite goes onto every renderer in Back, so a slot built from several pieces
        /// changes its look as one.
        /// </summary>
        private void SetBackSprite(Sprite sprite)
        {
            for (int i = 0; i < Back.Length; i++)
            {
                Back[i].sprite = sprite;
            }
        }
    }
}
