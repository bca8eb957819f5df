/*
 * Checks that settings built from extreme inputs come back within bounds with the expected
 * difficulty, and that saved settings are stored under the current Engine.DataFolder.
 */
using System.IO;
using Loto.Models;
using Loto.Utility;
using UnityEngine;
using Xunit;

namespace Loto.Tests
{
    // The single-game settings: kept inside their intervals, their difficulty, and kept across a reload.
    [Collection("TextManager")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsStayInTheirIntervalsAndGiveTheDifficulty()
        {
            // Inputs at the low end and above the top come back as 2 players, 1 ticket and speed
            // 4, for a difficulty of 41.
            var easiest = new GameSettings(0, 0, 10);
            Assert.Equal((2, 1, 4f), (easiest.playersCount, easiest.ticketsCount, easiest.speed));
            Assert.Equal(6 + 20 + 15, easiest.CalculateDifficulty());
            // The opposite extremes give 6 players, 4 tickets and speed 1.5, raising the
            // difficulty to 200.
            var hardest = new GameSettings(9, 9, 0);
            Assert.Equal((6, 4, 1.5f), (hardest.playersCount, hardest.ticketsCount, hardest.speed));
            Assert.Equal(30 + 80 + 90, hardest.CalculateDifficulty());
        }

        [Fact]
        public void SavedSettingsSurviveAReload()
        {
            string first = Directory.CreateTempSubdirectory("loto").FullName;
            Engine.DataFolder = first;
            new PlayerPrefsClass<GameSettings>(GameSettings.PlayerPrefsKey, new GameSettings()).Value = new GameSettings(5, 2, 2);
            Engine.DataFolder = Directory.CreateTempSubdirectory("loto").FullName;
            // A fresh folder has no saved entry, so the default settings, with 3 players, are
            // read.
            Assert.Equal(3, new PlayerPrefsClass<GameSettings>(GameSettings.PlayerPrefsKey, new GameSettings()).Value.playersCount);
            // Switching back to the first folder finds the saved settings again.
            Engine.DataFolder = first;
            var loaded = new PlayerPrefsClass<GameSettings>(GameSettings.PlayerPrefsKey, new GameSettings()).Value;
            Assert.Equal((5, 2, 2f), (loaded.playersCount, loaded.ticketsCount, loaded.speed));
        }
    }
}
