/// <summary>
/// The game's bundle version, "major.minor.patch".
/// </summary>
public class BundleInfo
{
    public static string Version = "1.0.0";
}
