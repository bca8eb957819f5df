// Stands in for Photon PUN's NetworkingPeer: the client's state, updated from the server stand-in's messages on the main loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Code = ExitGames.Client.Photon.Protocol.Code;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal class NetworkingPeer : PhotonPeer
{
    private static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

    internal readonly PhotonPlayer LocalPlayer = new PhotonPlayer(true, -1, string.Empty);

    internal ConnectionState State = ConnectionState.Disconnected;

    internal ServerConnection Server = ServerConnection.MasterServer;

    internal AuthenticationValues AuthValues;

    internal Room CurrentRoom;

    internal TypedLobby Lobby;

    internal bool Joining;

    internal List<TypedLobbyInfo> LobbyStatistics = new List<TypedLobbyInfo>();

    internal RoomInfo[] RoomList = new RoomInfo[0];

    /// <summary>The room ReconnectAndRejoin goes back to; its players are kept for the rejoin.</summary>
    internal Room LastRoom;

    private string rejoinRoom;

    private int timeOffset;

    internal event Loto.NetworkingPeerExtension.OnCustomResponseDelegate OnCustomResponse;

    internal int ServerTimestamp
    {
        get { return Environment.TickCount + timeOffset; }
    }

    internal bool Connect(string roomToRejoin)
    {
        if (State != ConnectionState.Disconnected)
        {
            return false;
        }
        State = ConnectionState.Connecting;
        rejoinRoom = roomToRejoin;
        Open(PhotonServerSettings.Address, PhotonServerSettings.Port);
        return true;
    }

    /// <summary>Sends a join request with the local player's name and properties.</summary>
    internal bool Join(byte code, Dictionary<byte, object> parameters)
    {
        if (State != ConnectionState.Connected || Server != ServerConnection.MasterServer || Joining)
        {
            return false;
        }
        parameters[9] = LocalPlayer.NickName;
        parameters[10] = LocalPlayer.CustomProperties;
        Joining = Send(code, parameters);
        return Joining;
    }

    internal void SetRoomFlags(byte key, bool value)
    {
        Send(Code.SetRoomFlags, new Dictionary<byte, object> { { key, value } });
    }

    internal static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (var pair in (Dictionary<object, object>)changes)
        {
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>Calls the method by name on every active MonoBehaviour that has it, as PUN does.</summary>
    internal static void SendMonoMessage(string name, params object[] args)
    {
        foreach (var target in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
        {
            if (target == null || !target.isActiveAndEnabled)
            {
                continue;
            }
            var key = Tuple.Create(target.GetType(), name);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = key.Item1; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, flags);
                }
                methods[key] = method;
            }
            if (method == null)
            {
                continue;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.Log(e.InnerException);
            }
        }
    }

    private void Reset()
    {
        State = ConnectionState.Disconnected;
        Server = ServerConnection.MasterServer;
        CurrentRoom = null;
        Joining = false;
        RoomList = new RoomInfo[0];
        LocalPlayer.ID = -1;
    }

    private PhotonPlayer ReadPlayer(object[] data, List<PhotonPlayer> known)
    {
        int id = (int)data[0];
        PhotonPlayer player = id == LocalPlayer.ID ? LocalPlayer : known.Find(p => p.ID == id) ?? new PhotonPlayer(false, id, null);
        player.UserId = (string)data[1];
        player.NickName = (string)data[2];
        Merge(player.CustomProperties, (Hashtable)data[3]);
        player.IsInactive = !(bool)data[4];
        return player;
    }

    private static RoomInfo ReadRoomInfo(object[] data)
    {
        return new RoomInfo
        {
            Name = (string)data[0],
            CustomProperties = (Hashtable)data[1],
            playerCount = (int)data[2],
            MaxPlayers = (byte)data[3],
            open = (bool)data[4]
        };
    }

    protected override void OnMessage(byte code, Dictionary<byte, object> p)
    {
        if (code >= Code.PlayerJoined && code <= Code.Event && CurrentRoom == null)
        {
            return;
        }
        switch (code)
        {
            case SocketConnected:
                Send(Code.Connect, new Dictionary<byte, object> { { 0, AuthValues == null ? null : AuthValues.UserId }, { 1, LocalPlayer.NickName } });
                SendMonoMessage("OnConnectedToPhoton");
                break;
            case ConnectFailed:
                Reset();
                SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                break;
            case ConnectionLost:
                Reset();
                SendMonoMessage("OnConnectionFail", DisconnectCause.Exception);
                SendMonoMessage("OnDisconnectedFromPhoton");
                break;
            case Code.Connected:
                timeOffset = (int)p[0] - Environment.TickCount;
                LocalPlayer.UserId = (string)p[1];
                State = ConnectionState.Connected;
                if (rejoinRoom != null)
                {
                    Join(Code.JoinRoom, new Dictionary<byte, object> { { 0, rejoinRoom } });
                    rejoinRoom = null;
                }
                else
                {
                    SendMonoMessage("OnConnectedToMaster");
                }
                break;
            case Code.JoinedLobby:
                SendMonoMessage("OnJoinedLobby");
                break;
            case Code.LeftLobby:
                RoomList = new RoomInfo[0];
                SendMonoMessage("OnLeftLobby");
                break;
            case Code.LobbyStats:
                var counts = (int[])p[1];
                var roomCounts = (int[])p[2];
                LobbyStatistics = ((string[])p[0]).Select((n, i) => new TypedLobbyInfo { Name = n, PlayerCount = counts[i], RoomCount = roomCounts[i] }).ToList();
                SendMonoMessage("OnLobbyStatisticsUpdate");
                break;
            case Code.RoomList:
                RoomList = ((object[])p[0]).Select(o => ReadRoomInfo((object[])o)).ToArray();
                SendMonoMessage("OnReceivedRoomListUpdate");
                break;
            case Code.Joined:
                Joining = false;
                RoomList = new RoomInfo[0];
                LocalPlayer.ID = (int)p[1];
                var known = LastRoom != null && LastRoom.Name == (string)p[0] ? LastRoom.Players : new List<PhotonPlayer>();
                CurrentRoom = new Room { Name = (string)p[0], MaxPlayers = (byte)p[2], CustomProperties = (Hashtable)p[5] };
                CurrentRoom.open = (bool)p[3];
                CurrentRoom.visible = (bool)p[4];
                CurrentRoom.Players.AddRange(((object[])p[6]).Select(o => ReadPlayer((object[])o, known)));
                LastRoom = CurrentRoom;
                // The same socket keeps serving the room, and only this flag changes. PUN instead
                // leaves the master server and connects to a separate game server before
                // OnJoinedRoom.
                Server = ServerConnection.GameServer;
                if ((bool)p[7])
                {
                    SendMonoMessage("OnCreatedRoom");
                }
                SendMonoMessage("OnJoinedRoom");
                break;
            case Code.JoinFailed:
                Joining = false;
                byte request = (byte)p[0];
                SendMonoMessage(request == Code.CreateRoom ? "OnPhotonCreateRoomFailed" : request == Code.JoinRoom ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed",
                    (object)new object[] { p[1], p[2] });
                break;
            case Code.LeftRoom:
                // The socket stays open here, and the state returns to Connected on the master
                // server at once. PUN instead disconnects from the game server and reconnects to
                // the master server before it calls OnConnectedToMaster.
                Reset();
                State = ConnectionState.Connected;
                LastRoom = null;
                SendMonoMessage("OnLeftRoom");
                SendMonoMessage("OnConnectedToMaster");
                break;
            case Code.PlayerJoined:
                var joined = ReadPlayer((object[])p[0], CurrentRoom.Players);
                if (!CurrentRoom.Players.Contains(joined))
                {
                    CurrentRoom.Players.Add(joined);
                    CurrentRoom.Players.Sort((a, b) => a.ID.CompareTo(b.ID));
                }
                SendMonoMessage("OnPhotonPlayerConnected", joined);
                break;
            case Code.PlayerLeft:
                var left = CurrentRoom.Players.Find(x => x.ID == (int)p[0]);
                if (left != null)
                {
                    left.IsInactive = true;
                    if (!(bool)p[1])
                    {
                        CurrentRoom.Players.Remove(left);
                    }
                    SendMonoMessage("OnPhotonPlayerDisconnected", left);
                }
                break;
            case Code.PlayerProps:
                var changed = CurrentRoom.Players.Find(x => x.ID == (int)p[0]);
                if (changed != null)
                {
                    Merge(changed.CustomProperties, (Hashtable)p[1]);
                    SendMonoMessage("OnPhotonPlayerPropertiesChanged", (object)new object[] { changed, p[1] });
                }
                break;
            case Code.RoomProps:
                Merge(CurrentRoom.CustomProperties, (Hashtable)p[0]);
                SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", p[0]);
                break;
            case Code.Event:
                if (PhotonNetwork.OnEventCall != null)
                {
                    PhotonNetwork.OnEventCall((byte)p[0], p[1], (int)p[2]);
                }
                break;
            case Code.Custom:
                if (OnCustomResponse != null)
                {
                    OnCustomResponse((short)p[244], (Hashtable)p[245]);
                }
                break;
        }
    }
}
