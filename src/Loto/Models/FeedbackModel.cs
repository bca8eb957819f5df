/*
 * Remembers when feedback was last requested and reports when at least one calendar month has
 * passed since then.
 */
using Loto.Utility;
using System;

namespace Loto.Models
{
    public class FeedbackModel
    {
        PlayerPrefsDate lastDate;
        #region Constructor
        public FeedbackModel()
        {
            // While the default DateTime.MinValue is in effect, the one-month check passes.
            lastDate = new PlayerPrefsDate("feedback.date", DateTime.MinValue);
            lastDate.Save();
        }
        #endregion

        #region Methods
        public bool CheckFeedbackDate() => lastDate.Value.AddMonths(1) <= DateTime.Now;

        public void UpdateFeedbackDate()
        {
            lastDate.Value = DateTime.Now;
            lastDate.Save();
        }
        #endregion
    }
}
