/*
 * Extends the base game state for networked Photon play. Init maps each player's Photon UserId to
 * its Player, subscribes to the human player's row checks and booster changes and to the network
 * component's room and property events, and binds each booster button to BuyBooster. Booster
 * purchases, row conditions and the final checked-cell count are sent as encrypted gameplay events
 * through RaiseEvent, with TargetActors a one-element array left at 0. Incoming player property
 * changes update avatars and the winners table. A winningCondition for the last row ends the game.
 * A booster button is blocked when it is bought and released by the matching booster-changed
 * callback.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Loto
{
    public class OnlineGameState : GameState
    {
        private BoosterPanel boosters;
        /// <summary>
        /// Maps a Photon UserId to the game's Player; filled once in Init and read on every
        /// property change.
        /// </summary>
        private Dictionary<string, Player> photonPlayers;
        private NetworkComponent photonComponent;
        
        
        /// <summary>
        /// Raised instead of sending a purchase when the known silver balance is below the
        /// booster's price.
        /// </summary>
        public event Action OnInsufficientBoosterMoney;

        public static string StateName
        {
            get { return "OnlineGameState"; }
        }

        public override string Name
        {
            get { return StateName;  }
        }

        public OnlineGameState()
        {
            
        }

        /// <summary>
        /// The constructor does nothing, so Init must run before any other member is used; the
        /// fields it sets are dereferenced without null checks.
        /// </summary>
        public void Init(int[] kegs, Player[] players, HumanPlayer humanPlayer, 
            BoosterPanel boosters,
            NetworkComponent photonComponent)
        {
            base.Init(kegs, players, humanPlayer);

            this.boosters = boosters;
            this.photonComponent = photonComponent;

            photonPlayers = new Dictionary<string, Player>();
            for (int i = 0; i < players.Length; i++)
            {
                // The human player is keyed by the local Photon user. Every other entry must be a
                // RemotePlayer, or the cast throws InvalidCastException.
                if (players[i] == humanPlayer)
                {
                    photonPlayers[PhotonNetwork.player.UserId] = players[i];
                }
                else
                {
                    photonPlayers[((RemotePlayer)players[i]).GetPhotonPlayer().UserId] = players[i];
                }
            }
            
            humanPlayer.OnRowChecked += HumanPlayer_OnRowChecked;
            humanPlayer.OnNumberChecked += HumanPlayer_OnNumberChecked;

            photonComponent.OnJoinedRoomEvent += OnJoinedRoomEvent;
            photonComponent.OnPhotonPlayerPropertiesChangedEvent += OnPhotonPlayerPropertiesChangedEvent;

            humanPlayer.HighlightBoosterChanged += HighlightBoosterChanged;
            humanPlayer.CheckMissedBoosterChanged += CheckMissedBoosterChanged;
            humanPlayer.AutoCheckBoosterChanged += AutoCheckBoosterChanged;
            
            // The buy-ticket button hides itself before the purchase is sent; AddPlayerTicket and
            // gameStep hide it too, and only Abandon shows it again.
            boosters.BuyTicketButton.Initialization(() =>
            {
                boosters.BuyTicketButton.gameObject.SetActive(false);
                BuyBooster(Network.Property.Value.Booster.addTicket);
            });

            boosters.HighlightBonus.ButtonView.Initialization(() =>
            {
                BuyBooster(Network.Property.Value.Booster.torchlight);
            });
            
            boosters.CheckMissedBonus.ButtonView.Initialization(() =>
            {
                BuyBooster(Network.Property.Value.Booster.returnMiss);
            });
            
            boosters.AutoCheckOneBonus.ButtonView.Initialization(() =>
            {
                BuyBooster(Network.Property.Value.Booster.autoOneCheck);
            });
            
            boosters.AutoCheckFiveBonus.ButtonView.Initialization(() =>
            {
                BuyBooster(Network.Property.Value.Booster.autoFiveCheck);
            });
        }

        /// <summary>
        /// obj is true when the highlight booster becomes active. The button's enabled state is its
        /// inverse, and activation also calls CancelWaitAndEnable, pairing with the WaitAndBlock
        /// call in BuyBooster.
        /// </summary>
        private void HighlightBoosterChanged(bool obj)
        {
            boosters.HighlightBonus.SetEnabled(!obj);
            if (obj)
            {
                boosters.HighlightBonus.CancelWaitAndEnable();
            }
        }

        private void CheckMissedBoosterChanged(bool obj)
        {
            boosters.CheckMissedBonus.SetEnabled(!obj);
            if (obj)
            {
                boosters.CheckMissedBonus.CancelWaitAndEnable();
            }
        }

        /// <summary>
        /// The counter is shown when it leaves zero and hidden when it reaches zero. For example,
        /// 0→5 shows it with 5, and 1→0 writes 0 and then hides it. Any increase, such as 0→5, also
        /// calls CancelWaitAndEnable on both auto-check buttons, which BuyBooster blocks together.
        /// </summary>
        private void AutoCheckBoosterChanged(int oldVal, int newVal)
        {
            if (oldVal == 0)
            {
                boosters.AutoCheckInfo.gameObject.SetActive(true);
            }
            boosters.AutoCheckInfo.SetNumber(newVal);
            if (newVal == 0)
            {
                boosters.AutoCheckInfo.gameObject.SetActive(false);
            }


            if (newVal > oldVal)
            {
                boosters.AutoCheckFiveBonus.CancelWaitAndEnable();
                boosters.AutoCheckOneBonus.CancelWaitAndEnable();
            }

        }

        /// <summary>
        /// The balance check runs only when the local player has a balanceSilver property; without
        /// it the purchase is sent unchecked. The price is read from Data.Booster.countCoins,
        /// indexed by the enum's numeric value.
        /// </summary>
        private void BuyBooster(Network.Property.Value.Booster booster)
        {
            int countMoney;
            
            
            if (NetworkComponent.GetProperty(PhotonNetwork.player.CustomProperties, (byte)Network.Property.Key.Player.balanceSilver, out countMoney))
            {
                if (countMoney < Data.Booster.countCoins[(int) booster])
                {
                    if (OnInsufficientBoosterMoney != null)
                        OnInsufficientBoosterMoney();
                    return;
                }
            }

            // Both auto-check buttons block for 2 seconds whichever one was bought, since both
            // feed the counter handled in AutoCheckBoosterChanged. returnMiss and torchlight block
            // only their own button with no delay, and addTicket blocks nothing here.
            if (booster == Network.Property.Value.Booster.autoFiveCheck
                || booster == Network.Property.Value.Booster.autoOneCheck)
            {
                boosters.AutoCheckFiveBonus.WaitAndBlock(2f);
                boosters.AutoCheckOneBonus.WaitAndBlock(2f);
            }
            else if (booster == Network.Property.Value.Booster.returnMiss)
            {
                boosters.CheckMissedBonus.WaitAndBlock(0f);
            }
            else if (booster == Network.Property.Value.Booster.torchlight)
            {
                boosters.HighlightBonus.WaitAndBlock(0f);
            }
            // The payload maps Key.Booster.name to the booster's byte value.
            var table = NetworkComponent.GetFormatTable(new[] {(byte)Network.Property.Key.Booster.name}, new object[] {(byte) booster});
            var options = new RaiseEventOptions {TargetActors = new int[1], Encrypt = true};
            PhotonNetwork.RaiseEvent((byte)Module.Event.gameplay, table, true, options);
        }
        
        /// <summary>
        /// rowNumber is not used; the condition sent is the one GetConditionInfo builds for the
        /// ticket.
        /// </summary>
        private void HumanPlayer_OnRowChecked(Player Sender, int rowNumber, int ticketNumber)
        {
            sendCondition(player.GetConditionInfo(ticketNumber));
        }
        
        /// <summary>
        /// Sends the serialized condition under Key.Player.condition; syncWithPhoton also uses this
        /// to replay conditions the avatar does not yet show.
        /// </summary>
        private void sendCondition(Protocols.GameProtocol.ConditionInfo condition)
        {
            Debug.LogFormat("SEND CONDITION: {0}", condition.Serialize());

            var table = NetworkComponent.GetFormatTable(new[]
                {
                    (byte)Network.Property.Key.Player.condition
                },
                
                new object[]
                {
                    condition.Serialize()
                });
            
            var options = new RaiseEventOptions {TargetActors = new int[1], Encrypt = true};
            PhotonNetwork.RaiseEvent((byte)Module.Event.gameplay, table, true, options);
        }
        
        private void HumanPlayer_OnNumberChecked(Player Sender, int number, int ticketNumber)
        {
        }

        public override void AddPlayerTicket(int ticketNr)
        {
            base.AddPlayerTicket(ticketNr);
            boosters.BuyTicketButton.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Changes are ignored unless CurrentStage is InProgress. The changed player must be in
        /// photonPlayers, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void OnPhotonPlayerPropertiesChangedEvent(PhotonPlayer player, Hashtable properties)
        {

            if (CurrentStage != GameStage.InProgress)
            {
                return;
            }

            Player changedPlayer = photonPlayers[player.UserId];
   
            foreach (System.Collections.DictionaryEntry entry in properties)
            {
                // Keys are the numeric strings of the enum values (ToString("D")); non-string keys
                // and null values are skipped.
                if (entry.Key.GetType() != typeof (string) || entry.Value == null)
                {
                    continue;
                }
                
                string key = (string) entry.Key;
                if (key == Network.Property.Key.Player.condition.ToString("D"))
                {
                    if (changedPlayer.AvatarView != null)
                    {
                        // A plain condition updates the avatar with false as its second argument;
                        // a winning condition passes true.
                        changedPlayer.AvatarView.SetState((byte)entry.Value, false);
                    }
                }
                else if (key == Network.Property.Key.Player.winningCondition.ToString("D"))
                {
                    if (changedPlayer.AvatarView != null)
                    {
                        changedPlayer.AvatarView.SetState((byte)entry.Value, true);
                    }

                    // Records who won at this row index. The last index, Data.Ticket.rows - 1,
                    // finishes the game; for example, with 3 rows a winningCondition of 2 ends it.
                    winners[(byte) entry.Value] = changedPlayer;
                    if ((byte) entry.Value == Data.Ticket.rows - 1)
                    {
                        callOnGameFinished();
                    }
                }
            }
        }
        
        /// <summary>
        /// After the base finish, the boosters are hidden and the property handler is detached, so
        /// no further property events reach this state. The checked-cell count is then reported.
        /// </summary>
        protected override void callOnGameFinished()
        {
            base.callOnGameFinished();
            
            boosters.gameObject.SetActive(false);
            photonComponent.OnPhotonPlayerPropertiesChangedEvent -= OnPhotonPlayerPropertiesChangedEvent;
            
            TrySendChecked();
        }
        
        protected void TrySendChecked()
        {
            // The count is narrowed to byte, so values above 255 wrap.
            byte myCheckedKegs = (byte) player.GetCheckedCellsNumber();
            
            ExitGames.Client.Photon.Hashtable table = NetworkComponent.GetFormatTable(new[]
                {
                    (byte)Network.Property.Key.Event.checkedNumbers
                }, new object[]
                {
                    myCheckedKegs
                });

            RaiseEventOptions options = new RaiseEventOptions { TargetActors = new int[1], Encrypt = true };
            
            PhotonNetwork.RaiseEvent((byte)Module.Event.gameplay, table, true, options);
        }

        /// <summary>
        /// On joining a room, all four booster buttons are unlocked and any conditions the avatar
        /// does not yet show are resent.
        /// </summary>
        private void OnJoinedRoomEvent()
        {
            boosters.AutoCheckFiveBonus.Unlock();
            boosters.AutoCheckOneBonus.Unlock();
            boosters.CheckMissedBonus.Unlock();
            boosters.HighlightBonus.Unlock();
            
            syncWithPhoton();
        }
        
        /// <summary>
        /// Runs only when at least one row is checked and the avatar lacks the state for the
        /// highest row. It finds the first unset avatar index and sends a condition for each index
        /// from there up to the maximum condition's index, reusing one object with its index
        /// rewritten. For example, with state 0 set and a maximum index of 2, indexes 1 and 2 are
        /// sent.
        /// </summary>
        private void syncWithPhoton()
        {
            if (player.MaximumRowsChecked() > 0 && !player.AvatarView.IsStateSet(player.MaximumRowsChecked() - 1))
            {
                Protocols.GameProtocol.ConditionInfo condition = player.GetMaximumConditionInfo();
                int realIndex = condition.index;
                int avatarIndex = 0;
                while (player.AvatarView.IsStateSet(avatarIndex))
                {
                    avatarIndex++;
                }
                
                Debug.Log("SYNC WITH PHOTON");
                for (int i = avatarIndex; i <= realIndex; ++i)
                {
                    condition.index = i;
                    sendCondition(condition);
                }
            }
        }

        protected override void announceStartGame()
        {
            // Replaces the base announcement: the history gate opens over one main-timer step and
            // the speaker offers a ticket.
            history.OpenGate(mainTimer.StepDuration, iTween.EaseType.easeInExpo);
            speaker.OfferTicket();
        }

        protected override void gameStep(int step, bool fast = false)
        {
            base.gameStep(step, fast);
            // Once currentIndex reaches 2, the ticket can no longer be bought.
            if (currentIndex >= 2)
            {
                boosters.BuyTicketButton.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// The booster buttons are unlocked and the buy-ticket button is shown again, but the panel
        /// that holds them ends hidden.
        /// </summary>
        public override void Abandon()
        {
            base.Abandon();
            boosters.AutoCheckFiveBonus.Unlock();
            boosters.BuyTicketButton.gameObject.SetActive(true);
            boosters.AutoCheckOneBonus.Unlock();
            boosters.HighlightBonus.Unlock();
            boosters.CheckMissedBonus.Unlock();
            boosters.gameObject.SetActive(false);
            
        }
    }
}
