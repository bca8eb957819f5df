/*
 * Runs the pre-game room screen. It mirrors Photon's player list into RemotePlayer objects shown
 * as menu lines, writes the local player's ready and status custom properties, and reacts to room
 * properties that drive a close countdown, a start countdown and the bank. Init wires the menu
 * buttons and both timers; OnEnter subscribes to network events and applies the current room
 * properties, and OnExit unsubscribes. The status readyToGame is sent only once both tickets and
 * kegs have arrived. ResetRoom clears both and removes the status again. When the start timer
 * finishes, OnStartGame receives the local player first, the other players, and the stored kegs
 * and tickets.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Loto.Network.Property;
using Loto.Utility;

namespace Loto
{
    public class GameRoomState : GameMenuState<GameRoomMenuView>
    {
        private NetworkComponent photonComponent;
        private DynamicSpriteAtlas dynamicAtlas;
        /// <summary>
        /// Current room members, kept with the local player at index 0 by UpdatePlayersList;
        /// updatePlayerLines shows them in reverse.
        /// </summary>
        private List<RemotePlayer> players;
        private Dictionary<int, RemotePlayer> playersAvatarsIndices;
        private NetworkCountdownTimerComponent closeTimer;
        private NetworkCountdownTimerComponent toStartTimer;

        /// <summary>
        /// Kegs and tickets stay null until GotKegs or GotTickets supplies them; ResetRoom sets
        /// both back to null.
        /// </summary>
        private int[] kegs;
        private int[] tickets;

        /// <summary>
        /// True between OnEnter and OnExit.
        /// </summary>
        private bool active;

        public static string StateName
        {
            get
            {
                return "GameRoomState";
            }
        }

        public override string Name
        {
            get
            {
                return StateName;
            }
        }

        /// <summary>
        /// Raised with the int value of the room's bank property whenever that property arrives
        /// non-null.
        /// </summary>
        public event System.Action<int> OnGotBank;
        public event System.Action<string> OnShowDisconnectNotification;
        public event System.Action<bool> OnShowPauseButton;
        public event System.Action<bool> OnChangePauseToExitButton;
        public event System.Action OnDisconnectFromRoom;
        /// <summary>
        /// Raised when the start countdown finishes, with the local player passed separately from
        /// the others.
        /// </summary>
        public event OnStartGameDelegate OnStartGame;


        public GameRoomState(GameRoomMenuView menu, System.Action<GameObject, System.Action> slideDownAction, System.Action<GameObject> slideUpAction, NetworkComponent photonComponent, NetworkCountdownTimerComponent closeTimer, NetworkCountdownTimerComponent toStartTimer)
        {
            Init(menu, slideDownAction, slideUpAction, photonComponent, closeTimer, toStartTimer);
        }

        /// <summary>
        /// The loading view starts hidden and is shown only while the close timer runs; the timer
        /// and menu handlers are attached here, not in OnEnter, so they stay attached across enter
        /// and exit.
        /// </summary>
        public void Init(GameRoomMenuView menu, System.Action<GameObject, System.Action> slideDownAction, System.Action<GameObject> slideUpAction, NetworkComponent photonComponent, NetworkCountdownTimerComponent closeTimer, NetworkCountdownTimerComponent toStartTimer)
        {
            base.Init(menu, slideDownAction, slideUpAction);

            dynamicAtlas = new DynamicSpriteAtlas();
            players = new List<RemotePlayer>();

            menu.LoadingView.gameObject.SetActive(false);

            menu.OnReadyPressed += Menu_OnReadyPressed;
            menu.OnCancelPressed += Menu_OnCancelPressed;

            this.closeTimer = closeTimer;
            this.toStartTimer = toStartTimer;
            this.toStartTimer.OnFinish += ToStartTimer_OnFinish;

            closeTimer.OnStep += CloseTimer_OnStep;
            closeTimer.OnStarted += CloseTimer_OnStarted;
            closeTimer.OnStop += CloseTimer_OnStop;
            closeTimer.OnFinish += CloseTimer_OnFinish;


            this.photonComponent = photonComponent;
        }

        /// <summary>
        /// Relies on the ordering from UpdatePlayersList, which puts the local player at index 0; a
        /// wrong order is only logged, and the game still starts with players[0] as the local
        /// player.
        /// </summary>
        private void ToStartTimer_OnFinish()
        {
            Debug.Log("TO START TIMER FINISHED");
            if(!players[0].GetPhotonPlayer().IsLocal)
            {
                Debug.LogException(new System.Exception("ERROR! WRONG PLAYERS ORDER!"));
            }

            if (OnStartGame != null)
            {
                OnStartGame(players[0],  players.Skip(1).ToArray(), kegs, tickets);
            }
          
        }

        private void CloseTimer_OnFinish()
        {
            menu.LoadingView.StopRotation();
            menu.LoadingView.gameObject.SetActive(false);

            // With other players present, the pause button reappears after a 4 second delay; a
            // player left alone gets the room buttons back instead.
            if(players.Count > 1)
            {
                menu.StartCoroutine(Coroutines.WaitAndDo(4, () => {
                    OnShowPauseButton.SafeInvoke(true);// show pause button
                }));
            }
            else
            {
                menu.HideButtons(false);
            }

         
          

        }

        private void PhotonComponent_OnDisconnectedFromPhotonEvent()
        {
            OnShowDisconnectNotification.SafeInvoke(TextManager.GetString("*You have been disconnected"));
        }

        /// <summary>
        /// Whichever of GotTickets and GotKegs is called second triggers sendStatus, so arrival
        /// order does not matter. For example, tickets first stores them and waits; kegs then finds
        /// tickets non-null and sends.
        /// </summary>
        public void GotTickets(int[] tickets)
        {
            this.tickets = tickets;
            if(kegs != null)
            {
                sendStatus();
            }
            
        }
        public void GotKegs(int[] kegs)
        {
            this.kegs = kegs;
            if(tickets != null)
            {
                sendStatus();
            }
           
        }

        /// <summary>
        /// Marks the local player readyToGame and, in a second call, removes the condition and
        /// winningCondition keys so values from an earlier game are not left on the player.
        /// </summary>
        private void sendStatus()
        {
            Debug.Log("SEND STATUS");
            Hashtable status = NetworkComponent.GetFormatTable(new byte[] { (byte)Key.Player.status }, new object[] { (byte)Value.Status.readyToGame });
            PhotonNetwork.SetPlayerCustomProperties(status);


            Hashtable unnec = NetworkComponent.GetRemoveFormatTable(new byte[] { (byte)Key.Player.condition, (byte)Key.Player.winningCondition });
            PhotonNetwork.SetPlayerCustomProperties(unnec);
        }

        /// <summary>
        /// Removes the status key entirely rather than writing another value.
        /// </summary>
        private void cancelStatus()
        {
            Debug.Log("CANCEL STATUS");
            Hashtable status = NetworkComponent.GetRemoveFormatTable(new byte[] { (byte)Key.Player.status });
            PhotonNetwork.SetPlayerCustomProperties(status);
        }

        private void Menu_OnCancelPressed()
        {
            SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.MenuButton);
            setReadyStatus(false);

        }

        private void Menu_OnReadyPressed()
        {
            SoundManager<GameSoundPackage>.PlaySound(SoundManager<GameSoundPackage>.Sounds.MenuButton);
            setReadyStatus(true);
        }

        /// <summary>
        /// Only writes the ready byte to the local player's properties; the menu's ready mode is
        /// switched in HumanPlayer_OnReadyChanged when the local RemotePlayer raises
        /// OnReadyChanged.
        /// </summary>
        private void setReadyStatus(bool ready)
        {
            Debug.LogFormat("Set ready status {0}", ready);
            Hashtable status = NetworkComponent.GetFormatTable(new byte[] { (byte)Key.Player.ready }, new object[] { (byte)(ready ? Value.Ready.ready : Value.Ready.unready) });
            PhotonNetwork.SetPlayerCustomProperties(status);
        }

        private void CloseTimer_OnStop()
        {
            menu.LoadingView.StopRotation();
            menu.LoadingView.gameObject.SetActive(false);
            menu.HideButtons(false);
        }

        /// <summary>
        /// Shows the loading view with the remaining step count as soon as the close countdown
        /// begins.
        /// </summary>
        private void CloseTimer_OnStarted(int duration)
        {

            menu.LoadingView.gameObject.SetActive(true);
            menu.LoadingView.StartRotation();
            menu.LoadingView.Text = closeTimer.DurationLeftInSteps().ToString();

        }

        /// <summary>
        /// Updates the counter each step. From five remaining steps down, the buttons are hidden,
        /// so ready cannot be toggled in the last seconds of the countdown; CloseTimer_OnStop shows
        /// them again.
        /// </summary>
        private void CloseTimer_OnStep(int step)
        {
            menu.LoadingView.Text = closeTimer.DurationLeftInSteps().ToString();
            if(closeTimer.DurationLeftInSteps() <= 5)
            {
                menu.HideButtons(true);
            }
        }

        /// <summary>
        /// Returns the room to its waiting state. Clearing kegs and tickets means both must arrive
        /// again before sendStatus runs. Both timers are stopped, the pause button is hidden after
        /// 4 seconds, and the status key is removed.
        /// </summary>
        public void ResetRoom()
        {
            UnityEngine.Debug.Log("RESET ROOM");


            tickets = null;
            kegs = null;

            toStartTimer.Stop();
            closeTimer.Stop();

            menu.StartCoroutine(Coroutines.WaitAndDo(4f, () => {
                OnShowPauseButton.SafeInvoke(false);// hide pause button
            }));


            menu.HideButtons(false);

            cancelStatus();
        }

        public void WaitAndUpdatePlayersList()
        {
            WaitAndUpdatePlayersList(2f);
        }

        /// <summary>
        /// Delays the rebuild by running a coroutine on the menu object, so it only runs while that
        /// object is active.
        /// </summary>
        public void WaitAndUpdatePlayersList(float seconds)
        {
            menu.StartCoroutine(Coroutines.WaitAndDo(seconds, () => {
                UpdatePlayersList();
            }));
        }

        /// <summary>
        /// Handles room properties from the initial read in OnEnter and from change events. Only
        /// string keys are considered, and each is compared with the key enum's value written as a
        /// decimal string ("D" format). Keys that match none of the three are ignored.
        /// </summary>
        private void UpdateRoomProperties(Hashtable properties)
        {
            Debug.LogFormat("Properties changed: {0} ", properties);
            foreach (System.Collections.DictionaryEntry prop in properties)
            {
                Debug.LogFormat("Property changed: {0}, {1}", prop.Key, prop.Value);

                if (!(prop.Key.GetType() == typeof(string))) continue;

                if ((string)prop.Key == Loto.Network.Property.Key.Room.timeClose.ToString("D"))
                {
                    // A null or zero close time means the countdown was cancelled: the close timer
                    // is stopped and the whole room is reset.
                    if (prop.Value == null || (int)prop.Value == 0)
                    {
                        if (closeTimer.IsRunning)
                        {
                            closeTimer.Stop();
                        }

                        ResetRoom();
                        continue;
                    }
                    // The property value goes straight to the timer, with 1000 as the step
                    // argument.
                    closeTimer.StartTimer((int)prop.Value, 1000);
                }
                else if ((string)prop.Key == Loto.Network.Property.Key.Room.timeStart.ToString("D"))
                {
                    // A null or zero start time only stops the start timer; unlike timeClose, the
                    // room is not reset.
                    if (prop.Value == null || (int)prop.Value == 0)
                    {

                        if (toStartTimer.IsRunning)
                        {
                            toStartTimer.Stop();
                        }
                        continue;

                    }

                    // The start time is a server timestamp. If it lies more than 1000 ms in the
                    // past, the room is left instead of starting a late countdown. For example, a
                    // value of 50000 against a server time of 51500 gives -1500, which triggers
                    // OnDisconnectFromRoom.
                    if((int)prop.Value - PhotonNetwork.ServerTimestamp < -1000)
                    {
                        if(OnDisconnectFromRoom != null)
                        {
                            OnDisconnectFromRoom();
                        }

                        continue;
                    }


                    toStartTimer.StartTimer((int)prop.Value, 1000);

                    continue;
                }else if((string)prop.Key == Loto.Network.Property.Key.Room.bank.ToString("D"))
                {
                    // A null bank value is skipped rather than cast, since the cast to int would
                    // throw.
                    if(prop.Value != null)
                    {
                        OnGotBank.SafeInvoke((int)prop.Value);
                    }

                    continue;
                }
            }
        }
        

        /// <summary>
        /// Rebuilds the player list from PhotonNetwork.playerList. Existing RemotePlayers are
        /// reused by matching UserId, so their avatars and state survive. Handlers are removed from
        /// every old entry first and added to every kept entry, so no player ends up subscribed
        /// twice. The local-only HumanPlayer handler is attached only when the local RemotePlayer
        /// is first created.
        /// </summary>
        public void UpdatePlayersList()
        {

            List<RemotePlayer> tempPlayers = new List<RemotePlayer>();

            PhotonPlayer[] photonPlayers = PhotonNetwork.playerList;
            Debug.LogFormat("Update players list! Players {0}", photonPlayers.Length);

            for (int i = 0; i < players.Count; i++)
            {
                players[i].GotAvatar -= Player_GotAvatar;
                players[i].OnReadyChanged -= Player_OnReadyChanged;
            }

            for (int i = 0; i < photonPlayers.Length; i++)
            {
                RemotePlayer player = players.Find(p => p.GetPhotonPlayer().UserId == photonPlayers[i].UserId);
                if (player == null)
                {
                    player = new RemotePlayer(photonPlayers[i], photonComponent, dynamicAtlas);
                    if (photonPlayers[i].IsLocal)
                    {
                        player.OnReadyChanged += HumanPlayer_OnReadyChanged;
                    }
                }
             

                player.GotAvatar += Player_GotAvatar;
                player.OnReadyChanged += Player_OnReadyChanged;

                tempPlayers.Add(player);

                if (photonPlayers[i].IsLocal)
                {
                    // Moves the local player, just appended, to the front, and the previous front
                    // entry takes its place. For example, [A, B] plus local L gives [A, B, L],
                    // then [L, B, A].
                    tempPlayers.Swap(0, tempPlayers.Count - 1);
                }
            }

            for (int i = 0; i < players.Count; i++)
            {
                // Players who left free their avatar texture in the shared atlas; -1 marks a
                // player without one.
                if (!tempPlayers.Contains(players[i]))
                {
                    if(players[i].AvatarIndex != -1) // remove unused avatars
                    {
                        dynamicAtlas.RemoveTexture(players[i].AvatarIndex);
                    }
                }
            }

            players = tempPlayers;
            updatePlayerLines();
        }

        private void HumanPlayer_OnReadyChanged(Player Sender, bool ready)
        {
            Debug.LogFormat("Human player ready changed {0}", ready);
            menu.SetReadyMode(ready);
        }

        /// <summary>
        /// Fills the menu arrays in reverse list order, so the local player at index 0 becomes the
        /// last line. For example, [L, B, A] is shown as A, B, L.
        /// </summary>
        private void updatePlayerLines()
        {
            PhotonPlayer[] pPlayers = new PhotonPlayer[players.Count];
            Sprite[] avatars = new Sprite[players.Count];
            bool[] readyStatus = new bool[players.Count];

            

            for (int i = 0; i < players.Count; i++)
            {
                pPlayers[players.Count - 1 - i] = players[i].GetPhotonPlayer();
                avatars[players.Count - 1 - i] = players[i].Avatar;
                readyStatus[players.Count - 1 - i] = players[i].Ready;
            }

            menu.PlayersList.SetLines(pPlayers, avatars, readyStatus);
        }

        /// <summary>
        /// Any player's ready change or new avatar redraws every line.
        /// </summary>
        private void Player_OnReadyChanged(Player Sender, bool ready)
        {
            updatePlayerLines();
        }

        private void Player_GotAvatar(RemotePlayer obj)
        {
            updatePlayerLines();
        }


        /// <summary>
        /// Joins and leaves rebuild the list immediately, without the delay of
        /// WaitAndUpdatePlayersList.
        /// </summary>
        private void PhotonComponent_OnPhotonPlayerDisconnectedEvent(PhotonPlayer obj)
        {
            UpdatePlayersList();
        }


        private void PhotonComponent_OnPhotonPlayerConnectedEvent(PhotonPlayer obj)
        {
            UpdatePlayersList();
        }

        /// <summary>
        /// Hides the pause button and shows exit instead. The list is refreshed and the room
        /// properties present at entry are applied before the change events are subscribed, so
        /// timers already set in the room start on entry.
        /// </summary>
        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);
            active = true;
            if (OnShowPauseButton != null) OnShowPauseButton(false);
            if (OnChangePauseToExitButton != null) OnChangePauseToExitButton(true);

            UpdatePlayersList();
            if (PhotonNetwork.room != null)
            {
                UpdateRoomProperties(PhotonNetwork.room.CustomProperties);
            }

            photonComponent.OnPhotonPlayerConnectedEvent += PhotonComponent_OnPhotonPlayerConnectedEvent;
            photonComponent.OnPhotonPlayerDisconnectedEvent += PhotonComponent_OnPhotonPlayerDisconnectedEvent;
            photonComponent.OnPhotonCustomRoomPropertiesChangedEvent += UpdateRoomProperties;
            photonComponent.OnDisconnectedFromPhotonEvent += PhotonComponent_OnDisconnectedFromPhotonEvent;

        }

        /// <summary>
        /// Undoes OnEnter: the pause button is shown, the exit button is turned back off, and the
        /// four network handlers are removed. Timer and menu handlers from Init stay attached.
        /// </summary>
        public override void OnExit(State oldState)
        {
            base.OnExit(oldState);
            active = false;

            if (OnShowPauseButton != null) OnShowPauseButton(true);
            if (OnChangePauseToExitButton != null) OnChangePauseToExitButton(false);

            photonComponent.OnPhotonPlayerConnectedEvent -= PhotonComponent_OnPhotonPlayerConnectedEvent;
            photonComponent.OnPhotonPlayerDisconnectedEvent -= PhotonComponent_OnPhotonPlayerDisconnectedEvent;
            photonComponent.OnPhotonCustomRoomPropertiesChangedEvent -= UpdateRoomProperties;
            photonComponent.OnDisconnectedFromPhotonEvent -= PhotonComponent_OnDisconnectedFromPhotonEvent;

        }

        /// <summary>
        /// Removes the network handlers and every per-player handler, including the local-only
        /// ready handler, then empties the list. When photonComponent is null it returns early, and
        /// the player handlers are left in place.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (photonComponent == null)
            {
                return;
            }
            photonComponent.OnPhotonPlayerConnectedEvent -= PhotonComponent_OnPhotonPlayerConnectedEvent;
            photonComponent.OnPhotonPlayerDisconnectedEvent -= PhotonComponent_OnPhotonPlayerDisconnectedEvent;
            photonComponent.OnPhotonCustomRoomPropertiesChangedEvent -= UpdateRoomProperties;
            photonComponent.OnDisconnectedFromPhotonEvent -= PhotonComponent_OnDisconnectedFromPhotonEvent;

            for (int i = 0; i < players.Count; i++)
            {
                players[i].GotAvatar -= Player_GotAvatar;
                players[i].OnReadyChanged -= Player_OnReadyChanged;
                if (players[i].GetPhotonPlayer().IsLocal)
                {
                    players[i].OnReadyChanged -= HumanPlayer_OnReadyChanged;
                }
            }

            players.Clear();
        }

        /// <summary>
        /// Matches the loading view to the close timer's current state, restarting rotation and the
        /// counter if it is running.
        /// </summary>
        public void UpdateView()
        {
            menu.UpdateView();
            menu.LoadingView.gameObject.SetActive(closeTimer.IsRunning);
            if (closeTimer.IsRunning)
            {
                menu.LoadingView.StartRotation();
                menu.LoadingView.Text = closeTimer.DurationLeftInSteps().ToString();
            }



        }

        /// <summary>
        /// player is the local participant; players holds everyone else in list order.
        /// </summary>
        public delegate void OnStartGameDelegate(RemotePlayer player, RemotePlayer[] players, int[] kegs, int[] tickets);
    }
}
