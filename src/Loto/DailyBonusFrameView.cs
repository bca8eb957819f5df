/*
 * Daily bonus frame. Init fills one field per day with that day's silver amount and hides the take
 * button. SetDay marks the days up to the current one and shows the button only when the bonus can
 * be claimed. Pressing the button hides it and raises OnTakeBonusClicked. The Update methods write
 * the collection bonus and the day's totals.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class DailyBonusFrameView : FrameView
    {
        public event Action OnTakeBonusClicked;

        [SerializeField]
        private DailyBonusFieldView[] Fields;

        [SerializeField]
        private BonusTrackerSmall SmallTracker;

        [SerializeField]
        private ButtonView ButtonTake;

        [SerializeField]
        private TextMesh CollectionsGold, CollectionsSilver, TotalGold, TotalSilver;

        [SerializeField]
        private TextMesh CurrentDayTextMesh;

        protected override void Init()
        {
            base.Init();
            for (int i = 0; i < Fields.Length; i++)
            {
                // silverCoinsCount needs at least Fields.Length entries, one per day slot.
                Fields[i].Initialization(Data.DailyBonus.silverCoinsCount[i]);
            }

            ButtonTake.Initialization(OnTakeClick);
            ButtonTake.gameObject.SetActive(false);
        }

        public void UpdateCollectionsBonuses(int silverBonus, int goldBonus)
        {
            CollectionsGold.text = string.Format("+{0}", goldBonus);
            CollectionsSilver.text = string.Format("+{0}", silverBonus);
        }

        public void UpdateTotal(int currentDay, int silverBonus, int goldBonus)
        {
            // The total is the collection bonus plus the day's base amount. Day 2 with a silver
            // bonus of 10 and silverCoinsCount[2] of 50 shows +60.
            int gold = (goldBonus + Data.DailyBonus.goldCoinsCount[currentDay]);
            int silver = (silverBonus + Data.DailyBonus.silverCoinsCount[currentDay]);
            TotalGold.text = string.Format("+{0}", gold);
            TotalSilver.text = string.Format("+{0}", silver);
        }

        public void UpdateAll(int currentDay, int silverBonus, int goldBonus)
        {
            UpdateCollectionsBonuses(silverBonus, goldBonus);
            UpdateTotal(currentDay, silverBonus, goldBonus);
        }

        private void OnTakeClick()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            ButtonTake.gameObject.SetActive(false);
            DelegateExtension.SafeInvoke(OnTakeBonusClicked);
        }

        public void SetDay(int lvl, bool available = true)
        {
            // lvl is zero-based, so lvl 0 is labelled as day 1.
            CurrentDayTextMesh.text = string.Format("{0} {1}", TextManager.GetString("*Day"), lvl + 1);
            SmallTracker.Initialization(lvl);
            for (int i = 0; i < Fields.Length; i++)
            {
                // Days before lvl become Active. Day lvl becomes Gold when available and Active
                // when not, and the take button follows available. If lvl is past the last field,
                // the break is never reached and the button keeps its state.
                if (i == lvl)
                {
                    Fields[i].SetState(available ? DailyBonusFieldView.State.Gold : DailyBonusFieldView.State.Active);
                    ButtonTake.gameObject.SetActive(available);
                    break;
                }
                else
                {
                    Fields[i].SetState(DailyBonusFieldView.State.Active);
                }
            }
            // Every later day is set Inactive.
            for (int i = lvl + 1; i < Fields.Length; i++)
                Fields[i].SetState(DailyBonusFieldView.State.Inactive);
        }

        public void GetBonus(int lvl)
        {
            // Marks the slot before lvl, clamped to 0. For example, lvl 3 updates field 2 and
            // tracker day 2, and lvl 0 updates slot 0.
            Fields[lvl > 0 ? lvl - 1 : 0].SetState(DailyBonusFieldView.State.Active);
            SmallTracker.DaysRenderers[lvl > 0 ? lvl - 1 : 0].sprite = SmallTracker.ActiveSprite;
        }
    }
}
