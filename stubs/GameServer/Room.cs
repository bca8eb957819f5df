// Stand-in for the game's server: the rooms of its Photon endpoint and the hooks of the game's rules.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Code = ExitGames.Client.Photon.Protocol.Code;

namespace GameServer
{
    /// <summary>The game's rules for its rooms. Every call runs under PhotonServer.Sync.</summary>
    public interface IRoomRules
    {
        /// <summary>A room was created with the creator's options and properties, before the creator joins.</summary>
        void OnCreated(Room r);

        /// <summary>p joined r, or rejoined it (same ActorId, Active again); it already has the room.</summary>
        void OnJoined(Room r, RoomPlayer p);

        /// <summary>p stopped being active: it left (no longer in r.Players) or dropped (still there, may rejoin within PlayerTtl).</summary>
        void OnLeft(Room r, RoomPlayer p);

        /// <summary>The client of p changed its properties; they are merged and sent to everyone already.</summary>
        void OnPlayerPropertiesChanged(Room r, RoomPlayer p, Hashtable changed);

        /// <summary>An event raised to actor 0 (the server).</summary>
        void OnEvent(Room r, RoomPlayer sender, byte code, object content);

        /// <summary>About 10 times a second, for each room.</summary>
        void Update(Room r);
    }

    /// <summary>The custom operation 100 by sub-code; the answer goes back to that peer (null too).</summary>
    public interface ICustomOperations
    {
        Hashtable Handle(string userId, short code, Hashtable data);
    }

    public class RoomPlayer
    {
        public int ActorId;

        public string UserId;

        public string NickName;

        public Hashtable Properties = new Hashtable();

        public bool Active;

        internal Peer Peer;

        internal int InactiveSince;
    }

    public class Room
    {
        private bool open = true;

        private bool visible = true;

        internal PhotonServer Server;

        internal int NextActorId = 1;

        internal int EmptySince = -1;

        public string Name;

        public string Lobby = string.Empty;

        public Hashtable Properties = new Hashtable();

        /// <summary>Actors in the order they joined; inactive ones stay until PlayerTtl runs out.</summary>
        public List<RoomPlayer> Players = new List<RoomPlayer>();

        public byte MaxPlayers;

        /// <summary>Milliseconds a dropped player may rejoin; 0 = none, -1 = forever.</summary>
        public int PlayerTtl;

        /// <summary>Milliseconds the room lives on without active players.</summary>
        public int EmptyRoomTtl;

        public string[] PropsForLobby = new string[0];

        /// <summary>Free for the rules.</summary>
        public object RulesState;

        public bool IsOpen
        {
            get { return open; }
            set { open = value; Changed(); }
        }

        public bool IsVisible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public RoomPlayer MasterClient
        {
            get { return Players.FirstOrDefault(p => p.Active); }
        }

        public bool IsFull
        {
            get { return MaxPlayers != 0 && Players.Count >= MaxPlayers; }
        }

        /// <summary>Merges the changes (null removes a key) and tells every active player.</summary>
        public void SetProperties(Hashtable changes)
        {
            NetworkingPeer.Merge(Properties, changes);
            Send(Code.RoomProps, new Dictionary<byte, object> { { 0, changes } }, p => true);
            Changed();
        }

        /// <summary>Merges the changes into the player's properties (null removes a key) and tells every active player.</summary>
        public void SetPlayerProperties(RoomPlayer player, Hashtable changes)
        {
            NetworkingPeer.Merge(player.Properties, changes);
            Send(Code.PlayerProps, new Dictionary<byte, object> { { 0, player.ActorId }, { 1, changes } }, p => true);
        }

        /// <summary>Sends an event from the server (sender 0) to these actors, or to every active player when null.</summary>
        public void RaiseEvent(byte code, object content, int[] targetActors)
        {
            Send(Code.Event, new Dictionary<byte, object> { { 0, code }, { 1, content }, { 2, 0 } },
                p => targetActors == null || targetActors.Contains(p.ActorId));
        }

        internal void Send(byte code, Dictionary<byte, object> parameters, Func<RoomPlayer, bool> to)
        {
            foreach (var player in Players)
            {
                if (player.Active && player.Peer != null && to(player))
                {
                    player.Peer.Send(code, parameters);
                }
            }
        }

        private void Changed()
        {
            if (Server != null)
            {
                Server.LobbiesChanged = true;
            }
        }
    }
}
