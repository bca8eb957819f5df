/*
 * Base for the scene sound managers: the last instance to run init becomes the active one, and the
 * static methods forward to it, doing nothing when none is active. Sound and music switches
 * persist as PlayerPrefsBool values that default to on. Effects play as one-shots on soundPlayer,
 * while music is started, paused, resumed or stopped on musicPlayer, which is also the only source
 * the volume methods touch.
 */
namespace Loto
{
    using UnityEngine;
    using Loto.Utility;

    public abstract class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Shared by every subclass, so only one manager is active at a time, and whichever ran
        /// init last wins.
        /// </summary>
        private static SoundManager activeInstance;

        private PlayerPrefsBool soundEnabled;
        private PlayerPrefsBool musicEnabled;

        /// <summary>
        /// Nothing here assigns these sources; they must be set before the play methods run.
        /// </summary>
        protected AudioSource soundPlayer;
        protected AudioSource musicPlayer;

        protected abstract SoundPackage getSoundPackage();

        #region Properties
        public static bool SoundEnabled
        {
            get
            {
                // With no active instance, both switches read as off and writes are dropped;
                // changing a switch does not stop audio that is already playing.
                return activeInstance == null ? false : activeInstance.soundEnabled.Value;
            }
            set
            {
				if (activeInstance != null)
				{
					activeInstance.soundEnabled.Value = value;
				}
            }
        }

        public static bool MusicEnabled
        {
            get
            {
                return activeInstance == null ? false : activeInstance.musicEnabled.Value;
            }
            set
            {
				if (activeInstance != null)
				{
					activeInstance.musicEnabled.Value = value;
				}
            }
        }
        #endregion

        /// <summary>
        /// A subclass calling this registers itself as active and loads the persisted switches.
        /// </summary>
        protected virtual void init()
        {
            activeInstance = this;
            this.soundEnabled = new PlayerPrefsBool("SoundEnabled", true);
            this.musicEnabled = new PlayerPrefsBool("MusicEnabled", true);
        }

        #region Methods
        protected void playSound(AudioClip clip)
        {
            if (SoundEnabled && clip != null)
                this.soundPlayer.PlayOneShot(clip);
        }

        protected void playMusic(float delay = 0f)
        {
            if (MusicEnabled)
                this.musicPlayer.PlayDelayed(delay);
            // The ad check runs whatever the music switch says, so music started during an ad is
            // paused at once.
            if (AdController.Instance.ShowingAd)
                this.musicPlayer.Pause();
        }

        protected void pauseMusic()
        {
            this.musicPlayer.Pause();
        }

        protected void stopMusic()
        {
            this.musicPlayer.Stop();
        }

        protected void resumeOrStartMusic()
        {
            // A playback position above zero is resumed; at zero, music starts through playMusic
            // with its switch and ad checks.
            if (this.musicPlayer.time > 0)
                this.resumeMusic();
            else
                this.playMusic();
        }

        protected void resumeMusic()
        {
            if (MusicEnabled)
                if (!this.musicPlayer.isPlaying)
                    this.musicPlayer.UnPause();
        }
		
        #region Static
        public static void PlaySound(AudioClip clip)
        {
            if (SoundManager.activeInstance == null)
                return;
            SoundManager.activeInstance.playSound(clip);
        }

        public static void PlayMusic(float delay = 0f)
        {
            if (SoundManager.activeInstance == null)
                return;
            SoundManager.activeInstance.playMusic(delay);
        }

        public static void PauseMusic()
        {
            if (SoundManager.activeInstance == null)
                return;
            SoundManager.activeInstance.pauseMusic();
        }

        public static void StopMusic()
        {
            if (SoundManager.activeInstance == null)
                return;
            SoundManager.activeInstance.stopMusic();
        }

        public static void ResumeOrStartMusic()
        {
            if (SoundManager.activeInstance == null)
                return;
            SoundManager.activeInstance.resumeOrStartMusic();
        }

        public static void ResumeMusic()
        {
            if (SoundManager.activeInstance == null)
                return;
            SoundManager.activeInstance.resumeMusic();
        }

        /// <summary>
        /// Unlike the other static methods, this needs an active instance.
        /// </summary>
        public static SoundPackage GetSoundPackage()
        {
            return SoundManager.activeInstance.getSoundPackage();
        }

        public static float GetVolume()
        {
            // Returns 0 when no manager is active; otherwise it returns the music source volume.
            if (SoundManager.activeInstance == null)
                return 0;

            return SoundManager.activeInstance.musicPlayer.volume;
        }
        public static void AdjustVolume(float volume)
        {
            if (SoundManager.activeInstance == null)
                return;

            SoundManager.activeInstance.musicPlayer.volume = volume;
        }
        #endregion
        #endregion
    }
}
