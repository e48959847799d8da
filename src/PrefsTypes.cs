/// <summary>
/// Key strings for PlayerPrefs entries, so every reader and writer of a preference uses the same
/// spelling.
/// </summary>
public class PrefsTypes 
{
	public static string BGMusicMute = "BGMusicMute";
	public static string SFXMute = "SFXMute";
    public static string IsValidated = "IsValidated";
    public static string MobileIdentificationNumber = "MobileIdentificationNumber";
    public static string HasSeenTutorial = "HasSeenTutorial";
    public static string HasSeenInboxTutorial = "HasSeenInboxTutorial";
}
