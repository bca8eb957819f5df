using ExitGames.Client.Photon;
using Loto.Utility;
using System.Collections;
using UnityEngine;
using Loto.Protocols;
using Loto.Network;
using Loto.Data;

/// <summary>
/// Reconnect State Machine
/// </summary>
namespace Loto
{
    public class PhotonModel
    {
        // Allows multiple reconnect attempts
        private int reconnectAttempts;

        // Are we trying to reconnect now?
        public bool Reconnecting;

        /// <summary>
        /// Do we have to rejoin room (we were in room)?
        /// </summary>
        public bool InRoom;

        /// <summary>
        /// Maximum reconnect attempts.
        /// </summary>
        public int MaximumReconnectAttempts = 1000;

        /// <summary>
        /// Determines reconnect interval in seconds.
        /// </summary>
        public float ReconnectInterval = 5.0f;

        /// <summary>
        /// Determines delay for the next reconnect attempt sequence start.
        /// </summary>
        public float ReconnectDelay = 10.0f;

        #region Constructor
        public PhotonModel()
        {
            // Intialize lobbies
            Lobbies = new TypedLobby[Game.names.Length];
            for (int i = 0; i < Game.names.Length; i++)
            {
                Lobbies[i] = new TypedLobby(Game.names[i], LobbyType.Default);
            }

            // Intialize default lobby
            DefaultLobby = new TypedLobby("loto", LobbyType.Default);

            // Overwrite manual reconnection parameters
            PhotonNetwork.networkingPeer.TimePingInterval = 2*1750;
            PhotonNetwork.networkingPeer.SentCountAllowance = 7;
            PhotonNetwork.networkingPeer.DisconnectTimeout = 10000;
            PhotonNetwork.networkingPeer.QuickResendAttempts = 1;

            // Don't turn the screen off during game
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            if (string.IsNullOrEmpty(PhotonNetwork.playerName))
            {
                PhotonNetwork.playerName = "User_" + Random.Range(0, 100);
            }

            //HACK for 144fps android-issue
            Application.targetFrameRate = 60;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Lobby of the game
        /// </summary>
        public TypedLobby[] Lobbies { get; private set; }

        /// <summary>
        /// Default lobby for our chat.
        /// </summary>
        public TypedLobby DefaultLobby { get; private set; }
        #endregion

        #region Photon player wrap methods
        /// <summary>
        /// Convert response to photon user(account to server).
        /// </summary>
        public void ConvertResponseToPhotonPlayer(AuthenticationProtocol.Response response)
        {
            PhotonNetwork.playerName = response.username;
            var props = NetworkComponent.GetFormatTable(
                new byte[] { (byte)Network.Property.Key.Player.balanceSilver, (byte)Network.Property.Key.Player.balanceGold, (byte)Network.Property.Key.Player.avatar },
                new object[] { response.balance, response.second_balance, response.avatar });
            PhotonNetwork.AuthValues = new AuthenticationValues(AuthenticationProtocol.GetUID());
            PhotonNetwork.SetPlayerCustomProperties(props);
        }
        #endregion
        
    #region Reconnection methods
        /// <summary>
        /// Try to reconnect.
        /// Allow to reconnect on photon error.
        /// </summary>
        public void TryToReconnect()
        {
            Debug.LogFormat("Disconnected from Photon! Trying to reconnect (Already reconnecting? {0})", Reconnecting);

            // Allow multiple reconnect attempts
            if (!Reconnecting)
            {
                reconnectAttempts = 0;
                CoroutineRunner.RunCoroutine(TryToReconnectCoroutine());
            }
        }
        
        /// <summary>
        /// Try to reconnect coroutine.
        /// </summary>
        private IEnumerator TryToReconnectCoroutine()
        {
            Reconnecting = true;

            while (!PhotonNetwork.connected && reconnectAttempts < MaximumReconnectAttempts)
            {
                Debug.LogFormat("Reconnect attempt {0}, in room: {1}", reconnectAttempts, InRoom);

                reconnectAttempts++;

                if (InRoom)
                {
                    PhotonNetwork.ReconnectAndRejoin();
                }
                else
                {
                    PhotonNetwork.Reconnect();
                }

                yield return new WaitForSeconds(ReconnectInterval);
            }

            reconnectAttempts = 0;
            yield return new WaitForSeconds(ReconnectDelay);
            Reconnecting = false;
        }
        #endregion
    }
}
