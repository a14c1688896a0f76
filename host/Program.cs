// Plays the engine's part: loads the first scene, adds its start component (scene contents are not
// written), runs frames until the Loader has handed over to the menu, prints a short summary and
// quits, which lets the game save.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const int MaxFrames = 600;

    public static int Main(string[] args)
    {
        try
        {
            EngineHost.Reset();
            SceneManager.LoadScene("Loader");
            EngineHost.RunFrame();
            new GameObject("Loader").AddComponent<Loader>();
            bool handedOver = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && Loader.instance == null, MaxFrames);
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            if (!handedOver)
            {
                Console.Error.WriteLine("The Loader did not hand over to the Menu scene within " + MaxFrames + " frames.");
                return 2;
            }
            Console.WriteLine("cash: " + (int)PlayerData.Cash + ", premium: " + (int)PlayerData.PremiumCurrency + ", fuel: " + (int)PlayerData.Fuel +
                ", level: " + (int)PlayerData.Level + ", car: " + CarManager.Instance.CurrentPlayerCarId +
                ", tier: " + RaceManager.Instance.UnlockedTier + ", races: " + RaceManager.Instance.TotalRacesCompleted);
            EngineHost.Broadcast("OnApplicationQuit");
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return 1;
        }
    }
}
