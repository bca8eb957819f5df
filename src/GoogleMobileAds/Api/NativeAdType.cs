/*
 * Native ad kinds; the only member, CustomTemplate, is 0 and the default.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate,
    }
}
