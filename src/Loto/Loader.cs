/*
 * Loads a scene behind a black cover. GoToScene starts the coroutine, which waits at least
 * m_minDuration and then loads the scene asynchronously. It shows the cover fully opaque for half
 * a second, waits for its fade-out to finish, and then destroys this loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Loto
{
    public class Loader : MonoBehaviour
    {
        [SerializeField]
        private FadeSprite m_blackScreenCover;

        [SerializeField]
        private float m_minDuration = 1.5f;

        public void Awake()
        {
            // Keeps the loader alive through the scene load it starts, so the coroutine can run to
            // the end.
            DontDestroyOnLoad(gameObject);
        }

        public void GoToScene(string sceneName)
        {
            StartCoroutine(LoadSceneAsync(sceneName));
        }

        public IEnumerator LoadSceneAsync(string sceneName)
        {
            var endTime = Time.time + m_minDuration;
            while (Time.time < endTime) { yield return null; }

            var scene = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
            yield return scene;

            if (scene.isDone)
            {
                m_blackScreenCover.spr.enabled = true;
                m_blackScreenCover.spr.color = new Color(0f, 0f, 0f, 1f);
                yield return new WaitForSeconds(0.5f);
            }

            yield return StartCoroutine(m_blackScreenCover.FadeOut());
            // Each loader serves a single transition and then destroys itself.
            Destroy(gameObject);
        }
    }
}
