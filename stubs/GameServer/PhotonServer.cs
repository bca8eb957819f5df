// Stand-in for the game's server: its Photon endpoint (connections, lobbies, rooms, players, events, custom operations).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Code = ExitGames.Client.Photon.Protocol.Code;

namespace GameServer
{
    /// <summary>
    /// Accepts loopback TCP connections, serves each peer on its own thread and handles every
    /// decoded request under PhotonServer.Sync, so the peer, lobby and room lists change on one
    /// thread at a time. Requests move a peer between lobbies and rooms, pass property changes and
    /// events to a room's active players and hand custom operations to ICustomOperations.
    /// IRoomRules is told of created rooms, joins, leaves, player property changes and events sent
    /// to actor 0. A 100 ms timer drops players whose PlayerTtl ran out, removes rooms empty past
    /// EmptyRoomTtl, runs the rules' Update and, when LobbiesChanged is set, resends lobby state to
    /// connected peers outside rooms.
    /// </summary>
    internal sealed class Peer
    {
        public TcpClient Client;

        public string UserId;

        public string NickName;

        /// <summary>The lobby the peer is in (null = none); a peer in a room is in no lobby.</summary>
        public string Lobby;

        public Room Room;

        public RoomPlayer Actor;

        public void Send(byte code, Dictionary<byte, object> parameters)
        {
            try
            {
                Protocol.Write(Client.GetStream(), code, parameters);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// TCP on 127.0.0.1, a thread per peer; frames as in ExitGames.Client.Photon.Protocol. Every message, the rules and
    /// the custom operations run under Sync.
    /// </summary>
    public sealed class PhotonServer
    {
        public static readonly object Sync = new object();

        private static readonly Stopwatch clock = Stopwatch.StartNew();

        private readonly TcpListener listener;

        private readonly IRoomRules rules;

        private readonly ICustomOperations operations;

        private readonly List<Peer> peers = new List<Peer>();

        private readonly List<string> lobbies = new List<string>();

        private readonly Timer timer;

        private bool stopped;

        internal bool LobbiesChanged;

        /// <summary>The rooms, oldest first (read them under Sync).</summary>
        public readonly List<Room> Rooms = new List<Room>();

        public PhotonServer(int port, IRoomRules rules, ICustomOperations operations)
        {
            this.rules = rules;
            this.operations = operations;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Photon accept" }.Start();
            timer = new Timer(state => Tick(), null, 100, 100);
        }

        public int Port { get; private set; }

        /// <summary>The server's clock, sent to the clients as PhotonNetwork.ServerTimestamp: ms since it started.</summary>
        public static int ServerTimestamp
        {
            get { return (int)clock.ElapsedMilliseconds; }
        }

        public void Stop()
        {
            lock (Sync)
            {
                stopped = true;
                timer.Dispose();
                listener.Stop();
                foreach (var peer in peers)
                {
                    peer.Client.Close();
                }
                peers.Clear();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var peer = new Peer { Client = listener.AcceptTcpClient() };
                    peer.Client.NoDelay = true;
                    lock (Sync)
                    {
                        peers.Add(peer);
                    }
                    new Thread(() => Serve(peer)) { IsBackground = true, Name = "Photon peer" }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Serve(Peer peer)
        {
            try
            {
                var stream = peer.Client.GetStream();
                while (true)
                {
                    byte code;
                    var parameters = Protocol.Read(stream, out code);
                    lock (Sync)
                    {
                        if (stopped)
                        {
                            return;
                        }
                        try
                        {
                            Handle(peer, code, parameters);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Photon server: " + e);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (Sync)
            {
                if (!stopped)
                {
                    peers.Remove(peer);
                    Leave(peer, true);
                    LobbiesChanged = true;
                }
            }
        }

        private void Handle(Peer peer, byte code, Dictionary<byte, object> p)
        {
            switch (code)
            {
                case Code.Connect:
                    peer.UserId = (string)p[0] ?? Guid.NewGuid().ToString("N");
                    peer.NickName = (string)p[1];
                    peer.Send(Code.Connected, new Dictionary<byte, object> { { 0, ServerTimestamp }, { 1, peer.UserId } });
                    SendLobbyState(peer);
                    break;
                case Code.JoinLobby:
                    peer.Lobby = (string)p[0] ?? string.Empty;
                    AddLobby(peer.Lobby);
                    peer.Send(Code.JoinedLobby, new Dictionary<byte, object> { { 0, peer.Lobby } });
                    LobbiesChanged = true;
                    SendLobbyState(peer);
                    break;
                case Code.LeaveLobby:
                    peer.Lobby = null;
                    peer.Send(Code.LeftLobby, null);
                    LobbiesChanged = true;
                    break;
                case Code.CreateRoom:
                    string name = string.IsNullOrEmpty((string)p[0]) ? Guid.NewGuid().ToString() : (string)p[0];
                    if (Rooms.Any(r => r.Name == name))
                    {
                        Fail(peer, code, 32766, "A game with the specified id already exist.");
                        break;
                    }
                    var room = new Room
                    {
                        Server = this, Name = name, Lobby = (string)p[1] ?? string.Empty, MaxPlayers = (byte)p[2], PlayerTtl = (int)p[3],
                        EmptyRoomTtl = (int)p[4], IsOpen = (bool)p[5], IsVisible = (bool)p[6], Properties = (Hashtable)p[7],
                        PropsForLobby = (string[])p[8]
                    };
                    AddLobby(room.Lobby);
                    Rooms.Add(room);
                    rules.OnCreated(room);
                    Join(peer, room, true, p);
                    break;
                case Code.JoinRoom:
                    var named = Rooms.Find(r => r.Name == (string)p[0]);
                    bool known = named != null && named.Players.Any(x => x.UserId == peer.UserId);
                    if (named == null)
                    {
                        Fail(peer, code, 32758, "Game does not exist");
                    }
                    else if (!known && !named.IsOpen)
                    {
                        Fail(peer, code, 32764, "Game closed");
                    }
                    else if (!known && named.IsFull)
                    {
                        Fail(peer, code, 32765, "Game full");
                    }
                    else
                    {
                        Join(peer, named, false, p);
                    }
                    break;
                case Code.JoinRandomRoom:
                    var expected = (Dictionary<object, object>)(Hashtable)p[7];
                    byte max = (byte)p[2];
                    var match = Rooms.Find(r => r.Lobby == (string)p[1] && r.IsOpen && r.IsVisible && !r.IsFull
                        && (max == 0 || r.MaxPlayers == max) && expected.All(e => Equals(r.Properties[e.Key], e.Value)));
                    if (match == null)
                    {
                        Fail(peer, code, 32760, "No match found");
                    }
                    else
                    {
                        Join(peer, match, false, p);
                    }
                    break;
                case Code.LeaveRoom:
                    Leave(peer, false);
                    peer.Send(Code.LeftRoom, null);
                    break;
                case Code.SetPlayerProps:
                    if (peer.Actor != null)
                    {
                        var changed = (Hashtable)p[10];
                        peer.Room.SetPlayerProperties(peer.Actor, changed);
                        rules.OnPlayerPropertiesChanged(peer.Room, peer.Actor, changed);
                    }
                    break;
                case Code.SetRoomFlags:
                    if (peer.Room != null && p.ContainsKey(5))
                    {
                        peer.Room.IsOpen = (bool)p[5];
                    }
                    if (peer.Room != null && p.ContainsKey(6))
                    {
                        peer.Room.IsVisible = (bool)p[6];
                    }
                    break;
                case Code.RaiseEvent:
                    if (peer.Actor != null)
                    {
                        RaiseEvent(peer.Room, peer.Actor, (byte)p[0], p[1], (int[])p[2]);
                    }
                    break;
                case Code.Custom:
                    short operation = (short)p[244];
                    var answer = operations.Handle(peer.UserId, operation, (Hashtable)p[245]);
                    peer.Send(Code.Custom, new Dictionary<byte, object> { { 244, operation }, { 245, answer } });
                    break;
            }
        }

        private static void Fail(Peer peer, byte request, short error, string message)
        {
            peer.Send(Code.JoinFailed, new Dictionary<byte, object> { { 0, request }, { 1, error }, { 2, message } });
        }

        private static object[] Describe(RoomPlayer p)
        {
            return new object[] { p.ActorId, p.UserId, p.NickName, p.Properties, p.Active };
        }

        private void Join(Peer peer, Room room, bool created, Dictionary<byte, object> p)
        {
            if (peer.Room != null)
            {
                Leave(peer, false);
            }
            var player = room.Players.Find(x => x.UserId == peer.UserId);
            if (player == null)
            {
                player = new RoomPlayer { ActorId = room.NextActorId++, UserId = peer.UserId };
                room.Players.Add(player);
            }
            else if (player.Peer != null && player.Peer != peer)
            {
                player.Peer.Room = null;
                player.Peer.Actor = null;
            }
            player.NickName = (string)p[9];
            NetworkingPeer.Merge(player.Properties, (Hashtable)p[10]);
            player.Active = true;
            player.Peer = peer;
            peer.Room = room;
            peer.Actor = player;
            peer.Lobby = null;
            peer.Send(Code.Joined, new Dictionary<byte, object>
            {
                { 0, room.Name }, { 1, player.ActorId }, { 2, room.MaxPlayers }, { 3, room.IsOpen }, { 4, room.IsVisible },
                { 5, room.Properties }, { 6, room.Players.Select(x => (object)Describe(x)).ToArray() }, { 7, created }
            });
            room.Send(Code.PlayerJoined, new Dictionary<byte, object> { { 0, Describe(player) } }, x => x != player);
            LobbiesChanged = true;
            rules.OnJoined(room, player);
        }

        /// <summary>Takes the peer out of its room: for good, or (a dropped connection with PlayerTtl) as inactive.</summary>
        private void Leave(Peer peer, bool dropped)
        {
            Room room = peer.Room;
            RoomPlayer player = peer.Actor;
            peer.Room = null;
            peer.Actor = null;
            if (room == null || player.Peer != peer)
            {
                return;
            }
            bool keep = dropped && room.PlayerTtl != 0;
            player.Peer = null;
            player.Active = false;
            player.InactiveSince = ServerTimestamp;
            if (!keep)
            {
                room.Players.Remove(player);
            }
            room.Send(Code.PlayerLeft, new Dictionary<byte, object> { { 0, player.ActorId }, { 1, keep } }, x => true);
            LobbiesChanged = true;
            rules.OnLeft(room, player);
        }

        private void RaiseEvent(Room room, RoomPlayer sender, byte code, object content, int[] targets)
        {
            var data = new Dictionary<byte, object> { { 0, code }, { 1, content }, { 2, sender.ActorId } };
            room.Send(Code.Event, data, x => targets == null ? x != sender : targets.Contains(x.ActorId));
            if (targets != null && targets.Contains(0))
            {
                rules.OnEvent(room, sender, code, content);
            }
        }

        private void AddLobby(string lobby)
        {
            if (!lobbies.Contains(lobby))
            {
                lobbies.Add(lobby);
            }
        }

        /// <summary>Lobby statistics to a peer outside rooms, and the room list of its lobby.</summary>
        private void SendLobbyState(Peer peer)
        {
            peer.Send(Code.LobbyStats, new Dictionary<byte, object>
            {
                { 0, lobbies.ToArray() },
                { 1, lobbies.Select(l => Rooms.Where(r => r.Lobby == l).Sum(r => r.Players.Count(x => x.Active))
                    + peers.Count(x => x.Room == null && x.Lobby == l)).ToArray() },
                { 2, lobbies.Select(l => Rooms.Count(r => r.Lobby == l)).ToArray() }
            });
            if (peer.Lobby == null)
            {
                return;
            }
            var list = Rooms.Where(r => r.Lobby == peer.Lobby && r.IsVisible).Select(r =>
            {
                var props = new Hashtable();
                foreach (string key in r.PropsForLobby.Where(k => r.Properties.ContainsKey(k)))
                {
                    props[key] = r.Properties[key];
                }
                return (object)new object[] { r.Name, props, r.Players.Count, r.MaxPlayers, r.IsOpen };
            });
            peer.Send(Code.RoomList, new Dictionary<byte, object> { { 0, list.ToArray() } });
        }

        private void Tick()
        {
            lock (Sync)
            {
                if (stopped)
                {
                    return;
                }
                int now = ServerTimestamp;
                foreach (var room in Rooms.ToArray())
                {
                    try
                    {
                        foreach (var gone in room.Players.Where(x => !x.Active && room.PlayerTtl > 0 && now - x.InactiveSince >= room.PlayerTtl).ToList())
                        {
                            room.Players.Remove(gone);
                            room.Send(Code.PlayerLeft, new Dictionary<byte, object> { { 0, gone.ActorId }, { 1, false } }, x => true);
                            LobbiesChanged = true;
                        }
                        if (room.Players.Any(x => x.Active))
                        {
                            room.EmptySince = -1;
                        }
                        else if (room.EmptySince < 0)
                        {
                            room.EmptySince = now;
                        }
                        else if (now - room.EmptySince >= room.EmptyRoomTtl)
                        {
                            Rooms.Remove(room);
                            LobbiesChanged = true;
                            continue;
                        }
                        rules.Update(room);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Photon server: " + e);
                    }
                }
                if (LobbiesChanged)
                {
                    LobbiesChanged = false;
                    foreach (var peer in peers.Where(x => x.Room == null && x.UserId != null))
                    {
                        SendLobbyState(peer);
                    }
                }
            }
        }
    }
}
