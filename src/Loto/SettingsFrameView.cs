/*
 * Builds the settings screen: Init wires three on/off toggles (big tickets, music, sounds), two
 * language buttons and three orientation buttons, then sets their labels and highlights from the
 * current stored state. Each handler plays the menu click, applies its change to the sound
 * manager, text manager or screen model, and refreshes its own label. The big-tickets toggle only
 * raises OnBigTicketsToggle and leaves storing the value to whoever listens.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class SettingsFrameView : FrameView {
		/// <summary>
		/// Raised with the new state when the tickets toggle changes; this class doesn't write
		/// Model.Game.UseBigTickets itself, so the stored value only changes if a listener updates
		/// it.
		/// </summary>
		public event Action<bool> OnBigTicketsToggle;

		[SerializeField]
		private ButtonViewToggle toggleMusicButton, toggleSoundsButton, toggleTicketsButton;
		[SerializeField]
		private TextMesh versionText, toggleMusicText, toggleSoundsText, toggleTicketsText;
		[SerializeField]
		private HighlightedButtonView ruButton, enButton, autoOrientationButton, landscapeButton, portraitButton;

		protected override void Init ()
		{
			base.Init ();
			// The menu sound manager is set up before any button is wired, because every handler
			// below plays its click through SoundManager<MenuSoundPackage>.
			SoundManager<MenuSoundPackage>.Init(FindObjectOfType<MenuSoundManager>());

			toggleTicketsButton.Initialization(toggleTickets, Model.Game.UseBigTickets);
			toggleMusicButton.Initialization(toggleMusic, SoundManager.MusicEnabled);
			toggleSoundsButton.Initialization(toggleSounds, SoundManager.SoundEnabled);

			toggleTicketsText.text = TextManager.GetString(Model.Game.UseBigTickets ? "*On" : "*Off");
			toggleMusicText.text = TextManager.GetString(SoundManager.MusicEnabled ? "*On" : "*Off");
			toggleSoundsText.text = TextManager.GetString(SoundManager.SoundEnabled ? "*On" : "*Off");

			ruButton.Initialization(changeToRU);
			enButton.Initialization(changeToEN);
			versionText.text = string.Format("v.{0}", Application.version);
			// Only the exact saved value English highlights the EN button; any other value,
			// including no saved value, highlights RU.
			if(PlayerPrefs.GetString("language") == "English")
				enButton.Highlight();
			else
				ruButton.Highlight();

			autoOrientationButton.Initialization(changeOrientationToAuto);
			landscapeButton.Initialization(changeOrientationToLandscape);
			portraitButton.Initialization(changeOrientationToPortrait);

			// Only these three orientations have a button, so any other stored orientation leaves
			// all three unhighlighted.
			switch(Model.Screen.Orientation) {
			case ScreenOrientation.AutoRotation:
				autoOrientationButton.Highlight();
				break;
			case ScreenOrientation.LandscapeLeft:
				landscapeButton.Highlight();
				break;
			case ScreenOrientation.Portrait:
				portraitButton.Highlight();
				break;
			}
		}

		void toggleTickets(bool val)
		{
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnBigTicketsToggle.SafeInvoke(val);
			
			toggleTicketsText.text = TextManager.GetString(val ? "*On" : "*Off");
		}

		void toggleMusic(bool val)
		{
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);

			SoundManager.MusicEnabled = val;

			// Turning music on resumes or starts the track and turning it off stops it, so the
			// flag and the playing state change together.
			if(val) {
				SoundManager<MenuSoundPackage>.ResumeOrStartMusic();
			} else {
				SoundManager<MenuSoundPackage>.StopMusic();
			}
			
			toggleMusicText.text = TextManager.GetString(val ? "*On" : "*Off");
		}

		void toggleSounds(bool val)
		{	
			// The new setting is stored before the click is requested, so the click plays under
			// the value just chosen rather than the old one.
			SoundManager.SoundEnabled = val;
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			toggleSoundsText.text = TextManager.GetString(val ? "*On" : "*Off");
		}

		void changeToRU()
		{
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			// Nothing happens if this language is already loaded; otherwise found texts are
			// reverted while the old language is still loaded, then the new one is loaded and
			// applied to them.
			if(TextManager.LoadedLanguage != "Russian") {
				TextManager.DetranslateAllFoundTexts();
				TextManager.LoadLanguage("Russian");
				TextManager.TranslateAllFoundTexts();
			}
		}

		void changeToEN()
		{
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			if(TextManager.LoadedLanguage != "English") {
				TextManager.DetranslateAllFoundTexts();
				TextManager.LoadLanguage("English");
				TextManager.TranslateAllFoundTexts();
			}
		}

		void changeOrientationToAuto()
		{
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			Model.Screen.Orientation = ScreenOrientation.AutoRotation;
		}

		void changeOrientationToLandscape()
		{
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			Model.Screen.Orientation = ScreenOrientation.LandscapeLeft;
		}

		void changeOrientationToPortrait()
		{	
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			Model.Screen.Orientation = ScreenOrientation.Portrait;
		}
	}
}
