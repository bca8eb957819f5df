/*
 * Keeps one shared instance that creates every data model and wires the events between them.
 * Static accessors such as Model.Chests reach the submodels through Instance, so the first access
 * to any of them builds the whole set. Init connects billing login and info updates to the Photon
 * player properties, chest openings to collection counts, and VK sign-in and sign-out to billing
 * login and unbinding. Every later billing login or successful unbind then re-syncs chests and
 * collections.
 */
namespace Loto
{
    using System;
    using Models;

    /// <summary>
    /// Модель данных.
    /// </summary>
    public class Model
    {
        /// <summary>
        /// The single live model; the constructor sets it, so any second construction fails.
        /// </summary>
        private static Model instance;
        #region Properties
        public bool isInstantiate;
        private AuthorizationModel authorization;
        private ExpModel exp;
        private ChestModel chests;
        private CollectionsModel collections;
        private GameModel game;
        private PhotonModel photon;
        private ScreenModel screen;
        private FeedbackModel feedback;
        #endregion

        #region Properties

        /// <summary>
        /// The instance registers itself before Init runs; a second new Model() throws, so other
        /// code should go through Instance.
        /// </summary>
        public Model()
        {
            if (instance == null)
            {
                instance = this;
                Init();
            }
            else
            {
                throw new Exception("Model already exists!");
            }
        }

        public static Model Instance
        {
            get
            {
                // The constructor assigns instance itself, so this assignment stores the same
                // object again.
                if (instance == null)
                    instance = new Model();
                return Model.instance;
            }
        }
        #endregion

        #region Static data
        public static AuthorizationModel Authorization
        {
            get { return Instance.authorization; }
        }

        public static ExpModel Exp
        {
            get { return Instance.exp; }
        }

        public static ChestModel Chests
        {
            get { return Instance.chests; }
        }

        public static CollectionsModel Collections
        {
            get { return Instance.collections; }
        }

        public static GameModel Game
        {
            get { return Instance.game; }
        }

        public static PhotonModel Photon
        {
            get { return Instance.photon; }
        }

        public static ScreenModel Screen
        {
            get { return Instance.screen; }
        }

        public static FeedbackModel Feedback
        {
            get { return Instance.feedback; }
        }
        #endregion

        #region Public methods
        public void Init()
        {
            authorization = new AuthorizationModel();
            exp = new ExpModel();
            chests = new ChestModel();
            collections = new CollectionsModel();
            game = new GameModel();
            photon = new PhotonModel();
            screen = new ScreenModel();
            feedback = new FeedbackModel();

            
            // Both the initial login and later account info updates push the billing response into
            // the Photon player name and custom properties.
            authorization.Billing.OnLoggedBilling += photon.ConvertResponseToPhotonPlayer;
            authorization.Billing.OnInfoUpdate += photon.ConvertResponseToPhotonPlayer;
            chests.OnChestOpened += Chests_OnChestOpened;

            authorization.VK.OnGotVKUserInfo += Authorization_VK_OnGotVKUserInfo;
            authorization.VK.OnLoggedOutVK += Authorization_VK_OnLoggedOutVK;

            // A stored billing account that has an avatar while VK reports no login is unbound
            // here, before the sync handlers below are subscribed, so this unbind does not reach
            // them through this model.
            if (!authorization.VK.IsLoggedIn && authorization.Billing.LastResponse.avatar != string.Empty)
            {
                authorization.Billing.Unbind();
            }

            authorization.Billing.OnLoggedBilling += Authorization_Billing_OnLoggedBilling;
            authorization.Billing.OnUnbindingSuccessful += Authorization_Billing_OnUnbindingSuccessful;
        }

        private void Authorization_Billing_OnUnbindingSuccessful(string result)
        {
            chests.Sync();
            collections.Sync();
        }
        private void Authorization_Billing_OnLoggedBilling(Protocols.AuthenticationProtocol.Response user)
        {
            chests.Sync();
            collections.Sync();
        }

        private void Authorization_VK_OnLoggedOutVK()
        {
            authorization.Billing.Unbind();
        }

        /// <summary>
        /// A VK user becomes a billing login request whose name is first and last name joined by a
        /// space, with the VK id as a string and the photo_200 field.
        /// </summary>
        private void Authorization_VK_OnGotVKUserInfo(com.playGenesis.VkUnityPlugin.VKUser user)
        {
            authorization.Billing.LoginBilling(new Protocols.AuthenticationProtocol.Request($"{user.first_name} {user.last_name}", 2, user.id.ToString(), user.photo_200));
        }

        /// <summary>
        /// Each opened chest adds one count to the matching collection item; AddItem ignores
        /// out-of-range indexes.
        /// </summary>
        private void Chests_OnChestOpened(int collection, int item)
        {
            collections.AddItem(collection, item);
        }
        #endregion
    }
}
