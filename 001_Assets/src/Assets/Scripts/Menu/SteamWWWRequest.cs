using System;

// Data the Steam micro-transaction web requests are made with (set by IAPManager).
public static class SteamWWWRequest
{
    public static string gameName = "";
    public static string gameVersion = "";
    public static string languageCode = "";
    public static Func<string, string> getSkuDescriptionFunc;
    public static Func<string, string> getSkuCategoryFunc;
}
