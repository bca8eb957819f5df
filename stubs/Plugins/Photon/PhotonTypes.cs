// Stands in for Photon PUN's data classes: players, rooms, lobbies, options, causes and its setting.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;

/// <summary>Where ConnectUsingSettings finds the server stand-in.</summary>
public static class PhotonServerSettings
{
    public static string Address = "127.0.0.1";

    public static int Port = 5055;
}

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        IsLocal = isLocal;
        ID = id;
        NickName = name;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }

    public string NickName { get; set; }

    public string UserId { get; internal set; }

    public bool IsLocal { get; private set; }

    public bool IsInactive { get; internal set; }

    public Hashtable CustomProperties { get; internal set; }

    public override string ToString()
    {
        return "'" + NickName + "' #" + ID;
    }
}

public class RoomInfo
{
    protected internal bool open = true;

    protected internal bool visible = true;

    protected internal int playerCount;

    public string Name { get; internal set; }

    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    public virtual int PlayerCount
    {
        get { return playerCount; }
    }

    public byte MaxPlayers { get; internal set; }

    public bool IsOpen
    {
        get { return open; }
    }

    public bool IsVisible
    {
        get { return visible; }
    }

    public override string ToString()
    {
        return "Room '" + Name + "' " + PlayerCount + "/" + MaxPlayers;
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();

    public override int PlayerCount
    {
        get { return Players.Count; }
    }

    /// <summary>Setting it tells the server, which updates the lobby's room list.</summary>
    public new bool IsOpen
    {
        get
        {
            return open;
        }
        // This stub sends the flag to the server even when the value is unchanged. PUN's setter
        // only sends it on a change.
        set
        {
            open = value;
            PhotonNetwork.networkingPeer.SetRoomFlags(5, value);
        }
    }

    public new bool IsVisible
    {
        get
        {
            return visible;
        }
        set
        {
            visible = value;
            PhotonNetwork.networkingPeer.SetRoomFlags(6, value);
        }
    }
}

public class TypedLobby
{
    public string Name;

    public LobbyType Type;

    public TypedLobby()
    {
        Name = string.Empty;
    }

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }

    public override string ToString()
    {
        return "Lobby '" + Name + "'";
    }
}

public class TypedLobbyInfo : TypedLobby
{
    public int PlayerCount;

    public int RoomCount;
}

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;

    public bool IsOpen { get; set; } = true;

    public byte MaxPlayers;

    public int PlayerTtl;

    public int EmptyRoomTtl;

    /// <summary>
    /// CreateRoom does not send this here. In PUN, it decides whether players in the room can see
    /// each other's UserId.
    /// </summary>
    public bool PublishUserId { get; set; }

    public Hashtable CustomRoomProperties;

    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RaiseEventOptions
{
    /// <summary>Actors to send to (0 = the server's room rules); null sends to the others in the room.</summary>
    public int[] TargetActors;

    public bool Encrypt;
}

public class AuthenticationValues
{
    public AuthenticationValues()
    {
    }

    public AuthenticationValues(string userId)
    {
        UserId = userId;
    }

    public string UserId { get; set; }
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    Exception
}

/// <summary>
/// Empty in this stub. PUN's PhotonStream carries a view's serialized data through SendNext and
/// ReceiveNext.
/// </summary>
public class PhotonStream
{
}

public struct PhotonMessageInfo
{
}

public class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }
}
