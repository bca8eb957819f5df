/*
 * Shows the open rooms of the current theme's Photon lobby and passes room choices and create
 * requests on to its listeners. OnEnter clears the list, shows the theme name and bet, joins the
 * theme lobby and subscribes to room-list and master-connection events. OnExit leaves the lobby
 * and removes those subscriptions, so the Photon handlers are attached only while the state is
 * active.
 */
using System;
using ExitGames.Client.Photon;
using Loto;
using Loto.Data;
using Loto.Models;
using Loto.Network;
using Loto.Network.Property;

namespace Loto
{
    public class MultiplayerRoomsState : MenuState<MultiplayerRoomsFrameView>
    {
        public delegate void OnCreateMultiplayerGameDelegate(int theme);

        public delegate void OnJoinRoomDelegate(RoomInfo room);

        public event OnCreateMultiplayerGameDelegate OnCreateMultiplayerGame;

        public event OnJoinRoomDelegate OnJoinRoom;

        

        public static string StateName { get { return "MultiplayerRoomsState"; } }

        public override string Name { get { return StateName; } }

        NetworkComponent photonComponent;

        /// <summary>
        /// Frame events are wired once here and removed in Dispose.
        /// </summary>
        public MultiplayerRoomsState(MultiplayerRoomsFrameView frame, NetworkComponent photonComponent)
        {
            frame.OnRewardedButtonPressed += this.Frame_OnRewardedButtonPressed;
            frame.OnCreateGamePressed += this.Frame_OnCreateGamePressed;
            frame.OnRoomChosen += this.Frame_OnRoomChosen;
            SpecialFrame = frame;
            this.photonComponent = photonComponent;
        }

        public override void Dispose()
        {
            base.Dispose();
            SpecialFrame.OnRewardedButtonPressed -= this.Frame_OnRewardedButtonPressed;
            SpecialFrame.OnCreateGamePressed -= this.Frame_OnCreateGamePressed;
            SpecialFrame.OnRoomChosen -= this.Frame_OnRoomChosen;
        }

        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);
            // Clearing first keeps rooms from an earlier visit off the list until the new lobby
            // list arrives.
            SpecialFrame.UpdateRooms(new RoomInfo[0]);
            SpecialFrame.SetNameBet(TextManager.GetString(Game.visibleNames[Model.Game.CurrentTheme]), Game.bets[Model.Game.CurrentTheme]);
            this.photonComponent.OnReceivedRoomListUpdateEvent += this.PhotonComponent_OnReceivedRoomListUpdateEvent;
            this.photonComponent.OnConnectedToMasterEvent += this.PhotonComponent_OnConnectedToMasterEvent;
            PhotonNetwork.JoinLobby(Model.Photon.Lobbies[Model.Game.CurrentTheme]);
            updateRooms();
        }

        /// <summary>
        /// After a reconnect to the master server while this state is active, the theme lobby is
        /// joined again.
        /// </summary>
        private void PhotonComponent_OnConnectedToMasterEvent()
        {
            PhotonNetwork.JoinLobby(Model.Photon.Lobbies[Model.Game.CurrentTheme]);
        }

        public override void OnExit(State newState)
        { 
            base.OnExit(newState);
            PhotonNetwork.LeaveLobby();

            this.photonComponent.OnReceivedRoomListUpdateEvent -= this.PhotonComponent_OnReceivedRoomListUpdateEvent;
            this.photonComponent.OnConnectedToMasterEvent -= this.PhotonComponent_OnConnectedToMasterEvent;
        }

        private void updateRooms()
        {
            this.SpecialFrame.UpdateRooms(PhotonNetwork.GetRoomList());
        }

        private void PhotonComponent_OnReceivedRoomListUpdateEvent()
        {
            updateRooms();
        }

        /// <summary>
        /// Choices are only forwarded; the balance and room-full checks run in the listener.
        /// </summary>
        private void Frame_OnRoomChosen(RoomInfo obj)
        {
            if (OnJoinRoom != null)
            {
                OnJoinRoom(obj);
            }
        }
        
        /// <summary>
        /// The create request always carries the current theme.
        /// </summary>
        private void Frame_OnCreateGamePressed()
        {
            if (OnCreateMultiplayerGame!=null)
            {
                OnCreateMultiplayerGame(Model.Game.CurrentTheme);
            }
        }

        /// <summary>
        /// The rewarded button opens the store state.
        /// </summary>
        private void Frame_OnRewardedButtonPressed()
        {
            GoToState(TabbedStoreState.StateName);
        }
    }
}
