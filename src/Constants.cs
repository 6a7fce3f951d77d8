// Game-wide settings; static fields rather than constants so a setting can be switched.
public static class Constants
{
    public static string Anti_Crack_Bundle = "com.bikegame.hillride";
    public static bool isFullAds = true;
    public static bool isShareGame = true;
}
