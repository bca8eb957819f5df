/*
 * Sends a Photon custom operation from a coroutine and hands the response table, or null, to a
 * callback. Before sending, a one-shot handler is attached to the peer's OnCustomResponse event.
 * It is detached on the first reply with a matching code or when the timeout passes. A shared
 * gotResult flag makes sure the callback runs only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ExitGames.Client.Photon;

using UnityEngine;

using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Loto
{
    static class NetworkingPeerExtension
    {
        public delegate void OnCustomResponseDelegate(short operationCode, Hashtable parameters);

        /// <summary>
        /// Must be run with StartCoroutine. The callback gets null when there is no named lobby, or
        /// when no reply with the same code arrives within timeout seconds.
        /// </summary>
        static internal IEnumerator SendCustomOperation(this NetworkingPeer instance, short code, Hashtable data, float timeout, Action<Hashtable> callback)
        {
            if (PhotonNetwork.lobby == null || string.IsNullOrEmpty(PhotonNetwork.lobby.Name))
            {
                callback(null);
                yield break;
            }
            Dictionary<byte, object> param = new Dictionary<byte, object>();
            
            param[(byte)244] = code;
            param[(byte)245] = data;
            bool gotResult = false;
            // func is declared as null first so that the lambda can refer to itself when it
            // unsubscribes.
            OnCustomResponseDelegate func =  null;
            func = (short rcode, Hashtable rdata) =>
                {
                    // Replies for other codes are ignored, and gotResult stops a second matching
                    // reply from calling the callback again.
                    if (rcode == code && !gotResult)
                    {
                        gotResult = true;
                        instance.OnCustomResponse -= func;
                        callback(rdata);
                    }
                };
            instance.OnCustomResponse += func;
            PhotonNetwork.networkingPeer.OpCustom(100, param, true);
            // The coroutine always waits for the full timeout, even after an early reply; the
            // check after the wait only acts when nothing arrived.
            yield return new WaitForSeconds(timeout);
            if (!gotResult)
            {
                gotResult = true;
                instance.OnCustomResponse -= func;
                callback(null);
            }
        }
    }
}
