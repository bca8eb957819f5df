/*
 * Shows a speed as a clock: the hand sprite at the speed's index is enabled, and speeds above 3
 * add one of two fire sprites.
 */
using UnityEngine;

namespace Loto
{
    public class SpeedIconView : MonoBehaviour
    {
        public SpriteRenderer fireStepOneSpriteRender;
        public SpriteRenderer fireStepTwoSpriteRender;

        public SpriteRenderer[] handsSpriteRender;

        public void SetSpeed(int value)
        {
            // The fire step is value minus 3, floored at 0. So 4 gives step 1, 5 gives step 2, and
            // 3 or less gives none. A step of 3 or more lights no fire sprite, and a value outside
            // the hands array hides every hand.
            SetClock(value, System.Math.Max(value - 3, 0));
        }

        private void SetClock(int index, int stepFire = 0)
        {
            for (int i = 0; i < handsSpriteRender.Length; ++i)
            {
                handsSpriteRender[i].enabled = index == i ? true : false;
            }

            fireStepOneSpriteRender.enabled = false;
            fireStepTwoSpriteRender.enabled = false;

            if (stepFire == 1)
            {
                fireStepOneSpriteRender.enabled = true;
            }

            if (stepFire == 2)
            {
                fireStepTwoSpriteRender.enabled = true;
            }
        }
    }
}
