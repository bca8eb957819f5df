/*
 * A single persistent ScreenManager switches scenes behind a black cover. GoToScene starts a
 * coroutine that fades the cover in, starts the loader and fades the cover out. It then loads the
 * scene asynchronously and waits out the minimum duration. Finally it fades the cover in again,
 * stops the loader and fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Loto { 
    public class ScreenManager : MonoBehaviour
    {
        [SerializeField]
        private FadeSprite m_blackScreenCover;

        [SerializeField]
        private LoaderAnimation loaderAnimation;

        [SerializeField]
        private float m_minDuration = 1.5f;

        private static ScreenManager instance;
        public static ScreenManager Instance { get { return instance; } }

        private void Awake()
        {
            Initialization();
        }

        public void Initialization()
        {
            // A later copy destroys only this component and leaves its GameObject in place, so the
            // first instance stays in charge.
            if (instance != null)
            {
                Destroy(this);
                return;
            }
            DontDestroyOnLoad(gameObject);
            instance = this;
        }

        public void GoToScene(string sceneName)
        {
            StartCoroutine(LoadSceneAsync(sceneName));
        }

        public IEnumerator LoadSceneAsync (string sceneName)
        {
            yield return StartCoroutine(m_blackScreenCover.FadeIn());
            loaderAnimation.Play();
            yield return StartCoroutine(m_blackScreenCover.FadeOut());

            // The minimum time counts from after the first fade, so with a 1.5 s minimum a 0.3 s
            // load still waits about 1.2 s more.
            float endTime = Time.time + m_minDuration;

            yield return SceneManager.LoadSceneAsync(sceneName);
            while (Time.time < endTime)
            {
                yield return null;
            }

            yield return StartCoroutine(m_blackScreenCover.FadeIn());
            loaderAnimation.Stop();
            yield return StartCoroutine(m_blackScreenCover.FadeOut());
        }
    }
}
