/*
 * Runs two endless coroutines on a persistent component. Every 5 minutes while multiplayer is
 * usable, one forces a leaderboard reload without raising the reload counter. Every 2 minutes
 * while usable and outside a multiplayer race, the other rebuilds ranking opponents. When the
 * conditions fail, each rechecks after 30 seconds.
 */
using System.Collections;
using UnityEngine;

public class MultiplayerDataRefresher : MonoBehaviour {
	static string logTag = "[MultiplayerDataRefresher] ";

	public static MultiplayerDataRefresher instance;

	/// <summary>
	/// Minutes, multiplied by 60 for WaitForSeconds.
	/// </summary>
	int refreshIntervalMin = 5;
	int refreshRankingIntervalMin = 2;

	public static void Init() {
		instance = CreationHelper.SpawnScriptInstance<MultiplayerDataRefresher>(PersistentAnchor.Get());
	}

	public void StartRefreshCheck() {
		if (instance == false) { Init(); }
		StartCoroutine(StartRefreshCor());
	}

	IEnumerator StartRefreshCor() {
		while (true) {
			// The condition is checked before the wait, so the reload runs after the full interval
			// even if availability changed meanwhile.
			if (MultiplayerController.CanUseMultiplayer() == true) {
				var refreshTarget = (refreshIntervalMin * 60);
				yield return new WaitForSeconds(refreshTarget);

				MultiplayerController.GetAllDataForTier(true, true);
			} else {
				yield return new WaitForSeconds(30);
			}
		}
	}

	public void RankingRefresh() {
		if (instance == false) { Init(); }
		StartCoroutine(RankingRefreshCor());
	}

	IEnumerator RankingRefreshCor() {
		while (true) {
			if (MultiplayerController.CanUseMultiplayer() == true && MultiplayerController.IsInMultiplayerRace == false) {
				var refreshTarget = (refreshRankingIntervalMin * 60);
				yield return new WaitForSeconds(refreshTarget);
				MultiplayerController.instance.SetRankingOpponents();
			} else {
				yield return new WaitForSeconds(30);
			}
		}
	}


}
