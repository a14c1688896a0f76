/*
 * Spawns the finish overlay prefab, choosing the daily variant when needed, and falls back to a
 * bare component if nothing is spawned. Play shows only the matching group, stores the callback
 * and schedules Finished after the delay.
 */
using System;
using UnityEngine;

// Shown over the race when it ends (won, lost or quit); after the given delay its callback runs, or
// without one the race goes back to the menu.
public class RaceFinishedOverlay : MonoBehaviour
{
	const string PrefabPath = "Prefabs/RaceFinishedOverlay";
	const string DailyPrefabPath = "Prefabs/RaceFinishedOverlayDaily";

	public GameObject winGroup;
	public GameObject lossGroup;
	public GameObject quitGroup;

	Action onFinished;

	public static RaceFinishedOverlay Create(bool isDaily)
	{
		RaceFinishedOverlay overlay = CreationHelper.Spawn<RaceFinishedOverlay>(isDaily ? DailyPrefabPath : PrefabPath);
		if (!overlay)
		{
			// Without a prefab, the group fields are null. Play skips null groups, so only the
			// callback or the return to the menu remains.
			overlay = new GameObject("RaceFinishedOverlay").AddComponent<RaceFinishedOverlay>();
		}
		return overlay;
	}

	public void PlayForWin(Action onFinished, float delay)
	{
		Play(winGroup, onFinished, delay);
	}

	public void PlayForLoss(Action onFinished, float delay)
	{
		Play(lossGroup, onFinished, delay);
	}

	public void PlayForQuit(Action onFinished, float delay)
	{
		Play(quitGroup, onFinished, delay);
	}

	void Play(GameObject group, Action onFinished, float delay)
	{
		SetActive(true);
		// Unassigned groups are skipped, and every other group is turned off.
		foreach (GameObject g in new[] { winGroup, lossGroup, quitGroup })
		{
			if (g)
			{
				g.SetActive(g == group);
			}
		}
		this.onFinished = onFinished;
		this.Reinvoke(Finished, delay);
	}

	void Finished()
	{
		if (onFinished != null)
		{
			onFinished();
		}
		else
		{
			// With no callback, the menu is loaded through the RaceControl found in the scene.
			FindObjectOfType<RaceControl>().LoadMenu();
		}
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
