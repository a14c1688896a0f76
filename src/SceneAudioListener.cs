/*
 * Watches the AudioListener on the same object and reports each change of its enabled state, and
 * this component's own disabling, to FallbackAudioListener.
 */
using UnityEngine;
public class SceneAudioListener : MonoBehaviour
{
	private AudioListener listener;
	private bool isEnabled;
	private void Start()
	{
		listener = GetComponent<AudioListener>();
		if (listener)
		{
			isEnabled = listener.enabled;
			base.enabled = true;
			if (isEnabled)
			{
				FallbackAudioListener.ListenerStateChanged(this, isEnabled);
			}
		}
		else
		{
			isEnabled = false;
			// With no listener Update would dereference null, so the component turns itself off.
			base.enabled = false;
		}
	}
	private void Update()
	{
		if (isEnabled ^ listener.enabled)
		{
			isEnabled = listener.enabled;
			FallbackAudioListener.ListenerStateChanged(this, isEnabled);
		}
	}
	private void OnDisable()
	{
		isEnabled = false;
		FallbackAudioListener.ListenerStateChanged(this, isEnabled);
	}
}
