// Stand-in for the web page / school platform server that the game reports to. It talks to no network:
// it keeps what it was told (Told) and prints it.
using System.Collections.Generic;

public static class NetworkManager
{
    public static bool isLogin;

    /// <summary>A guest until the platform sign-in (Login) has happened.</summary>
    public static bool isGuestLogin => !isLogin;

    public static readonly List<string> Told = new();

    public static void Login()
    {
        isLogin = true;
        Tell("Login");
    }

    public static void StageClear(int grade, int mainStage, int subStage) => Tell($"StageClear grade {grade} stage {mainStage}-{subStage}");

    public static void QuitGame(bool quit) => Tell($"QuitGame {quit}");

    private static void Tell(string what)
    {
        Told.Add(what);
        System.Console.WriteLine("[platform] " + what);
    }
}
