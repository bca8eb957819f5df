/*
 * Gender values; Unknown is 0 and so the default for an unset field.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender values for use with <see cref="AdRequest.Gender"/>
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
