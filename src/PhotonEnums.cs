/// <summary>
/// The receiver groups to target with a PhotonView's RPC.
/// </summary>
public enum ReceiverGroup : byte
{
    /// <summary>
    /// Sends the RPC to everyone else. This is the default target.
    /// </summary>
    Others = 0,
    /// <summary>
    /// Sends the RPC to everyone, this client included.
    /// </summary>
    All = 1,
    /// <summary>
    /// Sends the RPC to PUN's server Master Client. If this clients is the MasterClient, the call will be executed locally.
    /// </summary>
    MasterClient = 2
}

/// <summary>
/// Server <see cref="ServerConnection">connection</see> to access a specific sub-server. Mostly used in Photon Cloud.
/// </summary>
public enum ServerConnection
{
    /// <summary>
    /// MasterServer is 0, GameServer 1 and NameServer 2, all implicit, so inserting a member shifts
    /// the later values. With no explicit base type this enum is int-backed, unlike the byte-backed
    /// ReceiverGroup.
    /// </summary>
    MasterServer,
    GameServer,
    NameServer
}
