/*
 * Controls a booster button's enabled look and clickability, with a lock that overrides it. While
 * locked, SetEnabled only records the requested state, and Unlock applies the last one recorded.
 * WaitAndBlock locks the button after a delay unless it is cancelled first.
 */
using System.Collections;
using UnityEngine;

namespace Loto
{
    public class BoosterButton : MonoBehaviour
    {
        public ButtonView ButtonView;
        public SpriteRenderer RibbonRenderer;
        public TextMesh PriceText;

        private bool enabledBeforeLock;
        private bool locked;

        public void SetEnabled(bool enabled)
        {
            // While locked, the request is only stored; the latest call wins when Unlock runs.
            if(this.locked)
            {
                this.enabledBeforeLock = enabled;
                return;
            }

            this.RibbonRenderer.enabled = enabled;
            this.PriceText.gameObject.SetActive(enabled);
            this.ButtonView.enabled = enabled;
        }

        public bool GetEnabled()
        {
            return this.RibbonRenderer.enabled;
        }

        public void SetPrice(int price)
        {
            this.PriceText.text = price.ToString();
        }

        public void Lock()
        {
            // Only the first of repeated Lock calls captures the state, so a second lock cannot
            // overwrite it. Lock disables only clicks; the ribbon and price stay as they were.
            if (!this.locked)
                this.enabledBeforeLock = this.GetEnabled();
            this.ButtonView.enabled = false;
            this.locked = true;
        }

        public void Unlock()
        {
            if (this.locked) {
                // The flag is cleared before SetEnabled, which would otherwise just store the
                // value again.
                this.locked = false;
                this.SetEnabled(this.enabledBeforeLock);
            }
        }

        public void ChangeLock(bool unlock)
        {
            if (unlock)
            {
                this.Unlock();
            }
            else
            {
                this.Lock();
            }
        }

        private Coroutine waitAndBlockBoostersCoroutine;
        private bool waiting;
        public void WaitAndBlock(float time = 2)
        {
            this.CancelWait();
            this.waiting = true;
            this.waitAndBlockBoostersCoroutine = StartCoroutine(waitAndBlockBoosters(time));
        }

        public void CancelWaitAndEnable()
        {
            this.CancelWait();
            this.Unlock();
        }

        public void CancelWait()
        {
            if (this.waitAndBlockBoostersCoroutine != null)
            {
                this.waiting = false;
                StopCoroutine(this.waitAndBlockBoostersCoroutine);
                this.waitAndBlockBoostersCoroutine = null;
            }
        }

        private IEnumerator waitAndBlockBoosters(float time)
        {
            yield return new WaitForSeconds(time);
            // Locks only if no CancelWait came in during the delay.
            if (this.waiting)
            {
                this.Lock();
            }
        }
    }
}
