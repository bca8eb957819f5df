/*
 * Translates Photon gameplay events into typed C# events. Init subscribes to
 * PhotonNetwork.OnEventCall and to the next active-scene change, which removes both subscriptions,
 * so the listener serves a single scene until Init is called again. Each gameplay event's content
 * is a byte-keyed dictionary. Every entry is matched against the Key.Event codes, cast to its
 * expected type and forwarded; keys that match no code are skipped. The casts assume the sender's
 * types, and a mismatch throws InvalidCastException.
 */
using ExitGames.Client.Photon;
using System;
using System.Linq;
using Loto.Network.Property;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Loto
{

    public class PhotonEventsListener
	{
        public event Action<bool> OnOpenRoomEvent;
        public event Action<int[]> OnGotKegs;
        public event Action<int[]> OnGotTickets;
        public event Action<int[], int[]> OnGotKegsAndTickets;
        public event Action<Value.Booster> OnGotBooster;
        public event Action<int> OnAddedTicket;
        public event Action<int> OnGotStartRank;
        public event Action<int> OnGotFinishRank;
        public event Action<int> OnGotStartExp;
        public event Action<int> OnGotFinishExp;
        public event Action<int> OnGotStartLevel;
        public event Action<int> OnGotFinishLevel;
        public event Action<int[]> OnGotExpLevels;
        public event Action<string> OnGotChests;
        public event Action OnAbandonGame;
        
        public void Init()
        {
            PhotonNetwork.OnEventCall += this.OnEventCallHandler;
            SceneManager.activeSceneChanged += UnityEngine_SceneManagement_SceneManager_activeSceneChanged;
        }

        /// <summary>
        /// One-shot: the first scene change detaches this handler and the Photon event handler.
        /// </summary>
        private void UnityEngine_SceneManagement_SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
        {
            SceneManager.activeSceneChanged -= UnityEngine_SceneManagement_SceneManager_activeSceneChanged;
            PhotonNetwork.OnEventCall -= OnEventCallHandler;
        }

        private void OnDestroy()
        {
            PhotonNetwork.OnEventCall -= OnEventCallHandler;
        }
        
        private void OnEventCallHandler(byte eventCode, object content, int senderId)
        {
            // Events with any other code are ignored.
            if (eventCode != (byte)Module.Event.gameplay)
            {
                return;
            }
            
            Debug.LogFormat("Got event: {0} ", content);
            // This is a direct cast, so content of another type throws before reaching the null
            // check, which catches only null content.
            var table = (System.Collections.Generic.Dictionary<byte, object>)content;
            if (table == null)
            {
                return;
            }

            foreach (var pair in table)
            {
                Debug.LogFormat("Got event: {0}, {1}", pair.Key, pair.Value);
                // The value is a closed flag; it is inverted so subscribers receive whether the
                // room is open.
                if (pair.Key == (byte)Key.Event.closeRoom)
                {
                    if (OnOpenRoomEvent != null)
                        OnOpenRoomEvent(!(bool)pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.kegs)
                {
                    // Byte arrays are widened to int arrays for subscribers; the tickets entry
                    // below is handled the same way.
                    if (OnGotKegs != null)
                        OnGotKegs(((byte[]) pair.Value).Select(x => (int) x).ToArray());
                }
                else if (pair.Key == (byte)Key.Event.tickets)
                {
                    if (OnGotTickets != null)
                        OnGotTickets(((byte[]) pair.Value).Select(x => (int) x).ToArray());
                }
                else if (pair.Key == (byte)Key.Event.booster)
                {
                    // The booster payload is a nested Hashtable. addTicket goes to OnAddedTicket
                    // with the ticket number from Key.Booster.ticket; every other booster goes to
                    // OnGotBooster.
                    var value = pair.Value as ExitGames.Client.Photon.Hashtable;
                    Value.Booster booster = (Value.Booster) value[(byte)Key.Booster.name];
                    
                    if (booster != Value.Booster.addTicket)
                    {
                        if (OnGotBooster != null)
                            OnGotBooster(booster);
                    }
                    else
                    {
                        if (OnAddedTicket != null)
                            OnAddedTicket((byte) value[(byte)Key.Booster.ticket]);
                    }
                }
                else if (pair.Key == (byte)Key.Event.startRang)
                {
                    if (OnGotStartRank != null)
                        OnGotStartRank((int) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.finishRang)
                {
                    if (OnGotFinishRank != null)
                        OnGotFinishRank((int) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.startExp)
                {
                    if (OnGotStartExp != null)
                        OnGotStartExp((int) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.finishExp)
                {
                    if (OnGotFinishExp != null)
                        OnGotFinishExp((int) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.startLevel)
                {
                    if (OnGotStartLevel != null)
                        OnGotStartLevel((int) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.expLevels)
                {
                    // The array is logged and then forwarded unchanged.
                    var levels = (int[]) pair.Value;
                    Debug.LogFormat("Levels: {0}", string.Join(", ", levels.Select(x => x.ToString()).ToArray()));
                    OnGotExpLevels?.Invoke((int[]) pair.Value);

                }
                else if (pair.Key == (byte)Key.Event.finishLevel)
                {
                    if (OnGotFinishLevel != null)
                        OnGotFinishLevel((int) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.chests)
                {
                    if (OnGotChests != null)
                        OnGotChests((string) pair.Value);
                }
                else if (pair.Key == (byte)Key.Event.gameStatus)
                {
                    // Any gameStatus entry is treated as an abandon; its value is not read.
                    if (OnAbandonGame != null)
                        OnAbandonGame();
                }
            }
        }
    }


}
