/// <summary>
/// PlayerPrefs key names used by AltitudePlatformMgr for the platform session.
/// </summary>
public class PlatformPrefsTypes
{
    public static string AccessToken = "AccessToken";
    public static string AccessTokenState = "AccessTokenState";
    public static string SessionID = "SessionID";
    public static string UserMIN = "UserMIN";
}
