/*
 * Shows the recently drawn numbers as a row of kegs taken from a pool. Each new number enters at
 * points[0], every active keg moves one point further, and a keg already on the last point is
 * deactivated. A gate object (goal, and optionally RightGoal) covers and uncovers the row by
 * sliding, swinging open or fading, as chosen by GoalMove. Initialization must run before any
 * other call. Animations are iTween tweens whose completion callbacks, such as HideGoal, are found
 * by method name on this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Loto
{
    public class HistoryView : MonoBehaviour
    {
        public GameObject goal;
        public GameObject RightGoal;
        public Transform goalPoint;
        protected Vector3 goalStartPoint;
        public Transform goalStartTransform;
        public enum GoalMoveType { SlideUp, Open, Fade };
        public GoalMoveType GoalMove;
        public KegView prefKeg; //префіб барила
        public Transform[] points; //всі точки позицій барила

        /// <summary>
        /// Values assigned to KegView.Layer: frontLayer while kegs are shown or moving, and
        /// backLayer for the previous keg when the gate closes.
        /// </summary>
        private int frontLayer = 5;
        private int backLayer = -2;

        protected KegView[] poolKegs; //пул барил
        protected int currentPoolIndex; //поточний індекс барила, яке будемо відображати
        /// <summary>
        /// Pool slot of the most recently shown number, which the gate animations scale.
        /// </summary>
        protected int lastPoolIndex;

        /// <summary>
        /// Stays false until the first ShowNextNumber, so the gate code skips keg handling before
        /// any number is drawn.
        /// </summary>
        private bool started;
        private SpriteRenderer fadingSprite;
        /// <summary>
        /// Last gate state asked for, so UpdatePositions can re-apply it.
        /// </summary>
        private bool gateOpen;

        /// <summary>
        /// In Open mode, the last keg shrinks as the gate closes and grows back as it opens.
        /// </summary>
        public bool RemoveKeg;

        public void Initialization(int size)
        {
            // Holds one keg more than size; all kegs start inactive at points[0] with IndexPoint
            // 0.
            this.poolKegs = new KegView[size + 1];
            this.currentPoolIndex = 0;
            this.goalStartPoint = this.goal.transform.position;
            this.gateOpen = false;
            this.InstantiateKegs(this.poolKegs.Length);
            this.InitializationKegs();
            if (this.GoalMove == GoalMoveType.Fade)
            {
                this.fadingSprite = this.goal.GetComponent<SpriteRenderer>();
                this.fadingSprite.color = new Color(1, 1, 1, 0);
            }
            this.started = false;
        }


        private void fadeTo(float fromVal, float toVal, float time, 
            iTween.EaseType easeType = iTween.EaseType.easeInExpo, string onComplete = null)
        {
            // ValueTo calls updateFade every frame with a value between fromVal and toVal, which
            // becomes the goal sprite's alpha. When onComplete is given, it is sent to this object
            // at the end.
            var ht = iTween.Hash("onupdate", "updateFade", "time", time, "from", fromVal, "to", toVal, "easetype", easeType);
            if (onComplete != null)
            {
                ht.Add("oncomplete", onComplete);
                ht.Add("oncompletetarget", this.gameObject);
            }
            iTween.ValueTo(this.gameObject, ht);
        }

        private void updateFade(float val)
        {
            this.fadingSprite.color = new Color(1, 1, 1, val);
        }

        protected void InstantiateKegs(int count)
        {
            for (int i = 0; i < count; i++)
            {
                KegView f = Instantiate(this.prefKeg);

                f.transform.name = "keg_" + i;
                f.transform.parent = this.gameObject.transform;
                f.transform.position = this.points[0].position;

                this.poolKegs[i] = f;
            }
        }

        protected void InitializationKegs()
        {
            for (int i = 0; i < this.poolKegs.Length; i++)
            {
                this.poolKegs[i].IsActive = false;
                this.poolKegs[i].IndexPoint = 0;
            }
        }

        protected void HideGoal()
        {
            // Runs as the end callback of opening and of Fade closing. In Fade mode it also hides
            // the last keg, and it always brings the current slot's keg to the front.
            if (this.GoalMove == GoalMoveType.Fade)
            {
                this.poolKegs[this.lastPoolIndex].IsActive = false;
            }
            this.goal.SetActive(false);
            if (this.GoalMove == GoalMoveType.Open && this.RightGoal != null)
            {
                this.RightGoal.SetActive(false);
            }
            this.poolKegs[this.currentPoolIndex].Layer = this.frontLayer;
        }

        protected void ShowGoal()
        {
            // After ShowNextNumber, getPrevPoolIndex() equals lastPoolIndex, so Fade mode re-shows
            // the newest keg in front.
            if (this.GoalMove == GoalMoveType.Fade && this.started)
            {
                this.poolKegs[this.getPrevPoolIndex()].IsActive = true;
                this.poolKegs[this.getPrevPoolIndex()].Layer = this.frontLayer;
            }
            this.goal.SetActive(true);
            if (this.GoalMove == GoalMoveType.Open && this.RightGoal != null)
            {
                this.RightGoal.SetActive(true);
            }
        }

        public void OpenGate(float time, iTween.EaseType easeType = iTween.EaseType.easeInExpo)
        {
            this.gateOpen = true;
            switch (this.GoalMove)
            {
                case GoalMoveType.SlideUp:
                    Hashtable ht = iTween.Hash("position", this.goalPoint.position, "time", time,
                        "oncomplete", "HideGoal",
                        "oncompletetarget", this.gameObject,
                        "easetype", easeType);
                    iTween.MoveTo(this.goal, ht);
                    break;
                case GoalMoveType.Open:
                    // Open mode swings goal to -90 and RightGoal to +90 about y, and each calls
                    // HideGoal when done.
                    Hashtable ht2 = iTween.Hash("y", 90, "time", time,
                        "oncomplete", "HideGoal",
                        "oncompletetarget", this.gameObject,
                        "easetype", easeType);
                    ht = iTween.Hash("y", -90, "time", time,
                        "oncomplete", "HideGoal",
                        "oncompletetarget", this.gameObject,
                        "easetype", easeType);
                    iTween.RotateTo(this.goal, ht);
                    if (this.RightGoal != null)
                    {
                        iTween.RotateTo(this.RightGoal, ht2);
                    }
                    if (this.RemoveKeg && this.started)
                    {
                        this.poolKegs[this.lastPoolIndex].Scale(this.points[0].transform.localScale,
                            time * 0.5f, time, iTween.EaseType.linear);
                    }
                    break;
                case GoalMoveType.Fade:
                    this.ShowGoal();
                    // Fade mode makes the goal visible by fading its alpha from 0 to 1 and
                    // restores the last keg to the scale of points[0].
                    if (this.started)
                    {
                        this.poolKegs[this.lastPoolIndex].Scale(this.points[0].transform.localScale, time);
                    }
                    this.fadeTo(0, 1, time, iTween.EaseType.easeInSine);
                    break;
            }
        }

        public void CloseGate(float time, iTween.EaseType easeType = iTween.EaseType.easeOutExpo)
        {
            this.gateOpen = false;
            // Set before ShowGoal, which in Fade mode, once a number has been shown, moves this
            // keg back to frontLayer.
            this.poolKegs[this.getPrevPoolIndex()].Layer = this.backLayer;
            this.ShowGoal();
            switch (this.GoalMove)
            {
                case GoalMoveType.SlideUp:
                    Hashtable ht = iTween.Hash(
                        "position", this.goalStartTransform == null ? this.goalStartPoint : this.goalStartTransform.position,
                        "time", time,
                        "easetype", easeType);
                    iTween.MoveTo(this.goal, ht);
                    break;
                case GoalMoveType.Open:
                    ht = iTween.Hash("y", 0, "time", time,
                        "easetype", easeType);
                    iTween.RotateTo(this.goal, ht);
                    if (this.RightGoal != null)
                    {
                        iTween.RotateTo(this.RightGoal, ht);
                    }
                    if (this.RemoveKeg)
                    {
                        this.poolKegs[this.lastPoolIndex].Scale(Vector3.zero, time);
                    }
                    break;
                case GoalMoveType.Fade:
                    ht = iTween.Hash("alpha", 0, "time", time,
                        "oncomplete", "HideGoal",
                        "oncompletetarget", this.gameObject,
                        "easetype", easeType);
                    // Fade mode shrinks the last keg and fades the goal out, hiding it in HideGoal
                    // at the end.
                    this.poolKegs[this.lastPoolIndex].Scale(Vector3.zero, time);
                    this.fadeTo(1, 0, time, iTween.EaseType.easeOutSine, "HideGoal");
                    break;
            }
        }

        public void RemoveAllKegs(float OneStepTime = 0.4f, float GoalClosingTime = 1.5f)
        {
            this.StartCoroutine(this.RemoveAllKegsCoroutine(OneStepTime, GoalClosingTime));
        }

        protected IEnumerator RemoveAllKegsCoroutine(float OneStepTime = 0.4f, float GoalClosingTime = 1.5f)
        {
            // points.Length steps carry every keg past the last point: with 5 points, a keg at 0
            // reaches 4 after four steps and is deactivated on the fifth. A OneStepTime of 0 would
            // leave the kegs active.
            for (int i = 0; i < this.points.Length; i++)
            {
                this.shiftKegs(OneStepTime, this.frontLayer);
                yield return new WaitForSeconds(OneStepTime);
            }

            this.ShowGoal();
            this.CloseGate(GoalClosingTime, iTween.EaseType.easeOutExpo);
        }

        private void shiftKegs(float time, int layer, int indexToSkip = -1, bool fastForward = false)
        {
            for (int i = 0; i < this.poolKegs.Length; i++)
            {
                // indexToSkip lets ShowNextNumber leave alone the keg it has just placed at
                // points[0].
                if (!this.poolKegs[i].IsActive || i == indexToSkip)
                {
                    continue;
                }

                //рухаємо на одну позицію назад
                this.poolKegs[i].Layer = layer;
                // A keg on the last point leaves the row only during timed shifts, so instant
                // relayouts keep it.
                if (this.poolKegs[i].IndexPoint < this.points.Length - 1)
                {
                    var targetIndex = this.poolKegs[i].IndexPoint + 1;
                    this.poolKegs[i].Move(
                        this.points[targetIndex],
                        time,
                        targetIndex,
                        iTween.EaseType.easeOutExpo);
                }
                else if(time > 0)
                {       
					this.poolKegs[i].IsActive = false;
				}
            }
        }

        public void ShowNextNumber(int number, float time)
        {
            this.started = true;
            SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.NewBarrel);

            // The current slot's keg is reused for the new number, whatever it showed before.
            this.poolKegs[this.currentPoolIndex].Layer = this.frontLayer;
            this.poolKegs[this.currentPoolIndex].Number = number;
            this.poolKegs[this.currentPoolIndex].transform.position = this.points[0].position; //для анімації поступового появлення
            // Zero scale is set only for timed entries; an instant entry keeps its scale.
            if (time > 0)
            {
                this.poolKegs[this.currentPoolIndex].transform.localScale = Vector2.zero;
            }
            this.poolKegs[this.currentPoolIndex].IsActive = true;

            this.poolKegs[this.currentPoolIndex].Move(points[0], time, 0, iTween.EaseType.easeOutExpo);

            // Older kegs shift after the new one is placed. Then the slot just used becomes
            // lastPoolIndex and the pool index advances.
            this.shiftKegs(time, this.frontLayer, this.currentPoolIndex);
            this.lastPoolIndex = this.currentPoolIndex;
            this.currentPoolIndex = this.getNextPoolIndex();
        }

        private int getNextPoolIndex()
        {
            // Wraps at points.Length: with 5 points, the slots go 0, 1, 2, 3, 4, 0.
            return (this.currentPoolIndex + 1) % this.points.Length;
        }

        private int getPrevPoolIndex()
        {
            // Adding points.Length before the modulo keeps the result non-negative: from slot 0
            // with 5 points, it gives 4.
            return (this.currentPoolIndex + this.points.Length - 1) % this.points.Length;
        }

        public void SetCurrentKegLayer(int layer)
        {
            this.poolKegs[this.lastPoolIndex].Layer = layer;
        }

        public void UpdatePositions()
        {
			Debug.Log ("Update history");
            if (this.poolKegs == null)
            {
                return;
            }
            for (int i = 0; i < this.poolKegs.Length; i++)
            {
                if (this.poolKegs[i].IndexPoint >= 0)
                {
                    // Time 0 snaps each keg to the point it already holds, which may have moved
                    // with the layout.
                    this.poolKegs[i].Move(this.points[this.poolKegs[i].IndexPoint], 0,
                        this.poolKegs[i].IndexPoint, iTween.EaseType.easeOutExpo);
                }
            }

            // The gate state is re-applied with zero time, but only once a number has been shown.
            if (this.started)
            {
                if (this.gateOpen)
                {
                    this.OpenGate(0);
                }
                else
                {
                    this.CloseGate(0);
                }
            }

		}
	}
}
