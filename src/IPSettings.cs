/// <summary>
/// Where the account API is: the game's server on this machine (the player may override both).
/// </summary>
public static class IPSettings
{
    public static string BillingAddress = "http://127.0.0.1";
    public static int BillingPort = 8080;
}
