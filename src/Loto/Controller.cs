using UnityEngine;
using System.Collections.Generic;

namespace Loto
{
    public class Controller : MonoBehaviour
    {
        protected Dictionary<string, State> allStates = new Dictionary<string, State>();
        private string currentStateName;
        protected void AddState(State s)
        {
            allStates.Add(s.Name, s);
            if (allStates.Count == 1)
                this.currentStateName = s.Name;
        }

        public string CurrentStateName
        {
            get
            {
                return currentStateName;
            }
            set
            {
                if (allStates.ContainsKey(value))
                {
                    StateChanged(allStates[currentStateName], allStates[value]);
                    allStates[currentStateName].OnExit(allStates[value]);
                    allStates[value].OnEnter(allStates[currentStateName]);
                    currentStateName = value;
                }
            }
        }

        public State CurrentState
        {
            get
            {
                return allStates[currentStateName];
            }
        }

        protected virtual void StateChanged(State oldState, State newState) { }

        public virtual void Init()
        {
            Input.multiTouchEnabled = false;
#if UNITY_WEBGL && !UNITY_EDITOR
			PhotonNetwork.networkingPeer.TimePingInterval = 4000;
			PhotonNetwork.networkingPeer.SentCountAllowance = 9;
			PhotonNetwork.networkingPeer.DisconnectTimeout = 20000;
			PhotonNetwork.networkingPeer.QuickResendAttempts = 3;
#else
            PhotonNetwork.networkingPeer.TimePingInterval = 3500;
            PhotonNetwork.networkingPeer.SentCountAllowance = 7;
            PhotonNetwork.networkingPeer.DisconnectTimeout = 10000;
            PhotonNetwork.networkingPeer.QuickResendAttempts = 1;
#endif
            Application.runInBackground = true;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (string.IsNullOrEmpty(PhotonNetwork.playerName))
            {
                PhotonNetwork.playerName = "User_" + Random.Range(0, 100);
            }
            
            Application.targetFrameRate = 60;
        }

        // Use this for initialization
        private void Start()
        {
            Init();
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += activeSceneChanged;
        }

        private void activeSceneChanged(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
        {
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= activeSceneChanged;
            ClearAllStates();
        }

        protected virtual void ClearAllStates()
        {
            foreach (var st in allStates)
            {
                st.Value.Dispose();
            }

            allStates.Clear();
        }

        private void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= activeSceneChanged;
            ClearAllStates();
        }
    }
}
