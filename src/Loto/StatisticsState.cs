/*
 * Shows statistics read from player prefs under StatisticsModel.PlayerPrefsKey, defaulting to an
 * empty model.
 */
using Loto.Models;
using Loto.Utility;

namespace Loto
{
    public class StatisticsState : MenuState<StatisticsFrameView>
    {
        private PlayerPrefsClass<StatisticsModel> statistics;

        public StatisticsState(StatisticsFrameView frame)
        {
            SpecialFrame = frame;

            statistics = new PlayerPrefsClass<StatisticsModel>(StatisticsModel.PlayerPrefsKey, new StatisticsModel());

            frame.SetValues(statistics.Value);
        }

        public static string StateName
        {
            get { return "StatisticsState"; }
        }

        public override string Name
        {
            get { return StateName; }
        }

        /// <summary>
        /// Reloads from prefs on every entry, so values saved elsewhere while this state was
        /// inactive are shown instead of the copy read in the constructor.
        /// </summary>
        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);

            statistics.Load(new StatisticsModel());

            SpecialFrame.SetValues(statistics.Value);
        }
    }
}
