// Stands in for Photon PUN's PhotonNetwork: the game's static entry to the server stand-in.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Code = ExitGames.Client.Photon.Protocol.Code;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>Raised on the main loop for each event from another player (senderId) or the server (0).</summary>
    public static EventCallback OnEventCall;

    internal static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    public static PhotonPlayer player
    {
        get { return networkingPeer.LocalPlayer; }
    }

    /// <summary>The players of the room by ID, inactive ones (waiting to rejoin) included.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : room.Players.ToArray(); }
    }

    public static Room room
    {
        get { return networkingPeer.CurrentRoom; }
    }

    public static TypedLobby lobby
    {
        get { return networkingPeer.Lobby; }
    }

    public static bool connected
    {
        get { return connectionState == ConnectionState.Connected; }
    }

    public static ConnectionState connectionState
    {
        get { return networkingPeer.State; }
    }

    public static ServerConnection Server
    {
        get { return networkingPeer.Server; }
    }

    /// <summary>The server's clock: milliseconds since it started.</summary>
    public static int ServerTimestamp
    {
        get { return networkingPeer.ServerTimestamp; }
    }

    public static AuthenticationValues AuthValues
    {
        get { return networkingPeer.AuthValues; }
        set { networkingPeer.AuthValues = value; }
    }

    public static List<TypedLobbyInfo> LobbyStatistics
    {
        get { return networkingPeer.LobbyStatistics; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        return networkingPeer.Connect(null);
    }

    public static bool Reconnect()
    {
        return networkingPeer.Connect(null);
    }

    public static bool ReconnectAndRejoin()
    {
        return networkingPeer.LastRoom != null && networkingPeer.Connect(networkingPeer.LastRoom.Name);
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected)
        {
            return false;
        }
        networkingPeer.Lobby = typedLobby ?? new TypedLobby();
        return networkingPeer.Send(Code.JoinLobby, new Dictionary<byte, object> { { 0, networkingPeer.Lobby.Name } });
    }

    public static bool LeaveLobby()
    {
        return connected && networkingPeer.Send(Code.LeaveLobby, null);
    }

    /// <summary>The rooms of the joined lobby, as the server last listed them.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return networkingPeer.RoomList.ToArray();
    }

    /// <summary>Joins the oldest open, visible, not full room of the lobby whose properties hold the expected ones.</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType,
        TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        TypedLobby target = typedLobby ?? lobby ?? new TypedLobby();
        bool sent = networkingPeer.Join(Code.JoinRandomRoom, new Dictionary<byte, object>
        {
            { 1, target.Name }, { 2, expectedMaxPlayers }, { 7, expectedCustomRoomProperties ?? new Hashtable() }
        });
        if (sent)
        {
            networkingPeer.Lobby = target;
        }
        return sent;
    }

    public static bool JoinRoom(string roomName)
    {
        return networkingPeer.Join(Code.JoinRoom, new Dictionary<byte, object> { { 0, roomName } });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        RoomOptions o = roomOptions ?? new RoomOptions();
        TypedLobby target = typedLobby ?? lobby ?? new TypedLobby();
        bool sent = networkingPeer.Join(Code.CreateRoom, new Dictionary<byte, object>
        {
            { 0, roomName }, { 1, target.Name }, { 2, o.MaxPlayers }, { 3, o.PlayerTtl }, { 4, o.EmptyRoomTtl },
            { 5, o.IsOpen }, { 6, o.IsVisible }, { 7, o.CustomRoomProperties ?? new Hashtable() },
            { 8, o.CustomRoomPropertiesForLobby ?? new string[0] }
        });
        if (sent)
        {
            networkingPeer.Lobby = target;
        }
        return sent;
    }

    /// <summary>Leaves the room for good (no rejoin); OnLeftRoom and OnConnectedToMaster follow.</summary>
    public static bool LeaveRoom()
    {
        return room != null && networkingPeer.Send(Code.LeaveRoom, null);
    }

    /// <summary>Merged into the local player at once; in a room the server merges them and tells everyone, the sender too.</summary>
    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            return;
        }
        NetworkingPeer.Merge(player.CustomProperties, customProperties);
        if (room != null)
        {
            networkingPeer.Send(Code.SetPlayerProps, new Dictionary<byte, object> { { 10, customProperties } });
        }
    }

    /// <summary>Options.TargetActors picks the receivers (0 = the server's room rules); without them the others get it.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        return room != null && networkingPeer.Send(Code.RaiseEvent, new Dictionary<byte, object>
        {
            { 0, eventCode }, { 1, eventContent }, { 2, options == null ? null : options.TargetActors }
        });
    }
}
