/*
 * Gives one unit of fuel every RefillSeconds while the tank is below its maximum, also for the time
 * the game was closed. The time of the next unit is kept in PlayerPrefs beside the fuel itself.
 */
using System;
using UnityEngine;

public class FreeFuelTimer : MonoBehaviour
{
    private const string PrefsKey = "FreeFuelNext";
    private const int RefillSeconds = 600;

    private static FreeFuelTimer instance;

    private DateTime? nextRefill;

    public static FreeFuelTimer Instance
    {
        get
        {
            if (!instance)
            {
                Create();
            }
            return instance;
        }
    }

    /// <summary>
    /// Whole seconds until the next free unit, or -1 while the tank is full or unlimited.
    /// </summary>
    public int NextRefillSeconds
    {
        get
        {
            Refresh();
            if (nextRefill == null)
            {
                return -1;
            }
            return Math.Max(0, (int)Math.Ceiling((nextRefill.Value - DateTime.Now).TotalSeconds));
        }
    }

    public static void Create()
    {
        if (!instance)
        {
            instance = CreationHelper.SpawnScriptInstance<FreeFuelTimer>(PersistentAnchor.Get());
            instance.Load();
            instance.Refresh();
        }
    }

    public int GetRefillTime()
    {
        return RefillSeconds;
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (PlayerData.UnlimitedFuel || PlayerData.IsFuelFull())
        {
            SetNextRefill(null);
            return;
        }
        DateTime now = DateTime.Now;
        if (nextRefill == null || nextRefill.Value > now.AddSeconds(RefillSeconds))
        {
            SetNextRefill(now.AddSeconds(RefillSeconds));
            return;
        }
        if (nextRefill.Value > now)
        {
            return;
        }
        DateTime next = nextRefill.Value;
        int units = 0;
        while (next <= now && PlayerData.Fuel + units < PlayerData.MaxFuel)
        {
            units++;
            next = next.AddSeconds(RefillSeconds);
        }
        SetNextRefill(PlayerData.Fuel + units < PlayerData.MaxFuel ? next : (DateTime?)null);
        PlayerData.AddFuel(units);
    }

    private void SetNextRefill(DateTime? next)
    {
        if (nextRefill != next)
        {
            nextRefill = next;
            PlayerPrefs.SetString(PrefsKey, next == null ? "0" : next.Value.Ticks.ToString());
        }
    }

    private void Load()
    {
        string saved = PlayerPrefs.GetString(PrefsKey, "0");
        long ticks;
        nextRefill = long.TryParse(saved, out ticks) && ticks > 0 ? new DateTime(ticks) : (DateTime?)null;
    }
}
