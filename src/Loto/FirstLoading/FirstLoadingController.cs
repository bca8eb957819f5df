/*
 * Sets up the first loading screen. It registers a single FirstLoadingState, which becomes the
 * current state because it is the first one added, and shows one random translated hint. The
 * loading text, hints and login buttons stay hidden until the state asks for them. The state's
 * events show the buttons or load the main menu, and the two login buttons call the state's login
 * actions.
 */
using System;
using UnityEngine;
using Loto;
using UnityEngine.UI;

namespace Loto.FirstLoading
{
    public class FirstLoadingController : Controller
    {
        public ButtonView loginVkontakte;
        public ButtonView loginGuest;
        public TextMesh loading_t;
        public GameObject hints;
        public Loader loader;
        public Text hint;

        private string[] hintTexts = new string[]
        {
            "*After purchasing any amount of coins, all ads will be removed",
            "*Play Loto every day to get the maximum daily bonus",
            "*Sign in with social network account to keep your progress safe",
            "*The more tickets you have, the higher your chance to win",
            "*Use Lamp special ability to highlight current numbers",
            "*Use Crossed barrel special ability to place token on the missed number",
            "*Autoplace token special ability will place tokens on the next revealed number (if exists)",
            "*Using the special abilities increase your chances of winning"
        };

        /// <summary>
        /// Runs from the base Start and replaces base.Init, which is not called, so the input,
        /// network and frame-rate setup there does not happen on this screen.
        /// </summary>
        public override void Init()
        {
            FirstLoadingState firstLoadingState = new FirstLoadingState();
            this.AddState(firstLoadingState);
            // The integer Random.Range excludes its upper bound, so with eight hints the index
            // runs from 0 to 7.
            hint.text = TextManager.GetString(hintTexts[UnityEngine.Random.Range(0, hintTexts.Length)]);
            loading_t.gameObject.SetActive(false);
            hints.SetActive(false);
            EnableButtons(false);
            firstLoadingState.OnGoToMenu += LoadMenuScene;
            firstLoadingState.OnShowButtons += EnableButtons;

            loginVkontakte.Initialization(firstLoadingState.LoginVkontakte);
            loginGuest.Initialization(firstLoadingState.LoginGuest);
        }

        private void EnableButtons(bool isEnabled)
        {
            Debug.LogFormat("ENABLE BUTTONS {0}", isEnabled);
            loginVkontakte.gameObject.SetActive(isEnabled);
            loginGuest.gameObject.SetActive(isEnabled);
        }

        private void OnLoginGuest()
        {
            LoadMenuScene();
        }

        /// <summary>
        /// Reveals the hints and loading text before asking the loader to open the main_menu scene.
        /// </summary>
        private void LoadMenuScene()
        {
            Debug.Log("LOGIN VK: " + Model.Authorization.VK.IsLoggedIn);
            ShowTips();
            loading_t.gameObject.SetActive(true);
            loader.GoToScene("main_menu");
        }

        private void ShowTips()
        {
            hints.SetActive(true);
        }
    }
}
