using UnityEngine;

/// <summary>
/// Defines the method PUN calls on components observed by a PhotonView.
/// </summary>
public interface IPunObservable
{
    /// <summary>
    /// Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
