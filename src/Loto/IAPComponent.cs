/*
 * Sells eight consumable silver and gold packs through Unity IAP and passes each completed
 * purchase's receipt on for billing. The first read of Instance builds the only object. Its
 * constructor registers the products and starts asynchronous store initialization. Unity IAP then
 * calls OnInitialized, which keeps the controller and extension provider in static fields that
 * every later buy or restore checks. A purchase runs BuyConsumable, then BuyProductID, then
 * InitiatePurchase; the store answers in ProcessPurchase, which raises OnPurchaseReceipt, and that
 * event's handler forwards the receipt to Model.Authorization.Billing.SendReceipt.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Loto
{
    /// <summary>
    /// Implements IStoreListener so Unity IAP can call back into it; it is a plain object, not a
    /// MonoBehaviour, and is reached only through Instance.
    /// </summary>
    public class IAPComponent : IStoreListener
    {
        // The Unity Purchasing system.
        private static IStoreController m_StoreController;

        // The store-specific Purchasing subsystems.
        private static IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// General product keys used inside Unity IAP and by BuyConsumable; index i here pairs with
        /// index i in consumableIDs, so both arrays must keep the same length and order.
        /// </summary>
        private string[] consumableKeys = new string[]
        {
            "2000silver", "5500silver", "12000silver", "27000silver", "20gold", "55gold", "120gold", "270gold"
        };

        /// <summary>
        /// Store identifiers, matched by position to consumableKeys; InitializePurchasing registers
        /// each one under the same string for every store it lists.
        /// </summary>
        private string[] consumableIDs = new string[]
        {
            "com.renverex.loto.2000silver", "com.renverex.loto.5500silver", "com.renverex.loto.12000silver", "com.renverex.loto.27000silver", "com.renverex.loto.20gold",
            "com.renverex.loto.55gold", "com.renverex.loto.120gold", "com.renverex.loto.270gold"
        };


        /// <summary>
        /// Private, so the only instance comes from Instance; it starts store initialization and
        /// attaches the billing forwarder, so every receipt raised later reaches SendReceipt.
        /// </summary>
        private IAPComponent()
        {
            InitializePurchasing();
            OnPurchaseReceipt += IAPComponent_OnPurchaseReceipt;
        }

        /// <summary>
        /// Raised from ProcessPurchase with the product's receipt string; the constructor's
        /// subscription makes billing a listener, and other code may add more.
        /// </summary>
        public event Action<string> OnPurchaseReceipt;
        private static IAPComponent instance;

        /// <summary>
        /// Builds the object on the first read; every later read returns that same object.
        /// </summary>
        public static IAPComponent Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IAPComponent();
                }

                return instance;
            }
        }

        /// <summary>
        /// Runs for every ProcessPurchase call, including purchases the store delivers again, such
        /// as restored transactions.
        /// </summary>
        private void IAPComponent_OnPurchaseReceipt(string receipt)
        {
            Model.Authorization.Billing.SendReceipt(receipt);
        }

        /// <summary>
        /// Returns at once when both static references are already set, so a second call after
        /// success has no effect; after a failed initialization a new call builds the configuration
        /// again and retries.
        /// </summary>
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                // ... we are already initialized
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Registers each key as a consumable with the same identifier on the Apple, Google
            // Play and Windows stores; for example, key "20gold" at index 4 gets consumableIDs[4].
            for (int i = 0; i < consumableKeys.Length; i++)
            {
                builder.AddProduct(
                consumableKeys[i], ProductType.Consumable, new IDs
                {
                    { consumableIDs[i], AppleAppStore.Name },
                    { consumableIDs[i], GooglePlay.Name },
                    { consumableIDs[i], WinRT.Name }
                });
            }

            // Kick off the remainder of the set-up with an asynchronous call, passing the configuration
            // and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        /// <summary>
        /// The two static fields are only ever set together in OnInitialized, so both being
        /// non-null means initialization completed.
        /// </summary>
        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// keyIndex picks from consumableKeys, 0 to 7; BuyConsumable(1) buys "5500silver", and an
        /// index outside that range throws IndexOutOfRangeException before any store call.
        /// </summary>
        public void BuyConsumable(int keyIndex)
        {
            // Buy the consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(consumableKeys[keyIndex]);
        }

        private void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // definition.id is the general key, for example "2000silver", not the store
                    // identifier.
                    Debug.LogFormat("[IAP] Purchasing product asychronously: '{0}'", product.definition.id);
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }

                else
                    Debug.Log("[IAP] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }

            else
                Debug.Log("[IAP] BuyProductID FAIL. Not initialized.");
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("[IAP] RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("[IAP] RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) =>
                {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("[IAP] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("[IAP] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("[IAP] OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        /// <summary>
        /// Only logs the reason; the static references stay null, so BuyProductID and
        /// RestorePurchases keep logging "Not initialized" until InitializePurchasing runs again
        /// and succeeds.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.LogFormat("[IAP] OnInitializeFailed InitializationFailureReason: {0}", error);
        }


        /// <summary>
        /// Unity IAP calls this for new purchases and also for ones it delivers again, such as
        /// restored or earlier unfinished transactions.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log(string.Format("[IAP] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            string receipt = args.purchasedProduct.receipt;

            // Listeners, SendReceipt among them, run before the result below is returned;
            // returning Complete tells Unity IAP the transaction is finished, so it will not
            // deliver this purchase again on a later launch.
            OnPurchaseReceipt.SafeInvoke(receipt);

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Only logs, and logs the store-specific identifier rather than the general key used on
        /// success; no event is raised for a failed purchase.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("[IAP] OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }
    }
}
