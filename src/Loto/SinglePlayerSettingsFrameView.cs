/*
 * Lets the player pick players, tickets and speed for a single-player game from three sliders,
 * keeping the choice in a PlayerPrefs-backed GameSettings. Each slider reports an index into the
 * matching GameSettings interval array; its handler updates the icon and label, writes the picked
 * value into the settings, saves them at once and recomputes the difficulty percentage. Init
 * replays the saved values through the same handlers with sound off, and the play button passes
 * the current settings to OnPlayPressed.
 */
using UnityEngine;
using Loto.Models;
using System;
using Loto.Utility;

namespace Loto
{
	public class SinglePlayerSettingsFrameView : FrameView {
		public event Action<GameSettings> OnPlayPressed;

		[SerializeField]
		private ButtonViewUpDown playButton;
		[SerializeField]
		private TextMesh difficultyText;
		[SerializeField]
		private SliderSelectView playerSelect, ticketsSelect, speedSelect;
		[SerializeField]
		private SpeedIconView speedIcon;
		[SerializeField]
		private MultipleIconView playersIcon, ticketsIcon;
		[SerializeField]
		private TextMesh playersText, ticketsText, speedText;
		private PlayerPrefsClass<GameSettings> savedSettings;
		/// <summary>
		/// Gates the click sound so Init can drive the handlers silently; it is set to true once
		/// Init has replayed the saved values.
		/// </summary>
		private bool sound;

		public GameSettings Settings {
			get {
				return savedSettings.Value;
			}
		}

		protected override void Init()
		{
			base.Init ();

			savedSettings = Model.Game.Settings;
			playerSelect.OnSelectedChanged += PlayerSelect_OnSelectedChanged;
			ticketsSelect.OnSelectedChanged += TicketsSelect_OnSelectedChanged;
			speedSelect.OnSelectedChanged += SpeedSelect_OnSelectedChanged;

			sound = false;
			// Saved values become slider indices by their position in each interval array; IndexOf
			// gives -1 for a value not found there.
			playerSelect.SelectedNum = Array.IndexOf(GameSettings.IntervalPlayers, savedSettings.Value.playersCount);
			ticketsSelect.SelectedNum = Array.IndexOf(GameSettings.IntervalTickets, savedSettings.Value.ticketsCount);
			speedSelect.SelectedNum = Array.IndexOf(GameSettings.IntervalSpeed, savedSettings.Value.speed);
			// Handlers are called directly so icons, labels and the difficulty text show the saved
			// state; each also writes its value back and saves, storing the same settings again.
			SpeedSelect_OnSelectedChanged(speedSelect.SelectedNum);
			TicketsSelect_OnSelectedChanged(ticketsSelect.SelectedNum);
			PlayerSelect_OnSelectedChanged(playerSelect.SelectedNum);
			sound = true;

			playButton.Initialization(playButtonClick);
		}

		private void playButtonClick() {
			if(sound) {
				SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			}
			OnPlayPressed.SafeInvoke(savedSettings.Value);
		}

		void SpeedSelect_OnSelectedChanged(int obj)
		{
			if(sound) {
				SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			}
			speedIcon.SetSpeed(obj);
			// The interval entry is shown with an s suffix, so an entry of 5 reads as 5s.
			speedText.text = string.Format("{0}s", GameSettings.IntervalSpeed[obj]);
			savedSettings.Value.speed = GameSettings.IntervalSpeed[obj];
			savedSettings.Save();
			updateDifficultyText();
		}

		void TicketsSelect_OnSelectedChanged(int obj)
		{
			if(sound) {
				SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			}
			ticketsIcon.SetValue(obj);
			ticketsText.text = GameSettings.IntervalTickets[obj].ToString();
			savedSettings.Value.ticketsCount = GameSettings.IntervalTickets[obj];
			savedSettings.Save();
			updateDifficultyText();
		}

		void PlayerSelect_OnSelectedChanged(int obj)
		{
			if(sound) {
				SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			}
			playersIcon.SetValue(obj);
			playersText.text = GameSettings.IntervalPlayers[obj].ToString();
			savedSettings.Value.playersCount = GameSettings.IntervalPlayers[obj];
			savedSettings.Save();
			updateDifficultyText();
		}

		private void updateDifficultyText() {
			// The difficulty result is shown as a percentage, so a result of 40 reads as 40%.
			difficultyText.text = string.Format("{0}%", savedSettings.Value.CalculateDifficulty());
		}
	}
}
