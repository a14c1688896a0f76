/*
 * Shows the seconds left on the current starter pack, counting down once a second and clamping at
 * zero. Set restarts the one-second tick through ReinvokeRepeating. On resume from pause, unless
 * that event is suppressed, RefreshTime reloads the remaining time from PromotionManager, so time
 * passed while paused is reflected.
 */
using UnityEngine;
using Task = MonoBehExtensions.Task;

public class StarterPackCountdownDisplay: MonoBehaviour {
	public TextMesh display;

	int currentSeconds;

	public void Set(int seconds) {
		currentSeconds = seconds;

		if(currentSeconds <= 0) {
			currentSeconds = 0;
		}

		this.ReinvokeRepeating(Tick, 1f, 1f);

		Refresh();
	}

	public void RefreshTime() {
		Set(PromotionManager.Instance.SecondsUntilCurrentPackEnd);
	}

	void Tick() {
		currentSeconds--;

		if(currentSeconds <= 0) {
			currentSeconds = 0;
		}

		Refresh();
	}

	void Refresh() {
		display.text = FormatHelper.FormatSeconds(currentSeconds);
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);

		if(!active) {
			this.CancelInvoke(Tick);
		}
	}

	void OnApplicationPause(bool pause) {
		if(Global.PauseEventSuppressed()) {
			return;
		}

		if(!pause) {
			RefreshTime();
		}
	}
}
