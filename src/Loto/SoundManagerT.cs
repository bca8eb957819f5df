/*
 * Gives each sound-package type T its own static manager. On init, the manager adds two
 * AudioSources when none exist and a T component when none is assigned, runs the base setup, and
 * then publishes itself. Sounds therefore stays null until some manager of that type has
 * initialized.
 */
using UnityEngine;

namespace Loto
{
    /// <summary>
    /// The typed front of SoundManager: registers itself as the active manager and holds its scene's package.
    /// </summary>
    public abstract class SoundManager<T> : SoundManager where T : SoundPackage
    {
        private static SoundManager<T> instance;

        [SerializeField]
        private T sounds;

        public static T Sounds
        {
            get { return instance == null ? null : instance.sounds; }
        }

        public static void Init(SoundManager<T> manager)
        {
            if (manager != null)
                manager.init();
        }

        protected override void init()
        {
            if (soundPlayer == null)
            {
                soundPlayer = gameObject.AddComponent<AudioSource>();
                musicPlayer = gameObject.AddComponent<AudioSource>();
            }
            if (sounds == null)
                sounds = gameObject.AddComponent<T>();
            base.init();
            // Set last, after the base setup; the most recent manager to init replaces any earlier
            // one.
            instance = this;
        }

        protected override SoundPackage getSoundPackage()
        {
            return sounds;
        }

        /// <summary>
        /// Init can run the same setup before Awake; the null checks keep a second run from adding
        /// more sources or packages.
        /// </summary>
        protected void Awake()
        {
            init();
        }
    }
}
