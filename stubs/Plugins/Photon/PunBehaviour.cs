// Stands in for Photon PUN's Photon.MonoBehaviour and Photon.PunBehaviour: the callbacks PUN calls by name.
namespace Photon
{
    /// <summary>
    /// Empty here, while PUN's Photon.MonoBehaviour gives its subclasses a photonView property that
    /// finds the PhotonView on the same GameObject.
    /// </summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }

    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToPhoton()
        {
        }

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
        }

        public virtual void OnConnectionFail(DisconnectCause cause)
        {
        }

        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
        }

        public virtual void OnLobbyStatisticsUpdate()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnLeftLobby()
        {
        }

        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }
    }
}
