using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;
using Loto.Data;
using Loto.UI;
using Loto.Utility;
using Loto.Network;
using Loto.Network.Property;
using Loto.Models;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Loto
{
	public class GameController : Controller
	{
		[SerializeField] private HistoryView history;
		[SerializeField] private SpeakerView speaker;
		[SerializeField] private BoosterPanel boosters;
		[SerializeField] private TicketView firstTicket;
		[SerializeField] private ScrollView ticketsScroll;
		[SerializeField] private ButtonViewLabel pauseButton;
		[SerializeField] private CoinsPanel coinsPanel;
		[SerializeField] private StatisticsMenuView statistics;
		[SerializeField] private PauseMenuView pauseMenu;
		[SerializeField] private OnlineFinishMenuView onlineFinish;
		[SerializeField] private DisconnectGameMenuView disconnectMenu;
		[SerializeField] private GameRoomMenuView onlineRoom;
		[SerializeField] private OpenChestMenu openChestMenu;
		[SerializeField] private NotificationView notification;
		[SerializeField] private Transform upPoint;
		[SerializeField] private Transform downPoint;
		[SerializeField] private TimerView mainTimer;
		[SerializeField] private StopwatchTimerView stopwatchTimer;
		[SerializeField] private NetworkCountdownTimerComponent closeTimer;
		[SerializeField] private NetworkCountdownTimerComponent toStartTimer;
		[SerializeField] private NetworkCountdownTimerComponent toEndTimer;
		[SerializeField] private AvatarView firstAvatar;
		[SerializeField] private Transform[] avatarPositions;
		[SerializeField] private ButtonView bingoNotify;
		[SerializeField] private Sprite[] themeAvatars;
		[SerializeField] private NetworkComponent photonComponent;
		[SerializeField] private InstaBuyFrame instaBuy;

		public static float AdDelay = 3;
		public static float AfterAdDelay = 1;

		private GameState game;
		private string pausedStateName;
		private string endState;
		private Action slideCallback;
		private GameObject slidedDownObject;
		private bool online { get { return Model.Game.OnlineMode; } }

		private PhotonEventsListener photonListener;

		public override void Init ()
		{
			orientation = Orientation.Portrait;
			UpdateOrientation();

			orientationManager.ViewportHandler.ForceComputeResolution();
			base.Init ();
			
			TextManager.TranslateAllFoundTexts ();

			AdController.Instance.RequestAdInterstitial ();
			AnalyticsSingleton.LogScreen (string.Format ("{0} {1}", Loto.Data.Game.visibleNames [Model.Game.CurrentTheme], online ? "Multiplayer" : "Singleplayer"));

			SoundManager<GameSoundPackage>.PlayMusic (1);

			photonComponent.OnJoinedRoomEvent += PhotonComponent_OnJoinedRoomEvent;
			setReady ();
			firstAvatar.gameObject.SetActive (false);
			pauseButton.Button.Initialization (makeButtonSoundAndPause);

			initBoosterPrices ();

			GameRoomState room = null;

			if (!online) {
				game = initLocalGame ();
			} else {
				disconnectMenu.OnExitPressed += makeButtonSoundAndExit;
				initPhotonEvents ();

				game = initOnlineGame ();
				room = initRoom ();

				CurrentStateName = room.Name;
				openChestMenu.OnShowNotification += notification.Show;
				openChestMenu.OnClosed += State_OnShowPendingChests;
			}

			game.OnGameFinished += Game_OnGameFinished;

			initPauseState ();

			initEndState (room);

			if (!online) {
				game.StartGame ();
				Loto.Utility.AdMobBanner.Instance.ShowBanner ();
			}
		}

		void setReady ()
		{
			Hashtable properties = NetworkComponent.GetFormatTable (new byte[]{ (byte)Key.Player.ready }, new object[]{ (byte)OnlineMenuState.ReadyState.Ready });
			PhotonNetwork.SetPlayerCustomProperties (properties);
		}

		void PhotonComponent_OnJoinedRoomEvent ()
		{
			setReady ();
			photonComponent.OnJoinedRoomEvent -= PhotonComponent_OnJoinedRoomEvent;
		}

		private void PhotonListener_OnAbandonGame ()
		{
			Debug.Log ("ABANDON");
			if (game.CurrentStage != GameState.GameStage.BeforeStart) {
				game.Abandon ();
				CurrentStateName = GameRoomState.StateName;

				Loto.Utility.AdMobBanner.Instance.HideBanner ();
			}
		}

		protected override void ClearAllStates ()
		{
			base.ClearAllStates ();
			SoundManager<GameSoundPackage>.StopMusic ();
		}

		void OnApplicationFocus (bool focusStatus)
		{
			Debug.LogFormat ("On application focus: {0}", focusStatus);
			if (focusStatus) {
				if (game != null && game.CurrentStage == GameState.GameStage.InProgress && game.MainTimer.IsRunning) {
					game.SyncWithTimer ();
				}
			}
		}

		void OnApplicationPause (bool pauseStatus)
		{
			Debug.LogFormat ("On application pause: {0}", pauseStatus);
			if (!pauseStatus) {
				if (game != null && game.CurrentStage == GameState.GameStage.InProgress && game.MainTimer.IsRunning) {
					game.SyncWithTimer ();
				}
			}
		}

		private void restart ()
		{
			ScreenManager.Instance.GoToScene (SceneManager.GetActiveScene ().name);
		}

		void startFeedbackDialog (Action endAction)
		{
			Model.Feedback.UpdateFeedbackDate ();
			notification.Show (TextManager.GetString ("*Enjoying playing Loto?"), NotificationType.OkCancel,
				delegate() {
					notification.Show (TextManager.GetString ("*Great! Can you let others know and give us a review?"), NotificationType.OkCancel,
						delegate() {
							Application.OpenURL (string.Format ("market://details?id={0}", Application.identifier));
						}, delegate() {
							endAction.SafeInvoke ();
						}, TextManager.GetString ("*Sure!"), TextManager.GetString ("*No thanks"));
				}, delegate() {
					notification.Show (TextManager.GetString ("*Feedback email"), NotificationType.Ok,
						delegate() {
							endAction.SafeInvoke ();
						});
				}, TextManager.GetString ("*It’s great!"), TextManager.GetString ("*Not so much"));

		}
		private void Game_OnGameFinished(Player[] winners)
		{
			#if UNITY_ANDROID
			Loto.Utility.AdMobBanner.Instance.HideBanner ();
			pauseButton.gameObject.SetActive(false);
			if (Model.Feedback.CheckFeedbackDate ()) {
				startFeedbackDialog(AdController.Instance.ShowAdInterstitial);
			} else {
				StartCoroutine (Coroutines.WaitAndDo (AdDelay, AdController.Instance.ShowAdInterstitial));
			}
			#endif
			CurrentStateName = endState;
		}

		private void initPauseState ()
		{
			pauseMenu.InitGame (online);
			PauseState state = new PauseState (pauseMenu, SlideDown, SlideUp);
			state.OnContinuePressed += makeButtonSoundAndPause;
			state.OnRestartPressed	+= makeButtonSoundAndRestart;
			state.OnExitPressed += makeButtonSoundAndExit;
			AddState (state);
		}

		private State initEndState (GameRoomState room = null)
		{
			if (!online) {
				EndStatisticsState state = new EndStatisticsState (statistics, SlideDown, SlideUp, pauseButton);
				state.OnRestartPressed	+= makeButtonSoundAndRestart;
				state.OnExitPressed += makeButtonSoundAndExit;
				AddState (state);
				endState = state.Name;
				return state;
			} else {
				OnlineFinishState state = new OnlineFinishState (onlineFinish, SlideDown, SlideUp);
				state.OnExitPressed += makeButtonSoundAndExit;
				state.OnShowPendingChests += State_OnShowPendingChests;

				photonListener.OnGotChests += state.GotChests;
				photonListener.OnGotExpLevels += state.GotExpLevels;
				photonListener.OnGotFinishExp += state.GotFinishExp;
				photonListener.OnGotFinishLevel += state.GotFinishLevel;
				photonListener.OnGotFinishRank += state.GotFinishRank;
				photonListener.OnGotStartExp += state.GotStartExp;
				photonListener.OnGotStartLevel += state.GotStartLevel;
				photonListener.OnGotStartRank += state.GotStartRank;
				photonListener.OnAbandonGame += PhotonListener_OnAbandonGame;
				game.OnGameFinished += state.initWinners;

				room.OnGotBank += state.GotBank;

				photonListener.OnAbandonGame += room.ResetRoom;
				photonListener.OnAbandonGame += room.WaitAndUpdatePlayersList;

				AddState (state);
				endState = state.Name;
				return state;
			}
		}

		void State_OnShowPendingChests ()
		{
			if (Model.Chests.PendingChests.Count == 0 || openChestMenu.gameObject.activeInHierarchy)
				return;
			
			Chest chest = Model.Chests.PendingChests.Peek ();
			openChestMenu.Initialization (chest);
		}

		private void pause ()
		{
			if (CurrentStateName != PauseState.StateName) {
				pausedStateName = CurrentStateName;
				CurrentStateName = PauseState.StateName;
				if (!online && game != null) {
					game.MainTimer.Pause ();
					history.CloseGate (0.5f, iTween.EaseType.easeOutExpo);
				}
			} else {
				CurrentStateName = pausedStateName;
				if (!online && game != null) {
					game.MainTimer.Resume ();
					history.OpenGate (.2f, iTween.EaseType.easeInExpo);
				}
			}
		}

		private void makeButtonSoundAndRestart ()
		{
			SoundManager<GameSoundPackage>.PlaySound (SoundManager<GameSoundPackage>.Sounds.MenuButton);
			restart ();
		}

		private void makeButtonSoundAndPause ()
		{
			SoundManager<GameSoundPackage>.PlaySound (SoundManager<GameSoundPackage>.Sounds.MenuButton);
			pause ();
		}

		private void makeButtonSoundAndExit ()
		{
			SoundManager<GameSoundPackage>.PlaySound (SoundManager<GameSoundPackage>.Sounds.MenuButton);
			exit ();
		}

		private void exit ()
		{
			if (online) {
				PhotonNetwork.LeaveRoom ();
				Model.Photon.InRoom = false;
			}

			if (game.CurrentStage == GameState.GameStage.InProgress){
				AdController.Instance.ShowAdInterstitial ();
			}

			Loto.Utility.AdMobBanner.Instance.DestroyBanner ();
			ScreenManager.Instance.GoToScene ("main_menu");
		}

		private LocalGameState initLocalGame ()
		{
			boosters.gameObject.SetActive (false);
			coinsPanel.ShowOfflineInfo ();
			Model.Game.Settings.Load (new GameSettings (3, 3, 3));
			GameSettings settings = Model.Game.Settings.Value;
			Model.Game.CurrentScore = new ScoreModel (settings.CalculateDifficulty (), settings.ticketsCount, 2, 5, 2);
			AvatarView[] avatars = InitAvatars (settings.playersCount);

			speaker.Initialization (settings.speed * 0.1f, settings.speed * 0.7f);
			LocalGameState localGameState = new LocalGameState ();
			localGameState.InitViews (mainTimer, history, speaker, coinsPanel);
			game = localGameState;

			List<int> generatedTickets = Ticket.values.Length.Generate ((i) => i).ToList ();
			generatedTickets.ShuffleUnityRnd ();

			Player[] players = new Player[settings.playersCount];

			Debug.LogFormat ("CENTER ONLY: {0}", ticketsScroll.CenterOnly);
			var player = new HumanPlayer ( firstTicket, firstAvatar, ticketsScroll,
				Model.Authorization.Billing.LastResponse.username, Model.Authorization.Billing.GetAvatar (),
				null);
			orientationManager.HumanPlayer = player;
			Model.Authorization.Billing.GetAvatar (delegate(Sprite ava) {
				player.AvatarView.Avatar = ava;
			});
			players [0] = player;
			player.Init (generatedTickets.GetRange (0, settings.ticketsCount).ToArray (), localGameState.CheckPlayerNumber, !Model.Game.UseBigTickets);
			player.ScaleDown = orientation == Orientation.Landscape;
			ticketsScroll.Initialization();
			themeAvatars.ShuffleUnityRnd ();
			for (int i = 1; i < players.Length; i++) {
				var ai = new AIPlayer (string.Format ("Player {0}", i),
					themeAvatars [i], avatars [i]);
				ai.Init(generatedTickets.GetRange(settings.ticketsCount * i, settings.ticketsCount).ToArray(), localGameState.CheckNumber, settings.speed*0.6f, settings.speed*0.8f*Loto.Data.Ticket.historySize);
				players[i] = ai;
			}

			int[] kegs = Ticket.KegCount.Generate (i => i + 1).ToArray ();
			kegs.ShuffleUnityRnd ();

			localGameState.MainTimer.Restart(settings.speed, Ticket.KegCount + 2);
			localGameState.Init (kegs, players, player);
			AddState (localGameState);

			return localGameState;
		}

		private void initBoosterPrices ()
		{
			boosters.AutoCheckFiveBonus.PriceText.text = Booster.countCoins [(int)Value.Booster.autoFiveCheck].ToString ();
			boosters.AutoCheckOneBonus.PriceText.text = Booster.countCoins [(int)Value.Booster.autoOneCheck].ToString ();
			boosters.BuyTicketPriceText.text = Booster.countCoins [(int)Value.Booster.addTicket].ToString ();
			boosters.CheckMissedBonus.PriceText.text = Booster.countCoins [(int)Value.Booster.returnMiss].ToString ();
			boosters.HighlightBonus.PriceText.text = Booster.countCoins [(int)Value.Booster.torchlight].ToString ();
		}

		private OnlineGameState initOnlineGame ()
		{
			boosters.gameObject.SetActive (false);
			coinsPanel.ShowOnlineInfo ();
			GameSettings onlineSettings = Model.Game.OnlineSettings;
			float speed;
			NetworkComponent.GetProperty<float> (PhotonNetwork.room.CustomProperties, RoomProperty.speed, out speed);
			if (speed != 0f) {
				onlineSettings.speed = speed;
			}
			speaker.Initialization (onlineSettings.speed * 0.1f, onlineSettings.speed * 0.7f);
			OnlineGameState onlineGameState = new OnlineGameState ();
			firstTicket.gameObject.SetActive (false);
			onlineGameState.InitViews (stopwatchTimer, history, speaker);
			AddState (onlineGameState);
			onlineGameState.OnInsufficientBoosterMoney += Game_OnInsufficientBoosterMoney;
			return onlineGameState;
		}

		void Game_OnInsufficientBoosterMoney ()
		{
			if (instaBuy != null) {
				instaBuy.Show ();
			}
		}

		private AvatarView[] InitAvatars (int count)
		{
			AvatarView[] avatars = new AvatarView[count];
			firstAvatar.gameObject.SetActive (true);
			avatars [0] = firstAvatar;
			avatars[0].SwitchMode(orientationManager.LoadedOrientation == Orientation.Landscape);
			for (int i = 1; i < count; i++) {
				avatars [i] = Instantiate (firstAvatar);
				avatars [i].transform.SetParent (avatarPositions[i], false);
				avatars [i].transform.localPosition = Vector3.zero;
				avatars[i].SwitchMode(orientationManager.LoadedOrientation == Orientation.Landscape);
			}
			Debug.LogFormat ("Avas length: {0}", avatars.Length);
			if (orientationManager != null) {
				orientationManager.AvatarViews = avatars;
			}

			return avatars;
		}

		private GameRoomState initRoom ()
		{
			GameRoomState gameRoom = new GameRoomState (onlineRoom, SlideDown, SlideUp, photonComponent, closeTimer, toStartTimer);
			gameRoom.OnExitPressed += makeButtonSoundAndExit;
			gameRoom.OnChangePauseToExitButton += State_OnChangePauseToExitButton;
			gameRoom.OnShowPauseButton += State_OnShowPauseButton;
			gameRoom.OnGotBank += State_OnGotBank;
			gameRoom.OnStartGame += startOnlineGame;
			gameRoom.OnShowDisconnectNotification += State_OnShowDisconnectNotification;
			gameRoom.OnDisconnectFromRoom += State_OnDisconnectFromRoom;
			updateBalance (PhotonNetwork.player, PhotonNetwork.player.CustomProperties);
			photonComponent.OnPhotonPlayerPropertiesChangedEvent += updateBalance;
			AddState (gameRoom);
			photonListener.OnGotKegs += gameRoom.GotKegs;
			photonListener.OnGotTickets += gameRoom.GotTickets;

			orientationManager.GameRoomState = gameRoom;
			return gameRoom;
		}

		void State_OnDisconnectFromRoom ()
		{
			Debug.Log ("BAD ROOM");
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.room.IsVisible = false;
			exit ();
		}

		private void startOnlineGame (RemotePlayer player, RemotePlayer[] players, int[] kegs, int[] tickets)
		{
			if (game.CurrentStage != GameState.GameStage.BeforeStart)
				return;
			
			Debug.LogFormat("STARTING GAME");
			OnlineGameState onlineGame = game as OnlineGameState;
			if (onlineGame != null) {
				boosters.gameObject.SetActive (true);
				AvatarView[] avatars = InitAvatars (players.Length + 1);
				HumanPlayer localPlayer = new HumanPlayer (firstTicket, firstAvatar, ticketsScroll, player.GetPhotonPlayer().NickName, player.Avatar,
					photonComponent);
				orientationManager.HumanPlayer = localPlayer;
				localPlayer.Init (tickets, onlineGame.CheckPlayerNumber, !Model.Game.UseBigTickets);
				localPlayer.ScaleDown = orientation == Orientation.Landscape;
				ticketsScroll.Initialization();

				for (int i = 0; i < players.Length; i++) {
					players [i].InitViews (avatars [i + 1]);
				}

				onlineGame.MainTimer.Restart (Model.Game.OnlineSettings.speed, Ticket.KegCount + 1);
				onlineGame.Init (kegs, new Player[]{ localPlayer }.Concat (players).ToArray (), localPlayer, boosters, photonComponent);
				CurrentStateName = game.Name;
				onlineGame.StartGame ();
				Loto.Utility.AdMobBanner.Instance.ShowBanner ();
				Debug.LogFormat("STARTED GAME");
			}
		}

		void State_OnShowDisconnectNotification (string obj)
		{
			disconnectMenu.gameObject.SetActive (true);
		}

		void State_OnGotBank (int obj)
		{
			coinsPanel.BankText.text = obj.ToString ();
		}

		private void initPhotonEvents ()
		{
			photonListener = new PhotonEventsListener ();
			photonListener.Init ();

			photonListener.OnOpenRoomEvent += PhotonListener_OnOpenRoomEvent;
			photonListener.OnAddedTicket += PhotonListener_OnAddedTicket;

			photonListener.OnGotBooster += PhotonListener_OnGotBooster;
		}

		void PhotonListener_OnGotBooster (Loto.Network.Property.Value.Booster booster)
		{
			switch (booster) {
			case Loto.Network.Property.Value.Booster.autoFiveCheck:
				game.Player.AddAutoCheck (5);
				break;
			case Loto.Network.Property.Value.Booster.autoOneCheck:
				game.Player.AddAutoCheck (1);
				break;
			case Loto.Network.Property.Value.Booster.returnMiss:
				game.Player.EnableCheckMissedBooster();
				break;
			case Loto.Network.Property.Value.Booster.torchlight:
				game.Player.EnableHighlightBooster();
				break;
			}
		}

		void PhotonListener_OnAddedTicket (int ticket)
		{
			game.AddPlayerTicket (ticket);
		}

		void PhotonListener_OnOpenRoomEvent (bool isOpen)
		{
			if (PhotonNetwork.room.Name == "TEST")
				return;
			
			PhotonNetwork.room.IsVisible = isOpen;
		}

		private void updateBalance (PhotonPlayer player, Hashtable properties)
		{
			if (!player.IsLocal)
				return;
			
			int silver;
			if (NetworkComponent.GetProperty<int> (properties, PlayerProperty.silver, out silver)) {
				coinsPanel.SilverText.text = silver.ToString ();
			}
			int gold;
			if (NetworkComponent.GetProperty<int> (properties, PlayerProperty.gold, out gold)) {
				coinsPanel.GoldText.text = gold.ToString ();
			}
		}
		
		[SerializeField] private GameOrientationChanger orientationManager;
		private Orientation orientation;

		public void UpdateOrientation ()
		{
			if (orientation != OrientationChangerBase.GetScreenOrientation() && orientationManager != null)
			{
				orientation = OrientationChangerBase.GetScreenOrientation();
				if (game != null && game.CurrentStage == GameState.GameStage.InProgress) {
					Loto.Utility.AdMobBanner.Instance.ShowBanner ();
				}
				orientationManager.LoadValues(orientation);
			}
		}

		private void Update ()
		{
			if (Input.GetKeyDown (KeyCode.Escape) && pauseButton.gameObject.activeInHierarchy) {
				pauseButton.Button.CallCallback ();
			}
			
			UpdateOrientation();
		}

		public void SlideUp (GameObject obj)
		{
			slidedDownObject = null;
			System.Collections.Hashtable ht = iTween.Hash (
				            "position", upPoint.position, 
				            "time", 0.6f, 
				            "oncomplete", "SlidUp",
				            "oncompleteparams", obj,
				            "oncompletetarget", gameObject,
				            "easetype", iTween.EaseType.easeOutQuint);
			iTween.MoveTo (obj, ht);
		}

		void State_OnShowPauseButton (bool show)
		{
			pauseButton.gameObject.SetActive (show);
		}

		void State_OnChangePauseToExitButton (bool exit)
		{
			if (exit) {
				pauseButton.TextMesh.text = TextManager.GetString ("*Exit");
				pauseButton.Button.Initialization (makeButtonSoundAndExit);
			} else {
				pauseButton.TextMesh.text = TextManager.GetString ("*Menu");
				pauseButton.Button.Initialization (makeButtonSoundAndPause);
			}
		}

		public void SlideDown (GameObject obj, Action endCallback = null)
		{
			if (slidedDownObject != null) {
				SlideUp (slidedDownObject);
			}
			slidedDownObject = obj;
			obj.SetActive (true);
			slideCallback = endCallback;
			System.Collections.Hashtable ht = iTween.Hash (
				"position", downPoint.position, 
				"time", 0.8f, 
				"oncomplete", "SlidDown",
				"oncompleteparams", obj,
				"oncompletetarget", gameObject,
				"easetype", iTween.EaseType.easeOutQuint);
			iTween.MoveTo (obj, ht);
		}

		public void SlidUp (GameObject obj)
		{
			obj.SetActive (false);
		}

		public void SlidDown (GameObject obj)
		{
			if (slideCallback != null) {
				slideCallback ();
			}
		}

		public void UpdateSlidingMenus ()
		{
			if (slidedDownObject != null) {
				iTween.Stop (slidedDownObject);
				slidedDownObject.transform.position = downPoint.position;
			}
			if (slidedDownObject != statistics.gameObject) {
				iTween.Stop (statistics.gameObject);
				statistics.transform.position = upPoint.position;
			}
			if (slidedDownObject != pauseMenu.gameObject) {
				iTween.Stop (pauseMenu.gameObject);
				pauseMenu.transform.position = upPoint.position;
			}
			if (slidedDownObject != onlineFinish.gameObject) {
				iTween.Stop (onlineFinish.gameObject);
				onlineFinish.transform.position = upPoint.position;
			}
			if (slidedDownObject != onlineRoom.gameObject) {
				iTween.Stop (onlineRoom.gameObject);
				onlineRoom.transform.position = upPoint.position;
			}
		}
	}

	public abstract class GameMenuState<T> : State where T : GameMenuView
	{
		protected Action<GameObject, Action> slideDownAction;
		protected Action<GameObject> slideUpAction;

		protected T menu;

		public GameMenuState ()
		{
		}

		public GameMenuState (T menu,  Action<GameObject, Action> slideDownAction, Action<GameObject> slideUpAction)
		{
			Init (menu, slideDownAction, slideUpAction);
		}

		public event Action OnExitPressed;

		protected void callOnExitPressed ()
		{
			OnExitPressed.SafeInvoke ();
		}

		public virtual void Init (T menu, Action<GameObject, Action> slideDownAction, Action<GameObject> slideUpAction)
		{
			this.menu = menu;
			menu.OnExitPressed += callOnExitPressed;
			this.slideDownAction = slideDownAction;
			this.slideUpAction = slideUpAction;
		}

		public override void OnEnter (State oldState)
		{
			base.OnEnter (oldState);
			menu.gameObject.SetActive (true);
			slideDownAction (menu.gameObject,null);
		}

		public override void OnExit (State newState)
		{
			base.OnExit (newState);
			slideUpAction (menu.gameObject);
		}
	}
}
