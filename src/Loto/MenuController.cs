/*
 * Runs the main menu scene. Init registers the menu states and wires buttons, billing, chest and
 * Photon events. It then keeps the player panel in step with billing responses, which are polled
 * every seven seconds. Photon either connects or joins the default lobby, and each lobby join
 * starts chest and collection sync. Multiplayer starts go through joinOrCreateRoom, which tries a
 * random room matched on speed and bet and creates a room when that fails. A joined room or a
 * single-player start ends in ClearAllStates and goToGameScene, while Update polls the back key
 * and the screen orientation every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;
using ExitGames.Client.Photon;
using Loto;
using Loto.Data;
using Loto.Models;
using Loto.Network;
using Loto.Network.Property;
using Loto.Protocols;
using Loto.Utility;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Advertisements.Android;
using UnityEngine.UI;

namespace Loto
{
    public class MenuController : MenuControllerBase
    {
        /// <summary>
        /// Passed along with the "Joining room..." and "Creating room..." notifications that are
        /// shown while a room request is pending; the default is 10.
        /// </summary>
        public float NotificationDelay = 10f;

        /// <summary>
        /// Shared with ThemeSelectState and CollectionsState, and hidden each time Update handles
        /// the back key.
        /// </summary>
        public Tooltip Tooltip;

        public InfoBarView InfoBar;

        public TextMesh NameTextMesh;

        public TextMesh ExpTextMesh;

        public AutoResizePicture ProfilePicture;

        public ButtonView ProfileButton;

        /// <summary>
        /// Shows one chest at a time; its OnClosed event reruns openPendingChests so that the next
        /// pending chest, if any, is shown.
        /// </summary>
        public OpenChestMenu OpenChestMenuView;

        public ThemeSelectFrameView ThemeSelectFrame;

        public SinglePlayerSettingsFrameView SinglePlayerSettingsFrame;

        public AuthorizationFrameView AuthorizationFrame;

        public CollectionsFrameView CollectionsFrame;

        public DailyBonusFrameView DailyBonusFrame;

        public FriendsFrameView FriendsFrame;

        public LeaderboardFrameView LeaderboardFrame;

        public ProfileFrameView ProfileFrame;

        public SettingsFrameView SettingsFrame;

        public StatisticsFrameView StatisticsFrame;

        public TabbedStoreFrameView TabbedStoreFrame;

        public FrameView RulesFrame;

        /// <summary>
        /// Every button in this array gets the same goToCollections handler in Init.
        /// </summary>
        [SerializeField]
        private ButtonView[] collectionsButtons;

        /// <summary>
        /// Every button here starts a rewarded ad through AdController.
        /// </summary>
        [SerializeField]
        private ButtonView[] freeCoinsButtons;

        [SerializeField]
        private ButtonView shopButton;

        [SerializeField]
        private ButtonView settingsButton;

        [SerializeField]
        private ButtonView rulesButton;

        [SerializeField]
        private ButtonView leaderboardButton;

        /// <summary>
        /// Source of the Photon callbacks; Init and initPhoton attach the handlers.
        /// </summary>
        public NetworkComponent PhotonComponent;

        /// <summary>
        /// Loads layout values for each orientation; UpdateOrientation skips all its work while
        /// this is null.
        /// </summary>
        [SerializeField]
        private MenuOrientationChangerT orientationManager;

        /// <summary>
        /// Last orientation whose layout values were loaded; it is compared with the screen every
        /// frame to detect a rotation.
        /// </summary>
        private Orientation orientation;

        
        public override void Init()
        {
            GroupTab.GoToTab(1, 0, true);
            // base.Init must run before initStates, because it creates the frame-to-state map that
            // every AddMenuState call writes into.
            base.Init();
            // The actual Sync calls are made in PhotonComponent_OnJoinedLobbyEvent, and only while
            // IsSynced is false.
            Model.Chests.NeedSync();
            Model.Collections.NeedSync();
            TextManager.TranslateAllFoundTexts();

            AnalyticsSingleton.LogScreen("Main menu");
            
            SoundManager.AdjustVolume(0.75f);
            SoundManager<MenuSoundPackage>.PlayMusic(1f);
            // The avatar arrives through a callback, so the picture changes whenever the billing
            // layer delivers the sprite.
            Model.Authorization.Billing.GetAvatar(delegate(Sprite ava)
            {
                this.ProfilePicture.Sprite = ava;
            });
            this.ProfileButton.Initialization(new System.Action(this.goToProfile));
            this.InfoBar.OnClick += this.goToShop;
            this.InfoBar.PlayerUpdate(Model.Authorization.Billing.LastResponse.balance, Model.Authorization.Billing.LastResponse.second_balance);

            // Closing the chest menu reruns openPendingChests, so queued chests are shown one
            // after another.
            this.OpenChestMenuView.OnClosed += this.openPendingChests;
            this.OpenChestMenuView.OnShowNotification += this.Notification.Show;
            this.initStates();
            this.initPhoton();
            this.GroupTab.OnExit += this.GroupTab_OnExit;
            Input.multiTouchEnabled = false;
            initBilling();
            // Seeding Portrait means UpdateOrientation reloads layout values only when the screen
            // is not in portrait; ForceComputeResolution then recomputes the viewport in either
            // case.
            orientation = Orientation.Portrait;
            UpdateOrientation();
            orientationManager.ViewportHandler.ForceComputeResolution();

            // Fills the player panel from the cached response before subscribing. This call can
            // already switch to the daily bonus state through GoToState, which needs the states
            // that initStates registered above.
            Model_Authorization_Billing_OnInfoUpdate(Model.Authorization.Billing.LastResponse);
            Model.Authorization.Billing.OnInfoUpdate += Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling += Model_Authorization_Billing_OnInfoUpdate;
            Model.Chests.OnPendingChestsUpdate += Model_Chests_OnPendingChestsUpdate;
            PhotonComponent.OnJoinedRoomEvent += PhotonComponent_OnJoinedRoomEvent;
            // The banner is destroyed again in goToGameScene before the scene changes.
            AdMobBanner.Instance.ShowBanner();
            for (int i = 0; i < collectionsButtons.Length; i++)
            {
                collectionsButtons[i].Initialization(goToCollections);
            }
            for (int i = 0; i < freeCoinsButtons.Length; i++)
            {
                freeCoinsButtons[i].Initialization(AdController.Instance.ShowAdRewarded);
            }
            shopButton.Initialization(goToShop);
            leaderboardButton.Initialization(goToLeaderboard);
            settingsButton.Initialization(goToSettings);
            rulesButton.Initialization(goToRules);
        }


        /// <summary>
        /// Every goTo* handler plays the menu click and then navigates by state name; GoToState
        /// ignores the request while Blocked is set.
        /// </summary>
        private void goToShop()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            this.GoToState(TabbedStoreState.StateName);
        }

        private void goToProfile()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            this.GoToState(ProfileState.StateName);
        }

        private void goToCollections()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            this.GoToState(CollectionsState.StateName);
        }

        private void goToRules()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            this.GoToState(RulesState.StateName);
        }

        private void goToSettings()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            this.GoToState(SettingsState.StateName);
        }

        private void goToLeaderboard()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            this.GoToState(LeaderboardState.StateName);
        }
        
        /// <summary>
        /// Called every frame from Update, so work happens only on an actual change. For example,
        /// with Portrait stored and the screen now landscape, it loads the landscape values, shows
        /// the banner again and reapplies the daily bonus badge; the badge icon animation starts
        /// 0.7 s later through a coroutine.
        /// </summary>
        public void UpdateOrientation()
        {
            // With no orientation manager assigned, the stored orientation never changes and no
            // layout is reloaded.
            if (orientation != OrientationChangerBase.GetScreenOrientation() && orientationManager!=null)
            {
                orientation = OrientationChangerBase.GetScreenOrientation();
                orientationManager.LoadValues(orientation);
                AdMobBanner.Instance.ShowBanner();
                ThemeSelectFrame.SetBonusActive(Model.Authorization.Billing.LastResponse.daily_bonus);
                if (Model.Authorization.Billing.LastResponse.daily_bonus)
                {
                    StartCoroutine(Coroutines.WaitAndDo(0.7f, delegate() {
                        ThemeSelectFrame.GetAnimatedIcon().Animate(true);
                    }));
                }
            }
        }

        /// <summary>
        /// Runs once Photon places the player in a room. The player is marked as loading and not
        /// ready, online mode is turned on, and the menu handlers are dropped before the game scene
        /// loads.
        /// </summary>
        private void PhotonComponent_OnJoinedRoomEvent()
        {
            ExitGames.Client.Photon.Hashtable playerProperties = NetworkComponent.GetFormatTable(new byte[] { (byte)Key.Player.load, (byte)Key.Player.ready },
                                                                       new object[] { (byte)Value.Load.load, (byte)Value.Ready.unready });
            PhotonNetwork.SetPlayerCustomProperties(playerProperties);
            Model.Game.OnlineMode = true;
            ClearAllStates();
            goToGameScene();
        }

        /// <summary>
        /// The current theme index picks the scene. Any index at or past the end of Game.sceneNames
        /// falls back to the first scene; with three names, theme 5 loads sceneNames[0].
        /// </summary>
        private void goToGameScene()
        {
            Debug.LogFormat("{0}, {1}, {2}", ScreenManager.Instance == null, Game.sceneNames, Model.Game.CurrentTheme);
            AdMobBanner.Instance.DestroyBanner();
            if (Model.Game.CurrentTheme < Game.sceneNames.Length)
            {
                ScreenManager.Instance.GoToScene(Game.sceneNames[Model.Game.CurrentTheme]);
            }
            else
            {
                ScreenManager.Instance.GoToScene(Game.sceneNames[0]);
            }
        }

        /// <summary>
        /// Ignores the passed model and reads Model.Chests again.
        /// </summary>
        private void Model_Chests_OnPendingChestsUpdate(ChestModel obj)
        {
            openPendingChests();
        }

        /// <summary>
        /// Shows only the front pending chest. It does nothing while the list is empty or the chest
        /// menu is already visible, so a chest update that arrives mid-display cannot replace the
        /// open chest. The chest is only peeked; this method takes nothing off the pending list.
        /// </summary>
        private void openPendingChests()
        {
            Debug.Log("OPEN PENDING");
            if (Model.Chests.PendingChests.Count==0 || OpenChestMenuView.gameObject.activeInHierarchy)
            {
                return;
            }
            Chest chest = Model.Chests.PendingChests.Peek();
            OpenChestMenuView.Initialization(chest);
        }

        /// <summary>
        /// The tab view's exit request asks for confirmation: OK quits the application and Cancel
        /// hides the notification.
        /// </summary>
        private void GroupTab_OnExit()
        {
            Notification.Show(TextManager.GetString("*Do you really want to exit?"), NotificationType.OkCancel, new System.Action(Application.Quit), new System.Action(Notification.Hide));
        }

        /// <summary>
        /// Logs in to billing only when not already logged in, and starts balance polling in both
        /// cases.
        /// </summary>
        private void initBilling()
        {
            if (!Model.Authorization.Billing.IsLoggedIn)
            {
                Model.Authorization.Billing.LoginBilling();
            }
            StartCoroutine(updateBalance());
        }

        /// <summary>
        /// Polls billing info every 7 seconds; each GetInfo response reaches the player panel
        /// through OnInfoUpdate. The loop ends at the first check that finds the component inactive
        /// or disabled.
        /// </summary>
        private IEnumerator updateBalance()
        {
            while (this.isActiveAndEnabled)
            {
                yield return new WaitForSeconds(7f);
                Model.Authorization.Billing.GetInfo();
            }
            yield break;
        }

        /// <summary>
        /// Two handlers share OnJoinedLobbyEvent and two share OnConnectedToMasterEvent. When
        /// already connected, the default lobby is joined directly. Otherwise ConnectUsingSettings
        /// connects using Application.version as the game version, which keeps players of different
        /// builds apart, and the master connection handler joins the lobby once the master server
        /// is reached.
        /// </summary>
        private void initPhoton()
        {
            this.PhotonComponent.OnJoinedLobbyEvent += this.PhotonComponent_OnConnectedToPhotonEvent;
            this.PhotonComponent.OnConnectedToMasterEvent += this.PhotonComponent_OnConnectedToPhotonEvent;
            this.PhotonComponent.OnDisconnectedFromPhotonEvent += this.PhotonComponent_OnDisconnectedFromPhotonEvent;
            this.PhotonComponent.OnJoinedLobbyEvent += this.PhotonComponent_OnJoinedLobbyEvent;
            this.PhotonComponent.OnReceivedRoomListUpdateEvent += this.PhotonComponent_OnReceivedRoomListUpdateEvent;
            this.PhotonComponent.OnPhotonJoinRoomFailedEvent += this.PhotonComponent_OnPhotonJoinRoomFailedEvent;
            this.PhotonComponent.OnPhotonCreateRoomFailedEvent += this.PhotonComponent_OnPhotonCreateRoomFailedEvent;
            this.PhotonComponent.OnPhotonRandomJoinFailedEvent += this.PhotonComponent_OnRandomJoinedFailed;
            this.PhotonComponent.OnCreatedRoomEvent += this.PhotonComponent_OnCreatedRoomEvent;
            this.PhotonComponent.OnConnectedToMasterEvent += this.PhotonComponent_OnConnectedToMasterEvent;
            if (PhotonNetwork.connectionState != ConnectionState.Connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
            else
            {
                PhotonNetwork.JoinLobby(Model.Photon.DefaultLobby);
            }
        }

        private void PhotonComponent_OnConnectedToMasterEvent()
        {
            PhotonNetwork.JoinLobby(Model.Photon.DefaultLobby);
        }

        private void PhotonComponent_OnCreatedRoomEvent()
        {
        }

        /// <summary>
        /// When no random room could be joined, a new room is created for the current theme
        /// instead.
        /// </summary>
        private void PhotonComponent_OnRandomJoinedFailed(object[] obj)
        {
            MultiplayerRoomsState_OnCreateMultiplayerGame(Model.Game.CurrentTheme);
        }

        private void PhotonComponent_OnPhotonCreateRoomFailedEvent(object[] obj)
        {
            this.Notification.Show(TextManager.GetString("*Failed to create room"), NotificationType.Ok, null, null, null);
            Debug.Log("COULDN'T CREATE RANDOM!FAil");
        }

        /// <summary>
        /// A failed direct join also falls back to creating a room for the current theme.
        /// </summary>
        private void PhotonComponent_OnPhotonJoinRoomFailedEvent(object[] obj)
        {
            MultiplayerRoomsState_OnCreateMultiplayerGame(Model.Game.CurrentTheme);
            Debug.Log("COULDN'T JOIN RANDOM!FAil");
        }

        /// <summary>
        /// Changes to the lobby room list refresh the lobby info in the theme selection frame.
        /// </summary>
        private void PhotonComponent_OnReceivedRoomListUpdateEvent()
        {
            this.ThemeSelectFrame.UpdateLobbyInfo();
        }

        /// <summary>
        /// Calls made through this.AddMenuState bind to the typed overloads below, which wire
        /// state-specific events first. Calls made through base.AddMenuState go straight to the
        /// base registration, which wires only the notification and navigation events.
        /// </summary>
        private void initStates()
        {
            this.AddMenuState(new ThemeSelectState(this.ThemeSelectFrame, this.Tooltip));
            this.AddMenuState(new SinglePlayerSettingsState(this.SinglePlayerSettingsFrame));
            base.AddMenuState(new AuthorizationState(this.AuthorizationFrame));
            // Chest changes rebuild the chest list inside the collections frame; ClearAllStates
            // removes this handler.
            Model.Chests.OnChestsUpdate += this.Model_Chests_OnChestsUpdate;
            this.AddMenuState(new CollectionsState(this.CollectionsFrame, this.Tooltip));
            base.AddMenuState(new DailyBonusState(this.DailyBonusFrame, this));
            this.AddMenuState(new FriendsState(this.FriendsFrame));
            base.AddMenuState(new ProfileState(this.ProfileFrame));
            base.AddMenuState(new LeaderboardState(this.LeaderboardFrame));
            base.AddMenuState(new SettingsState(this.SettingsFrame));
            base.AddMenuState(new StatisticsState(this.StatisticsFrame));
            this.AddMenuState(new TabbedStoreState(this.TabbedStoreFrame));
            base.AddMenuState(new RulesState(this.RulesFrame));
        }

        private void Model_Chests_OnChestsUpdate(ChestModel obj)
        {
            Debug.Log("================================= CHESTS UPDATE");
            this.CollectionsFrame.Chests.Initialization();
        }

        /// <summary>
        /// Every lobby join checks the flags again, so a model that is still not synced is
        /// requested once more on the next join.
        /// </summary>
        private void PhotonComponent_OnJoinedLobbyEvent()
        {
            if (!Model.Chests.IsSynced)
            {
                Model.Chests.Sync();
            }
            if (!Model.Collections.IsSynced)
            {
                Model.Collections.Sync();
            }
        }

        private void PhotonComponent_OnDisconnectedFromPhotonEvent()
        {
        }

        private void PhotonComponent_OnConnectedToPhotonEvent()
        {
        }

        
        /// <summary>
        /// Escape, which is also the Android back button, steps back within the current tab frame
        /// unless navigation is Blocked. The orientation check runs every frame either way.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !Blocked)
            {
                this.GroupTab.CurrentTabFrame.GoBack();
                this.Tooltip.Hide();
            }
            UpdateOrientation();
        }

        /// <summary>
        /// Refreshes balances, name and experience from a billing response. Experience is shown
        /// relative to the exps pair: with exp 150 and exps {100, 300} the text reads "Exp:
        /// 50/200". The avatar is fetched again only when the billing layer reports it needs an
        /// update. A pending daily bonus switches to the bonus state unless that state is already
        /// current, so repeated updates do not enter it again.
        /// </summary>
        private void Model_Authorization_Billing_OnInfoUpdate(AuthenticationProtocol.Response user)
        {
            this.InfoBar.PlayerUpdate(user.balance, user.second_balance);
            NameTextMesh.text= user.username;
            ExpTextMesh.text = string.Format("Level: {0}\nExp: {1}/{2}", user.lvl, user.exp - user.exps[0], user.exps[1] - user.exps[0]);
            if (Model.Authorization.Billing.AvatarNeedsUpdate())
            {
                Model.Authorization.Billing.GetAvatar(delegate(Sprite ava)
                {
                    this.ProfilePicture.Sprite = ava;
                });
            }
            if (user.daily_bonus && CurrentStateName!= DailyBonusState.StateName)
            {
                this.GoToState(DailyBonusState.StateName);
            }
        }

        

        private void State_OnRestorePurchases()
        {
            IAPComponent.Instance.RestorePurchases();
        }

        private void State_OnBuySilver(int obj)
        {
            IAPComponent.Instance.BuyConsumable(obj);
        }

        /// <summary>
        /// Gold packs are shifted by 4 in the consumable index: gold pack 0 buys consumable 4,
        /// while silver pack 0 buys consumable 0.
        /// </summary>
        private void State_OnBuyGold(int obj)
        {
            IAPComponent.Instance.BuyConsumable(obj + 4);
        }

        /// <summary>
        /// Both handlers are attached for each invite, and either one detaches both when it runs,
        /// so an invite's success or error is handled once.
        /// </summary>
        private void State_OnInviteFriend(VKUser obj)
        {
            Model.Authorization.VK.OnInviteVKFriend += this.Model_Authorization_VK_OnInviteVKFriend;
            Model.Authorization.VK.OnInviteVKFriendError += this.Model_Authorization_VK_OnInviteVKFriendError;
            Model.Authorization.VK.Invite(obj, TextManager.GetString("*LetsPlayLoto!"));
        }
        
        /// <summary>
        /// On success, the invited user's id is read from the request URL and that friend's row is
        /// marked as already playing, in green.
        /// </summary>
        private void Model_Authorization_VK_OnInviteVKFriend(VKRequest r)
        {
            Model.Authorization.VK.OnInviteVKFriend -= this.Model_Authorization_VK_OnInviteVKFriend;
            Model.Authorization.VK.OnInviteVKFriendError -= this.Model_Authorization_VK_OnInviteVKFriendError;
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.Success);
            Debug.Log(r.response);
            Debug.Log(r.url);
            string id = Model.Authorization.VK.ExtractUserIdFromUrl(r.url);
            this.FriendsFrame.UpdateFriendText(id, TextManager.GetString("*AlreadyPlaying"), Color.green);
        }

        private void Model_Authorization_VK_OnInviteVKFriendError(Error error)
        {
            Model.Authorization.VK.OnInviteVKFriend -= this.Model_Authorization_VK_OnInviteVKFriend;
            Model.Authorization.VK.OnInviteVKFriendError -= this.Model_Authorization_VK_OnInviteVKFriendError;
        }

        
        /// <summary>
        /// These overloads are chosen by the argument's static type. Each wires that state's own
        /// events to this controller and then registers the state through addMenuStateFinal.
        /// </summary>
        protected void AddMenuState(FriendsState state)
        {
            state.OnInviteFriend += this.State_OnInviteFriend;
            this.addMenuStateFinal(state);
        }

        protected void AddMenuState(ThemeSelectState state)
        {
            // The theme frame's multiplayer start goes to joinOrCreateRoom.
            state.OnMultiplayerStart += this.joinOrCreateRoom;
            this.addMenuStateFinal(state);
        }

        protected void AddMenuState(TabbedStoreState state)
        {
            state.OnRestorePurchases += this.State_OnRestorePurchases;
            state.OnBuyGold += this.State_OnBuyGold;
            state.OnBuySilver += this.State_OnBuySilver;

            this.addMenuStateFinal(state);
        }

        /// <summary>
        /// Generic store states get only the restore-purchases wiring.
        /// </summary>
        protected void AddMenuState<T>(StoreState<T> state) where T : StoreFrameView
        {
            state.OnRestorePurchases += this.State_OnRestorePurchases;
            this.addMenuStateFinal(state);
        }

        protected void AddMenuState(MultiplayerRoomsState state)
        {
            state.OnCreateMultiplayerGame += this.MultiplayerRoomsState_OnCreateMultiplayerGame;
            state.OnJoinRoom += this.MultiplayerRoomsState_OnJoinRoom;
            this.addMenuStateFinal(state);
        }

        protected void AddMenuState(SinglePlayerSettingsState state)
        {
            state.OnStartSingleGame += this.SinglePlayerSettingsState_OnStartSingleGame;
            this.addMenuStateFinal(state);
        }

        protected void AddMenuState(CollectionsState state)
        {
            // Opening a chest from collections hands the chest straight to the chest menu.
            state.OnOpenChest += this.OpenChestMenuView.Initialization;
            this.addMenuStateFinal(state);
        }

        private static System.Action fv;

        /// <summary>
        /// Checks in this order: a visible notification (such as a pending request) ignores the
        /// tap; offline shows a message; a negative bet is reported and logged to analytics; an
        /// unaffordable bet opens the silver store tab. For example, a balance of 50 with a bet of
        /// 100 gives -50, which goes to the store.
        /// </summary>
        private void joinOrCreateRoom()
        {
            if (Notification.IsShowing())
            {
                return;
            }
            if (PhotonNetwork.connectionState != ConnectionState.Connected)
            {
                this.Notification.Show(TextManager.GetString("*You are offline"), NotificationType.Ok, null, null, null);
                return;
            }
            int bet = Game.bets[Model.Game.CurrentTheme];
            int balance = Model.Authorization.Billing.LastResponse.balance;
            if (bet<0)
            {
                this.Notification.Show("Invalid bet", NotificationType.Ok, null, null, null);
                GoogleAnalyticsV3.instance.LogEvent("Error", "Tried to create room with negative bet", "Error: Tried to create room with negative bet", bet);
                return;
            }
            if (balance - bet < 0)
            {
                TabbedStoreFrame.ShowSilver();
                GoToState(TabbedStoreState.StateName);
                return;
            }


            // The random join matches on normal speed and the theme's bet, the two properties that
            // created rooms publish to the lobby. An expected player count of 0 accepts any room
            // size, and FillRoom fills existing rooms first.
            ExitGames.Client.Photon.Hashtable properties = NetworkComponent.GetFormatTable(new byte[] { (byte)Key.Room.Speed, (byte)Key.Room.bet },
                                                                   new object[] { (byte)Value.Speed.normal, bet });
            var joining = PhotonNetwork.JoinRandomRoom(properties, 0, MatchmakingMode.FillRoom, Model.Photon.Lobbies[Model.Game.CurrentTheme], string.Empty, null);
            Debug.LogFormat("JOIN {0}", joining);
            // A false return means the request was not sent, so creation is tried at once. A
            // request that was sent but later fails arrives through
            // PhotonComponent_OnRandomJoinedFailed, which also creates a room.
            if (!joining)
            {
                Debug.Log("COULDN'T JOIN RANDOM");
                MultiplayerRoomsState_OnCreateMultiplayerGame(Model.Game.CurrentTheme);
            }
            else
            {
                // While this notification is showing, further start and join taps return early.
                Notification.Show(TextManager.GetString("*Joining room..."), Loto.NotificationType.NoButtons, NotificationDelay, Loto.NotificationType.Ok, null, null);
            }
        }

        /// <summary>
        /// The room's bet is read from its lobby-visible custom properties under the key's decimal
        /// form. A full room, such as 6 of 6 players, is rejected before any join request, and a
        /// true return from JoinRoom shows the waiting notification.
        /// </summary>
        private void MultiplayerRoomsState_OnJoinRoom(RoomInfo room)
        {
            if(Notification.IsShowing())
            {
                return;
            }
            int bet = (int)room.CustomProperties[Key.Room.bet.ToString("D")];
            int balance = Model.Authorization.Billing.LastResponse.balance;
            if (balance - bet < 0)
            {
                TabbedStoreFrame.ShowSilver();
                GoToState(TabbedStoreState.StateName);
                return;
            }

            if (room.PlayerCount >= room.MaxPlayers)
            {
                this.Notification.Show(TextManager.GetString("*Room is already full"), NotificationType.Ok, null, null, null);
                return;
            }
            if (PhotonNetwork.JoinRoom(room.Name))
            {
                Notification.Show(TextManager.GetString("*Joining room..."), Loto.NotificationType.NoButtons, NotificationDelay,Loto.NotificationType.Ok, null, null);
            }
        }

        /// <summary>
        /// Room creation needs a master server connection; otherwise the offline message is shown.
        /// The bet comes from the current theme, while the theme argument selects only the lobby
        /// the room is created in.
        /// </summary>
        private void MultiplayerRoomsState_OnCreateMultiplayerGame(int theme)
        {
            RoomOptions options;

            if (PhotonNetwork.connectionState != ConnectionState.Connected)
            {
                this.Notification.Show(TextManager.GetString("*You are offline"), NotificationType.Ok, null, null, null);
                return;
            }
            if (PhotonNetwork.Server != ServerConnection.MasterServer)
            {
                Debug.Log("WAIT FOR MASTER SERVER CONNECTION");
                this.Notification.Show(TextManager.GetString("*You are offline"), NotificationType.Ok, null, null, null);
                return;
            }
            int bet = Game.bets[Model.Game.CurrentTheme];
            int balance = Model.Authorization.Billing.LastResponse.balance;
            if (bet < 0)
            {
                this.Notification.Show("Invalid bet", NotificationType.Ok, null, null, null);
                GoogleAnalyticsV3.instance.LogEvent("Error", "Tried to create room with negative bet", "Error: Tried to create room with negative bet", bet);
                return;
            }
            if (balance - bet < 0)
            {
                TabbedStoreFrame.ShowSilver();
                GoToState(TabbedStoreState.StateName);
                return;
            }
            // timeCreate records the server timestamp at creation, next to speed and bet.
            ExitGames.Client.Photon.Hashtable properties = NetworkComponent.GetFormatTable(new byte[] { (byte)Key.Room.timeCreate, (byte)Key.Room.Speed, (byte)Key.Room.bet },
                                                           new object[] { PhotonNetwork.ServerTimestamp, (byte)Value.Speed.normal, bet });
            // Allows up to 6 players. PlayerTtl and EmptyRoomTtl are in milliseconds, so a
            // departed player's slot is kept for 10 minutes and an empty room lives for 40
            // seconds. Only speed and bet are published to the lobby, and these are what the
            // random join filter and the room list read.
            options = new RoomOptions
            {
                MaxPlayers = 6,
                PlayerTtl = 600000,
                EmptyRoomTtl = 40000,
                IsOpen = true,
                IsVisible = true,
                PublishUserId = true,
                CustomRoomProperties = properties,
                CustomRoomPropertiesForLobby = new string[] {
                                                              Key.Room.Speed.ToString("D")
                                                            , Key.Room.bet.ToString("D")
                                                            },
            };
            // A null name lets the Photon server assign a unique room name. Success comes back as
            // OnJoinedRoomEvent, failure through the create-failed handler.
            PhotonNetwork.CreateRoom(null, options, Model.Photon.Lobbies[theme]);
            Notification.Show(TextManager.GetString("*Creating room..."), Loto.NotificationType.NoButtons, NotificationDelay,  Loto.NotificationType.Ok, null, null);
        }
        
        /// <summary>
        /// The settings argument is not read here; the single-player start turns online mode off
        /// and loads the theme's scene the same way a joined room does.
        /// </summary>
        private void SinglePlayerSettingsState_OnStartSingleGame(GameSettings obj)
        {
            Model.Game.OnlineMode = false;
            ClearAllStates();
            goToGameScene();
        }

        protected override void StateChanged(State oldState, State newState)
        {
            base.StateChanged(oldState, newState);
        }

        /// <summary>
        /// Removes the handlers that Init and initStates added to billing and chest events and
        /// stops the menu music, so those events stop calling into this menu once the scene
        /// changes.
        /// </summary>
        protected override void ClearAllStates()
        {
            base.ClearAllStates();
            Model.Chests.OnChestsUpdate -= this.Model_Chests_OnChestsUpdate;
            Model.Authorization.Billing.OnInfoUpdate -= this.Model_Authorization_Billing_OnInfoUpdate;
            Model.Authorization.Billing.OnLoggedBilling -= this.Model_Authorization_Billing_OnInfoUpdate;
            Model.Chests.OnPendingChestsUpdate -= this.Model_Chests_OnPendingChestsUpdate;
            SoundManager<MenuSoundPackage>.StopMusic();
        }
    }
}
