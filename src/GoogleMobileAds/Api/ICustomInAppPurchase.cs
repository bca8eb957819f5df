using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An object representing a custom in-app purchase (i.e. an in-app purchase not made via the
    /// Purchasing SDK).
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the product ID for the custom in-app purchase.
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Records the result of attempting to resolve the in-app purchase.
        /// </summary>
        /// <param name="resolution">The result of attempting to resolve the in-app purchase.</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }

    /// <summary>
    /// Enum to track the result of attempting to buy a custom in-app purchase.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// The purchase attempt failed (e.g. the exchange failed).
        /// </summary>
        Failure,

        /// <summary>
        /// The purchase attempt succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// The purchase attempt was cancelled by the player.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The product purchased was not recognized (i.e. by the app).
        /// </summary>
        InvalidProduct
    }
}
