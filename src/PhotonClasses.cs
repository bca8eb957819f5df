/*
 * Declares shared types for networked play and ads. There are enums for logging level,
 * authentication, transform and rigidbody serialization, view synchronization, ownership,
 * encryption, connection state, joining and matchmaking. There is also a class of byte key
 * constants and an ad interface with its two event delegates. None of them hold logic. Most values
 * are implicit, so the order of members fixes the numbers they carry.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;


/// <summary>
/// Used to define the level shown sent to Photon Server (as long as it uses default logging).
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>
    /// Implicit values 0, 1 and 2; inserting a member before Full renumbers it.
    /// </summary>
    ErrorsOnly,
    Informational,
    Full,
}


/// <summary>
/// Delegate for ad events
/// </summary>
public delegate void AdEventHandler(IMediatorAd sender, System.EventArgs e);

/// <summary>
/// Delegate for ad load error events
/// </summary>
public delegate void AdLoadErrorEventHandler(IMediatorAd sender, LoadErrorEventArgs e);

/// <summary>
/// An ad that can be requested and shown
/// </summary>
public interface IMediatorAd
{
    /// <summary>
    /// Subscribers receive the ad itself as sender, so one handler can serve several ads and tell
    /// them apart by NameAd.
    /// </summary>
    event AdEventHandler AdReady;
    event AdEventHandler AdClosed;
    /// <summary>
    /// Load failures use their own delegate, so handlers get LoadErrorEventArgs instead of plain
    /// EventArgs.
    /// </summary>
    event AdLoadErrorEventHandler AdLoadError;

    void Show();
    void Request();
    bool IsReady();

    string NameAd { get; }
}

/// <summary>
/// Photon implements a few variants of AuthenticationMode, which select how the Photon connection is initiated and even if Photon Cloud handles access control. This selection is directly related to the authentication setup defined in the Photon Cloud Dashboard.
/// </summary>
public enum AuthModeOption
{
    /// <summary>
    /// Implicit values 0, 1 and 2 for Auth, AuthOnce and AuthOnceWss.
    /// </summary>
    Auth,
    AuthOnce,
    AuthOnceWss
}


/// <summary>
/// Available serialization options for PhotonTransformView.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>
    /// OnlyPosition is 0 and All is 4; as the default value, OnlyPosition is what an unset field
    /// holds.
    /// </summary>
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All,
}


/// <summary>
/// Available serialization options for PhotonRigidbodyView.
/// </summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,

    All,
}


/// <summary>
/// Options for synchronizing a PhotonView. • Off, ReliableDeltaCompressed, • Unreliable, UnreliableOnChange
/// </summary>
/// <remarks>
/// Used in: PhotonView.synchronization
/// </remarks>
public enum ViewSynchronization
{
    /// <summary>
    /// Off is 0 and therefore the default for an unset field.
    /// </summary>
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange,
}


/// <summary>
/// Options for ownership handling of PhotonViews.
/// </summary>
/// <remarks>
/// See PhotonView.ownershipTransfer.
/// </remarks>
public enum OwnershipOption
{
    /// <summary>
    /// Fixed is 0, so it is the default for an unset field; Takeover is 1 and Request is 2.
    /// </summary>
    Fixed,

    Takeover,

    Request,
}


/// <summary>
/// PayloadEncryption takes 0 while DatagramEncryption is pinned to 10, so members added after
/// PayloadEncryption get 1, 2 and so on without touching 10.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption,
    DatagramEncryption = 10,
}

/// <summary>
/// Byte constants 0, 1 and 2 declared as const, so their values are copied into the code that uses
/// them at compile time; changing one requires rebuilding that code.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}


/// <summary>
/// Internal State for the Connection Procedure.
/// </summary>
/// <remarks>
/// Do not change this.
/// </remarks>
public enum ConnectionState
{
    Disconnected,

    Connecting,
    Connected,
    
    Disconnecting,

    InitializingApplication,
}

/// <summary>
/// Internal, so only code in the same assembly can use it; values run 0 to 3 in the listed order.
/// </summary>
internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}

/// <summary>
/// Enum of "well known" property types for rooms and players.
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    /// <summary>Flag to define "no property type", so none in fact.</summary>
    None = 0,

    /// <summary>Flag for Room.CustomProperties</summary>
    Game = 1,

    /// <summary>Flag for Player.CustomProperties</summary>
    Actor = 2,

    /// <summary>Flag to select Player and Room.CustomProperties</summary>
    GameAndActor = Game | Actor
}


/// <summary>
/// Lite is a light-weight alternative,
/// SqlLobby comes with filter support using a SQL-like where-clause.
/// AsyncRandomLobby is available to speed up OpJoinRandom (by using another lobby).
/// </summary>
public enum LobbyType : byte
{
    /// <summary>Standard lobby suffices for basic game needs: It has no query support and a fixed size limit.</summary>
    Default = 0,

    /// <summary>Offers lobby queries using a SQL-like query syntax.</summary>
    SqlLobby = 2,

    /// <summary>Using this async lobby for OpJoinRandom generates way less serverside load and frees up processing time.</summary>
    AsyncRandomLobby = 3,
}


/// <summary>
/// Optional join mode that can be used in variant of PhotonNetwork.JoinRoom and PhotonNetwork.JoinOrCreateRoom.
/// </summary>
public enum JoinMode : byte
{
    /// <summary>
    /// Byte-backed, from Default at 0 through RejoinOnly at 3.
    /// </summary>
    Default,

    CreateIfNotExists,

    JoinOrRejoin,

    /// <summary>
    /// Used for PhotonNetwork.JoinRoom. This client only joins a room, if it already was in that room (before loosing the connection).
    /// </summary>
    RejoinOnly
}


/// <summary>
/// 	Available options for matchmaking when using JoinRandomRoom.
/// </summary>
/// <remarks>
/// Used in OpJoinRandom.
/// </remarks>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// 	Fills up rooms (oldest first) to get players together as fast as possible. Default.
    /// </summary>
    FillRoom,

    /// <summary>
    /// 	Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.
    /// </summary>
    SerialMatching,

    /// <summary>
    /// 	Joins a (fully) random room. Expected properties must match but aside from this, any available room might be selected.
    /// </summary>
    RandomMatching,
}
