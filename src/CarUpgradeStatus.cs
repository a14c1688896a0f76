/*
 * Holds one upgrade's unlocked and used levels plus an optional delivery end time, and saves them
 * as text of the form unlocked.used.ticks. Remaining delivery seconds are always worked out from
 * deliveryDate against the current time. A ticks value of 0 in the save means no delivery is
 * pending. isNew marks a level that is unlocked but not yet used.
 */
using System;
using System.Text;
using UnityEngine;

public class CarUpgradeStatus : IAppendable
{
    private const char SaveSeparator = '.';
    private int unlockedLevel;
    private int usedLevel;
    public bool isNew;

    private DateTime deliveryDate;
    public int UnlockedLevel
    {
        get
        {
            return unlockedLevel;
        }

        set
        {
            unlockedLevel = value;
        }
    }

    public int UsedLevel
    {
        get
        {
            return usedLevel;
        }

        set
        {
            usedLevel = value;
            // Only reaching the unlocked level clears isNew; changing UnlockedLevel never sets it.
            if (usedLevel == unlockedLevel)
            {
                isNew = false;
            }
        }
    }

    public int DeliverySeconds
    {
        get
        {
            // Clamped to the range 0 to 2^31-1, so past dates give 0 and the int conversion cannot
            // overflow.
            float seconds = Mathf.Clamp((float) (deliveryDate - DateTime.Now).TotalSeconds, 0, Mathf.Pow(2, 31) - 1);
            return Mathf.FloorToInt(seconds);
        }

        set
        {
            deliveryDate = DateTimeStore.Now.AddSeconds(value);
        }
    }

    public bool IsBeingDelivered
    {
        get
        {
            return DeliverySeconds > 0;
        }
    }

    public void SetDelivery(int seconds)
    {
        // Extends the remaining time: with 30 s left, adding 60 ends 90 s from now; with nothing
        // pending, the remaining time is 0, so the end is just now plus seconds.
        DeliverySeconds += seconds;
    }

    public StringBuilder AppendTo(StringBuilder builder)
    {
        builder.Append(unlockedLevel).Append(SaveSeparator);
        builder.Append(usedLevel).Append(SaveSeparator);
        // Finished deliveries are saved as 0 so that they load as not delivering.
        builder.Append(IsBeingDelivered ? deliveryDate.Ticks : 0);
        return builder;
    }

    public void Load(string saveString)
    {
        // Expects at least three parts, for example "3.2.0", which gives unlocked 3, used 2 and no
        // delivery; fewer parts or non-numbers throw.
        string[] items = saveString.Split(SaveSeparator);
        unlockedLevel = int.Parse(items[0]);
        usedLevel = int.Parse(items[1]);
        var isBeingDelivered = items[2] != "0";
        deliveryDate = isBeingDelivered ? new DateTime(long.Parse(items[2])) : DateTime.Now;
        // A delivery that finished while the game was not running is flagged as new on load.
        if (isBeingDelivered && DeliverySeconds <= 0)
        {
            isNew = true;
        }
    }
}
