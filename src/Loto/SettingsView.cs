/*
 * Settings panel with on/off toggles for music and sounds and three exclusive buttons for
 * automatic, landscape and portrait screen orientation. Init reads the current state from
 * SoundManager and Model.Screen.Orientation. From it, Init sets the toggles, their On/Off labels
 * and the highlighted orientation button, then wires the handlers. It runs once, from Awake or
 * from an earlier explicit call. Each handler plays the menu click sound and writes the new
 * setting back to the same place Init read it from.
 */
using UnityEngine;

namespace Loto
{
    public class SettingsView : MonoBehaviour
    {

        #region SerializeFields
        /// <summary>
        /// Кнопка вкл./выкл. музыки
        /// </summary>
        [SerializeField]
        private ButtonViewToggle toggleMusicButton;
        /// <summary>
        /// Кнопка вкл./выкл. звуков
        /// </summary>
        [SerializeField]
        private ButtonViewToggle toggleSoundsButton;
        /// <summary>
        /// Теккст вкл./выкл. музыки
        /// </summary>
        [SerializeField]
        private TextMesh toggleMusicText;
        /// <summary>
        /// Текст вкл./выкл. звуков
        /// </summary>
        [SerializeField]
        private TextMesh toggleSoundsText;

        /// <summary>
        /// Кнопка для автоматической смены ориентации
        /// </summary>
        [SerializeField]
        private HighlightedButtonView autoOrientationButton;
        /// <summary>
        /// Кнопка для смены ориентации в горизонтальный режим
        /// </summary>
        [SerializeField]
        private HighlightedButtonView landscapeButton;
        /// <summary>
        /// Кнопка для смены ориентации в вертикальный режим
        /// </summary>
        [SerializeField]
        private HighlightedButtonView portraitButton;
        #endregion



        #region Overriden methods

        /// <summary>
        /// Проверка на инициализацию
        /// </summary>
        private bool inited;
        
        public void Init()
        {
            // Guard so a call from Awake after an explicit Init does not repeat the setup.
            if (inited)
            {
                return;
            }

            inited = true;
            // Music and sound controls are set up only when both toggles are assigned; the two
            // label fields must then be assigned as well.
            if (toggleMusicButton != null && toggleSoundsButton != null)
            {
                toggleMusicButton.Initialization(toggleMusic, SoundManager.MusicEnabled);
                toggleSoundsButton.Initialization(toggleSounds, SoundManager.SoundEnabled);

                // Labels use the localized *On or *Off string for the current state.
                toggleMusicText.text = TextManager.GetString(SoundManager.MusicEnabled ? "*On" : "*Off");
                toggleSoundsText.text = TextManager.GetString(SoundManager.SoundEnabled ? "*On" : "*Off");
            }

            // Likewise, the orientation buttons are wired only if all three exist.
            if (autoOrientationButton != null && landscapeButton != null && portraitButton != null)
            {
                autoOrientationButton.Initialization(changeOrientationToAuto);
                landscapeButton.Initialization(changeOrientationToLandscape);
                portraitButton.Initialization(changeOrientationToPortrait);

                // Only the button matching the stored orientation is highlighted; any other
                // orientation value leaves all three unhighlighted.
                switch (Model.Screen.Orientation)
                {
                    case ScreenOrientation.AutoRotation:
                        autoOrientationButton.Highlight(0, iTween.EaseType.easeOutCubic);
                        break;
                    case ScreenOrientation.Landscape:
                        landscapeButton.Highlight(0, iTween.EaseType.easeOutCubic);
                        break;
                    case ScreenOrientation.Portrait:
                        portraitButton.Highlight(0, iTween.EaseType.easeOutCubic);
                        break;
                }
            }
        }

        // Use this for initialization
        private void Awake()
        {
            Init();
        } 
        #endregion


        #region Действия на нажатие кнопок
        /// <summary>
        /// Переключить отображение музыки
        /// </summary>
        /// <param name="val"></param>
        private void toggleMusic(bool val)
        {
            // The click plays first. Then the flag is stored, playback is resumed or stopped to
            // match it, and the label is updated.
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            SoundManager.MusicEnabled = val;
            if (val)
            {
                SoundManager.ResumeOrStartMusic();
            }
            else
            {
                SoundManager.StopMusic();
            }
            toggleMusicText.text = TextManager.GetString(val ? "*On" : "*Off");
        }

        /// <summary>
        /// Переключить отображение звуков
        /// </summary>
        /// <param name="val"></param>
        private void toggleSounds(bool val)
        {
            // Unlike toggleMusic, the flag is stored before the click sound is requested.
            SoundManager.SoundEnabled = val;
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            toggleSoundsText.text = TextManager.GetString(val ? "*On" : "*Off");
        }
        #endregion

        #region Смена ориентации
        /// <summary>
        /// Включить автоматическую подстройку ориентации
        /// </summary>
        private void changeOrientationToAuto()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            // Writes the value Init reads to decide which orientation button to highlight.
            Model.Screen.Orientation = ScreenOrientation.AutoRotation;
        }

        /// <summary>
        /// Сменить ориентацию на горизонтальную
        /// </summary>
        private void changeOrientationToLandscape()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            // Same pattern as changeOrientationToAuto, storing Landscape.
            Model.Screen.Orientation = ScreenOrientation.Landscape;
        }

        /// <summary>
        /// Сменить ориентацию на вертикальную
        /// </summary>
        private void changeOrientationToPortrait()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            // Same pattern, storing Portrait.
            Model.Screen.Orientation = ScreenOrientation.Portrait;
        }
        #endregion
    }
}
