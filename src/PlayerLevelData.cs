/*
 * Serializable per-level row: the XP needed for the next level, the reward amount, and whether
 * reaching the level refills fuel.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLevelData {

	public int xpToNextLevel;
	public int reward;
    public bool refillFuel;

    public PlayerLevelData(int xp, int reward, bool refillFuel){
        this.xpToNextLevel = xp;
        this.reward = reward;
        this.refillFuel = refillFuel;
    }

    public PlayerLevelData(){

    }
}
