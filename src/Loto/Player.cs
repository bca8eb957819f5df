/*
 * Defines the base Player and RemotePlayer, a Player bound to a PhotonPlayer. Player owns an
 * AvatarView and raises number, row, connection and ready events through virtual Call methods.
 * With an atlas, RemotePlayer adds the loaded texture to a DynamicSpriteAtlas and re-fetches its
 * sprite after each repack. Without an atlas, only the local player gets an avatar, taken straight
 * from Billing. Readiness and connection come from the network component's player events, each
 * filtered to this player's ID.
 */
using System;
using UnityEngine;
using ExitGames.Client.Photon;
using Loto.Models;
using Loto.Network.Property;
using Loto.Utility;

namespace Loto
{
    public class RemotePlayer : Player
    {
        public event Action<RemotePlayer> GotAvatar;
        
        private PhotonPlayer player;
        /// <summary>
        /// -1 means no texture has been added to the atlas yet; set by firstLoadTexture.
        /// </summary>
        public int AvatarIndex = -1;
        public Sprite Avatar;

        private DynamicSpriteAtlas dynamicAtlas;
        
        
        public bool Ready
        {
            get;
            private set;
        }

        /// <summary>
        /// View-only constructor: the player stays null, so InitViews shows an empty name until
        /// Init is called.
        /// </summary>
        public RemotePlayer(AvatarView avatar)
        {
            InitViews(avatar);
        }

        public RemotePlayer(PhotonPlayer player, 
            NetworkComponent photonComponent,
            DynamicSpriteAtlas atlas = null)
        {
            // Passes a null sprite, so Init loads the avatar from Billing or from the player's
            // avatar property.
            Init(player, photonComponent, null, atlas);
        }

        public void InitViews(AvatarView avatarView)
        {
            this.AvatarView = avatarView;
            this.AvatarView.Initialization(this.player != null ? this.player.NickName : string.Empty, this.Avatar, true);
        }

        /// <summary>
        /// With an atlas, the local player's texture comes from Billing, and a remote player with
        /// no given sprite loads a texture from the URL in its avatar property. Without an atlas,
        /// only the local player with no given sprite fetches one from Billing. Each call
        /// subscribes to three network events.
        /// </summary>
        public void Init(PhotonPlayer player, NetworkComponent photonComponent, Sprite avatar = null, 
            DynamicSpriteAtlas atlas = null)
        {
            this.player = player;

            string url = string.Empty;

            Avatar = avatar;

            if (AvatarView != null)
            {
                AvatarView.Initialization(player.NickName, avatar, true);
            }
            if (atlas != null)
            {
                dynamicAtlas = atlas;
                if (player.IsLocal)
                {
                    Model.Authorization.Billing.GetAvatarTexture(firstLoadTexture);

                    if (AvatarView != null)
                    {
                        AvatarView.Initialization(player.NickName, Avatar, true);
                    }
                }
                else if (avatar == null && NetworkComponent.GetProperty(player.CustomProperties, (byte)Key.Player.avatar, out url) 
                                        && !string.IsNullOrEmpty(url))
                {
                    CoroutineRunner.RunCoroutine(Coroutines.LoadTexture(url, firstLoadTexture));
                }
                // After each atlas repack, SetAvatar receives a fresh sprite for AvatarIndex.
                dynamicAtlas.OnRepackagedTextures += DynamicAtlas_OnRepackagedTextures;
            }
            else if (player.IsLocal)
            {
                if (avatar == null)
                {
                    Avatar = Model.Authorization.Billing.GetAvatar(gotAvatar);
                }
                if (AvatarView != null)
                {
                    AvatarView.Initialization(player.NickName, Avatar, true);
                }
            }
                
            
            byte ready = 0;
            NetworkComponent.GetProperty(player.CustomProperties, (byte)Key.Player.ready, out ready);
            Ready = ready == (byte)Value.Ready.ready;
            
            photonComponent.OnPhotonPlayerPropertiesChangedEvent += OnPhotonPlayerPropertiesChangedEvent;
            photonComponent.OnPhotonPlayerDisconnectedEvent += OnPhotonPlayerDisconnectedEvent;
            photonComponent.OnPhotonPlayerConnectedEvent += OnPhotonPlayerConnectedEvent;
        }

        /// <summary>
        /// A null texture is ignored, leaving AvatarIndex at -1.
        /// </summary>
        private void firstLoadTexture(Texture2D t)
        {
            if (t == null)
            {
                return;
            }

            AvatarIndex = dynamicAtlas.AddTexture(t);
            // Called directly so the new sprite is applied without waiting for a repack.
            DynamicAtlas_OnRepackagedTextures();
        }

        /// <summary>
        /// Does nothing until a texture has been added.
        /// </summary>
        private void DynamicAtlas_OnRepackagedTextures()
        {
            if (AvatarIndex != -1)
            {
                SetAvatar(dynamicAtlas.GetSprite(AvatarIndex));
            }
        }
        
        private void gotAvatar(Sprite Avatar)
        {
            SetAvatar(Avatar);
        }
        
        /// <summary>
        /// Updates the view when one is attached and raises GotAvatar after every assignment,
        /// including a null sprite.
        /// </summary>
        public void SetAvatar(Sprite Avatar)
        {
            this.Avatar = Avatar;
            if (this.AvatarView != null)
            {
                this.AvatarView.Avatar = Avatar;
            }
            if (GotAvatar != null)
                GotAvatar(this);
        }
        
        public PhotonPlayer GetPhotonPlayer()
        {
            return player;
        }

        /// <summary>
        /// Restores the atlas subscription removed on disconnect and refreshes the sprite at once.
        /// </summary>
        private void OnPhotonPlayerConnectedEvent(PhotonPlayer player)
        {
            if (player.ID != this.player.ID)
            {
                return;
            }

            if (dynamicAtlas != null)
            {
                dynamicAtlas.OnRepackagedTextures += DynamicAtlas_OnRepackagedTextures;
                DynamicAtlas_OnRepackagedTextures();
            }
            CallOnConnectionChanged(true);
        }
        
        private void OnPhotonPlayerDisconnectedEvent(PhotonPlayer player)
        {
            if (player.ID != this.player.ID)
            {
                return;
            }
            
            if (dynamicAtlas != null)
            {
                dynamicAtlas.OnRepackagedTextures -= DynamicAtlas_OnRepackagedTextures;
            }
            CallOnConnectionChanged(false);
        }
        
        /// <summary>
        /// Keys are the enum's numeric string (ToString("D")). CallOnReadyChanged fires on every
        /// ready update, even when the value is unchanged.
        /// </summary>
        private void OnPhotonPlayerPropertiesChangedEvent(PhotonPlayer player, Hashtable properties)
        {
            if (player.ID != this.player.ID)
            {
                return;
            }
            
            if (properties.ContainsKey(Key.Player.ready.ToString("D")) && properties[Key.Player.ready.ToString("D")] != null)
            {
                Ready = (byte) properties[Key.Player.ready.ToString("D")] == (byte)Value.Ready.ready;
                CallOnReadyChanged(Ready);
            }
        }
    }

    /// <summary>
    /// Base player: its events are raised only through the Call methods, and NewNumber and
    /// NumberMissed are empty hooks for subclasses.
    /// </summary>
    public class Player
    {
        public event Player.OnNumberCheckedDelegate OnNumberChecked;
        public event Player.OnRowCheckedDelegate OnRowChecked;
        public event Player.OnConnectionChangedDelegate OnConnectionChanged;
        public event Player.OnReadyChangedDelegate OnReadyChanged;
        public AvatarView AvatarView;


        public delegate void OnConnectionChangedDelegate(Player Sender, bool connected);

        public delegate void OnNumberCheckedDelegate(Player Sender, int number, int ticketNumber);

        public delegate void OnReadyChangedDelegate(Player Sender, bool ready);

        public delegate void OnRowCheckedDelegate(Player Sender, int rowNumber, int ticketNumber);

        /// <summary>
        /// Subscribers are notified first, then the avatar view when one is attached.
        /// </summary>
        public virtual void CallOnConnectionChanged(bool connected)
        {
            if (OnConnectionChanged != null)
                OnConnectionChanged(this, connected);
            if (AvatarView != null)
            {
                AvatarView.ConnectionChanged(connected);
            }
        }

        public virtual void CallOnReadyChanged(bool ready)
        {
            if (OnReadyChanged != null)
                OnReadyChanged(this, ready);
        }

        protected virtual void CallOnNumberChecked(int number, int ticketNumber)
        {
            if (this.OnNumberChecked != null)
                this.OnNumberChecked(this, number, ticketNumber);
        }

        protected virtual void CallOnRowChecked(int rowNumber, int ticketNumber)
        {
            if (this.OnRowChecked != null)
                this.OnRowChecked(this, rowNumber, ticketNumber);
        }

        public virtual void NewNumber(int number)
        {
            
        }
        
        public virtual void NumberMissed(int number)
        {
            
        }
        
        /// <summary>
        /// Requires AvatarView to be set, since its GameObject is destroyed without a null check.
        /// </summary>
        public virtual void Destroy()
        {
            Debug.Log("Destroy player");
            GameObject.Destroy(AvatarView.gameObject);
        }
    }
}
