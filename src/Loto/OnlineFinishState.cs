/*
 * Shows the results of an online game. Bank, ranks, experience, levels and chests arrive
 * separately through the Got* methods and initWinners; each is stored as a nullable and followed
 * by updateVals, which redraws the bonus slots only while the state is active. On entry, the exit
 * button stays hidden for the ad delays, and once no ad is showing, level animation is enabled,
 * the values are redrawn and the pending-chests event is raised. The level bar is set up once from
 * the billing response and animated once every experience value is present.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Loto
{
    public class OnlineFinishState : GameMenuState<OnlineFinishMenuView>
    {
        public OnlineFinishState() : base() { }
        public OnlineFinishState(OnlineFinishMenuView menu,
            Action<GameObject, Action> slideDownAction, Action<GameObject> slideUpAction) : base()
        {
            Init(menu, slideDownAction, slideUpAction);
        }

        public static string StateName { get { return "OnlineFinishState"; } }

        public override string Name
        {
            get { return StateName; }
        }

        /// <summary>
        /// Null means the value has not arrived yet.
        /// </summary>
        int? startRank, finishRank, startLevel, finishLevel, startExp, finishExp;
        int[] expLevels = null;
        int? bank;
        string chests;
        int? winning;
        /// <summary>
        /// Set once the level bar is set up, so it is never set up twice.
        /// </summary>
        bool levelInited = false;

        bool active = false;

        /// <summary>
        /// Set only after the ad wait, so the level bar cannot animate while an ad may be showing.
        /// </summary>
        bool animateLevel = false;
        bool animatedLevel = false;

        public event Action OnShowPendingChests;

        public override void Init(OnlineFinishMenuView menu, Action<GameObject, Action> slideDownAction, Action<GameObject> slideUpAction)
        {
            base.Init(menu, slideDownAction, slideUpAction);
            active = false;
            ClearValues();            
            // Every avatar slot starts hidden until initWinners fills it.
            for (int i = 0; i < menu.AvatarFinishViews.Length; ++i)
                menu.AvatarFinishViews[i].gameObject.SetActive(false);
        }

        public void ClearValues()
        {
            startRank = finishRank = startLevel = finishLevel = startExp = finishExp = null;
            expLevels = null;
            chests = null;
            bank = null;
            winning = null;
            levelInited = false;
            animateLevel = false;
            animatedLevel = false;
        }

        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);
            active = true;
            updateVals();
            menu.ShowExitButton(false);
            // The wait runs as a coroutine on the menu view and lasts AdDelay plus AfterAdDelay.
            menu.StartCoroutine(waitForAdClose(GameController.AdDelay + GameController.AfterAdDelay));            
        }

        IEnumerator waitForAdClose(float time)
        {
            yield return new WaitForSeconds(time);
            menu.ShowExitButton(true);
            yield return new WaitWhile(() => AdController.Instance.ShowingAd);

            animateLevel = true;            
            updateVals();
            OnShowPendingChests.SafeInvoke();
        }

        public override void OnExit(State newState)
        {           
            base.OnExit(newState);
            active = false;
        }

        /// <summary>
        /// GotBank must run first, since casting a null bank to float throws. The bank is scaled to
        /// one percent, so with a bank of 1000 a share of 50 gives 500. Null entries are skipped,
        /// and only shares won by a HumanPlayer are added to winning.
        /// </summary>
        public void initWinners(Player[] winners)
        {
            winning = 0;
            float bank = (float)this.bank;
            bank *= 0.01f;
            for (int i = 0; i < winners.Length; ++i)
            {
                if (winners[i] == null) continue;
                int winSum = Convert.ToInt32(Data.Win.percents[i] * bank);
                menu.AvatarFinishViews[i].gameObject.SetActive(true);
                menu.AvatarFinishViews[i].Initialization(winners[i].AvatarView.Avatar, winners[i].AvatarView.Name,
                    string.Format("+{0}", winSum), i);

                if (winners[i] is HumanPlayer)
                    this.winning += winSum;
            }
            // Slots past the winners array are hidden.
            for(int i = winners.Length; i < menu.AvatarFinishViews.Length; ++i)
                menu.AvatarFinishViews[i].gameObject.SetActive(false);
            updateVals();
        }

        private void updateVals()
        {
            // Values that arrive while the state is inactive are only stored, and OnEnter draws
            // them later.
            if (!active) return;
            // The lifted subtraction is null if either rank is missing, which shows 0. Otherwise
            // it is start minus finish, so going from 120 to 115 shows +5.
            InitRanking(0, startRank - finishRank ?? 0);
            InitCoins(1, winning ?? 0);
            InitExp(2, finishExp - startExp ?? 0);
            InitChest(3, chests != null);
            // Experience inside the current level is counted from exps[0]. For example, exp 350
            // with exps [300, 500] gives 50 of 200.
            if (!levelInited && startLevel.HasValue && Model.Authorization.Billing.LastResponse != null
                    && Model.Authorization.Billing.LastResponse.exps != null && Model.Authorization.Billing.LastResponse.exps.Length >= 2)
            {
                levelInited = true;
                int exp =  Model.Authorization.Billing.LastResponse.exp - Model.Authorization.Billing.LastResponse.exps[0];
                int maxExp = Model.Authorization.Billing.LastResponse.exps[1] - Model.Authorization.Billing.LastResponse.exps[0];
                menu.LevelBar.Initialization(startLevel.Value, exp, maxExp);
            }

            // The animation runs only once and needs both experience values, the finish level, the
            // initialised bar, the end of the ad wait and the level table.
            if (!animatedLevel && startExp.HasValue && finishExp.HasValue && finishLevel.HasValue && levelInited && animateLevel && expLevels != null)
            {
                animatedLevel = true;
                menu.LevelBar.AnimateProgress(finishExp.Value - startExp.Value, expLevels);
            }                
        }

        private void InitRanking(int index, int ranking)
        {
            menu.FinishBonuses[index].Sprite = menu.RankBonusSprite;
            menu.FinishBonuses[index].TopText = TextManager.GetString("*RATING");
            // Positive values get a plus sign; zero and negatives are printed as they are.
            menu.FinishBonuses[index].BottomText = ranking > 0 ? string.Format("+{0}", ranking) : ranking.ToString();
        }

        private void InitCoins(int index, int playerMoney)
        {
            menu.FinishBonuses[index].Sprite = menu.CoinsBonusSprite;
            menu.FinishBonuses[index].TopText = TextManager.GetString("*COINS");
            menu.FinishBonuses[index].BottomText = string.Format("+{0}", playerMoney);
        }

        private void InitChest(int index, bool earned)
        {
            // The chest slot is shown only once a chests string has been received.
            if(!earned)
            {
                menu.FinishBonuses[index].gameObject.SetActive(false);
                return;
            }
            menu.FinishBonuses[index].gameObject.SetActive(true);
            menu.FinishBonuses[index].Sprite = menu.ChestBonusSprite;
            menu.FinishBonuses[index].TopText = string.Empty;
            menu.FinishBonuses[index].BottomText = TextManager.GetString("*Chest");
        }

        private void InitExp(int index, int exp)
        {
            menu.FinishBonuses[index].Sprite = menu.ExpBonusSprite;
            menu.FinishBonuses[index].TopText = string.Empty;
            menu.FinishBonuses[index].BottomText = exp > 0 ? string.Format("+{0}", exp) : exp.ToString();
        }

        public void GotBank(int bank)
        {
            this.bank = bank;
            updateVals();
        }

        public void GotStartRank(int rank)
        {
            startRank = rank;
            updateVals();
        }

        public void GotFinishRank(int rank)
        {
            finishRank = rank;
            updateVals();
        }

        public void GotStartExp(int exp)
        {
            startExp = exp;
            updateVals();
        }

        public void GotFinishExp(int exp)
        {
            finishExp = exp;
            updateVals();
        }

        public void GotStartLevel(int level)
        {
            startLevel = level;
            updateVals();
        }

        public void GotFinishLevel(int level)
        {
            finishLevel = level;
            updateVals();
        }

        public void GotExpLevels(int[] levels)
        {
            expLevels = levels;
            updateVals();
        }

        public void GotChests(string chests)
        {            
            this.chests = chests;
            // The pending chests are saved before the redraw shows the chest slot.
            Model.Chests.SavePendingChests(chests);
            updateVals();
        }
    }
}
