/*
 * Turns Photon Unity Networking callbacks into C# events that other code can subscribe to, and
 * offers helpers that build and read Photon property tables. As a PunBehaviour it receives each
 * callback, does a little work of its own for a few of them, and then raises the matching event.
 * That work is asking Model.Photon to reconnect after a disconnect or a failed connect, and
 * setting Model.Photon.InRoom on joining a room. The static helpers store byte keys as their
 * decimal strings, so tables built by GetFormatTable or GetRemoveFormatTable match the lookups in
 * GetProperty for the same byte key.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Loto
{
    public class NetworkComponent : Photon.PunBehaviour
    {
        public event Action OnConnectedToPhotonEvent;

        public event Action OnConnectedToMasterEvent;

        public event Action OnDisconnectedFromPhotonEvent;

        public event Action<DisconnectCause> OnFailedToConnectToPhotonEvent;

        public event Action<DisconnectCause> OnConnectionFailEvent;

        public event Action<PhotonPlayer, Hashtable> OnPhotonPlayerPropertiesChangedEvent;

        public event Action OnLobbyStatisticsUpdateEvent;

        public event Action OnJoinedLobbyEvent;

        public event Action OnLeftLobbyEvent;

        public event Action OnReceivedRoomListUpdateEvent;

        public event Action OnCreatedRoomEvent;

        public event Action OnJoinedRoomEvent;

        public event Action OnLeftRoomEvent;

        public event Action<Hashtable> OnPhotonCustomRoomPropertiesChangedEvent;

        public event Action<PhotonPlayer> OnPhotonPlayerConnectedEvent;

        public event Action<PhotonPlayer> OnPhotonPlayerDisconnectedEvent;

        public event Action<object[]> OnPhotonCreateRoomFailedEvent;

        public event Action<object[]> OnPhotonJoinRoomFailedEvent;

        public event Action<object[]> OnPhotonRandomJoinFailedEvent;

        public event Action<PhotonPlayer> OnPhotonPlayerIsInactiveEvent;

        public override void OnConnectedToPhoton()
        {
            OnConnectedToPhotonEvent.SafeInvoke();
        }

        public override void OnConnectedToMaster()
        {
            OnConnectedToMasterEvent.SafeInvoke();
        }

        /// <summary>
        /// The reconnect request is made before listeners run, so subscribers learn of the
        /// disconnect after a reconnect has already been requested.
        /// </summary>
        public override void OnDisconnectedFromPhoton()
        {
            Model.Photon.TryToReconnect();

            Debug.LogFormat("Disconnected from Photon! Trying to reconnect");

            OnDisconnectedFromPhotonEvent.SafeInvoke();
        }

        /// <summary>
        /// Follows the same order as a disconnect: it requests a reconnect first, then raises the
        /// event with PUN's cause.
        /// </summary>
        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            Model.Photon.TryToReconnect();

            OnFailedToConnectToPhotonEvent.SafeInvoke(cause);
        }

        /// <summary>
        /// Unlike the two callbacks above, this one makes no reconnect request; it only raises the
        /// event.
        /// </summary>
        public override void OnConnectionFail(DisconnectCause cause)
        {
            OnConnectionFailEvent.SafeInvoke(cause);
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            OnPhotonRandomJoinFailedEvent.SafeInvoke(codeAndMsg);
        }

        /// <summary>
        /// PUN passes the player at index 0 and the changed properties at index 1; each cast throws
        /// InvalidCastException if its element has another type.
        /// </summary>
        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            PhotonPlayer photonPlayer = (PhotonPlayer)playerAndUpdatedProps[0];
            Hashtable updatedProperties = (Hashtable)playerAndUpdatedProps[1];

            OnPhotonPlayerPropertiesChangedEvent.SafeInvoke(photonPlayer, updatedProperties);
        }

        public override void OnLobbyStatisticsUpdate()
        {
            OnLobbyStatisticsUpdateEvent.SafeInvoke();
        }

        public override void OnJoinedLobby()
        {
            OnJoinedLobbyEvent.SafeInvoke();
        }

        public override void OnLeftLobby()
        {
            OnLeftLobbyEvent.SafeInvoke();
        }

        public override void OnReceivedRoomListUpdate()
        {
            OnReceivedRoomListUpdateEvent.SafeInvoke();
        }

        public override void OnCreatedRoom()
        {
            OnCreatedRoomEvent.SafeInvoke();
        }

        /// <summary>
        /// InRoom is set before the event, so listeners already see the model as in a room;
        /// OnLeftRoom only raises its own event.
        /// </summary>
        public override void OnJoinedRoom()
        {
            Debug.Log("JOINED ROOM");
            Model.Photon.InRoom = true;

            OnJoinedRoomEvent.SafeInvoke();
        }

        public override void OnLeftRoom()
        {
            OnLeftRoomEvent.SafeInvoke();
        }

        public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
            OnPhotonCustomRoomPropertiesChangedEvent.SafeInvoke(propertiesThatChanged);
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            OnPhotonPlayerConnectedEvent.SafeInvoke(newPlayer);
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            OnPhotonPlayerDisconnectedEvent.SafeInvoke(otherPlayer);
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            OnPhotonCreateRoomFailedEvent.SafeInvoke(codeAndMsg);
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            OnPhotonJoinRoomFailedEvent.SafeInvoke(codeAndMsg);
        }

        /// <summary>
        /// Pairs keys[i] with values[i]; for example, keys {3, 7} with values ("a", 5) give
        /// {"3":"a", "7":5}. values needs at least as many entries as keys or the indexing throws,
        /// and a repeated key makes Add throw.
        /// </summary>
        public static Hashtable GetFormatTable(byte[] keys, params object[] values)
        {
            var table = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                table.Add(keys[i].ToString(), values[i]);
            }

            return table;
        }

        /// <summary>
        /// Maps every key to null, the value Photon reads in a property update as deleting that
        /// property; for example, {3} gives {"3": null}.
        /// </summary>
        public static Hashtable GetRemoveFormatTable(byte[] keys)
        {
            var table = new Hashtable();
            for (int i = 0; i < keys.Length; i++)
            {
                table.Add(keys[i].ToString(), null);
            }

            return table;
        }

        /// <summary>
        /// Returns true only when the key's string form is present with a non-null value of type T;
        /// otherwise value is default(T). The type test is exact for boxed numbers, so a value
        /// stored as a byte and read with T = int returns false.
        /// </summary>
        public static bool GetProperty<T>(Hashtable properties, byte key, out T value)
        {
            object temp;
            bool match = properties.TryGetValue(key.ToString(), out temp) && (temp != null) && (temp is T);
            value = match ? (T)temp : default(T);

            return match;
        }
    }
}
