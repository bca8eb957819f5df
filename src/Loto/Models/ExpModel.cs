/*
 * Stores the player's experience progress under the "exp" key. A fresh default starts at level 1
 * with 100 as the next-level threshold, and InitExp overwrites all four values at once and saves
 * them.
 */
using Loto.Utility;
using System;

namespace Loto.Models
{
    [Serializable]
    public class ExpData : SerializableBase<ExpData>
    {
        public int CurrentExp;
        public int CurrentLevelExp;
        public int CurrentLevel = 1;
        public int NextLevelExp = 100;
    }

    public class ExpModel : PlayerPrefsModel<ExpData>
    {
        #region Properties
        public override string PlayerPrefsKey
        {
            get { return "exp"; }
        }
        #endregion

        #region IModel
        public override void InitDefault()
        {
            data = new ExpData();
        }
        #endregion

        /// <summary>
        /// Values are stored as given, with no range check, and saved immediately.
        /// </summary>
        public void InitExp(int exp, int lvl, int currentLvlExp, int nextLvlExp)
        {
            data.CurrentExp = exp;
            data.CurrentLevel = lvl;
            data.CurrentLevelExp = currentLvlExp;
            data.NextLevelExp = nextLvlExp;
            Save();
        }
    }
}
