/*
 * Holds the global audio and notification settings as static state persisted to PlayerPrefs.
 * Volume setters fire their change event only when the value differs. Mute fires both events
 * unconditionally, because the volume getters return 0 while muted. Load reads and clamps the
 * stored values, Save writes them, and Reset restores defaults without saving or firing events.
 */
using System;
using UnityEngine;

public static class Options
{
	private const string MusicVolumePrefsKey = "OptionsMusicVol";
	private const string SoundVolumePrefsKey = "OptionsSoundVol";
	private const string NotificationPrefsKey = "NotifEnabled";

	private const float DefaultMusicVolume = 1f;
	private const float DefaultSoundVolume = 1f;
	const bool DefaultNotifications = true;

	private static bool mute = false;
	public static bool Mute
	{
		get { return mute; }
		set
		{
			mute = value;

			// music and sounds have the Mute applied, so need to change their volumes
			EventExtensions.EventExtensions.Fire(MusicVolumeChangedEvent);
			EventExtensions.EventExtensions.Fire(SoundVolumeChangedEvent);
		}
	}

	private static float musicVolume = DefaultMusicVolume;
	public static event EventExtensions.EventDelegate MusicVolumeChangedEvent;
	public static float MusicVolume
	{
		get { return mute ? 0f : musicVolume; }
		set
		{
			if (musicVolume != value)
			{
				musicVolume = value;
				EventExtensions.EventExtensions.Fire(MusicVolumeChangedEvent);
			}
		}
	}

	public static bool MusicEnabled
	{
		// Reads through MusicVolume, so muting makes music report disabled even though the stored
		// volume is unchanged.
		get { return !Mathf.Approximately(MusicVolume, 0f); }
		// Toggling sets full or zero volume and saves at once.
		set { MusicVolume = value ? 1f : 0f; Save();}
	}
    
	private static float soundVolume = DefaultSoundVolume;
	public static event EventExtensions.EventDelegate SoundVolumeChangedEvent;
	public static float SoundVolume
	{
		get { return mute ? 0f : soundVolume; }
		set
		{
			if (soundVolume != value)
			{
				soundVolume = value;
				EventExtensions.EventExtensions.Fire(SoundVolumeChangedEvent);
			}
		}
	}

	public static bool SoundEnabled
	{
		get { return !Mathf.Approximately(SoundVolume, 0f); }
		set { SoundVolume = value ? 1f : 0f; Save(); }
	}

	private static bool notificationsEnabled = DefaultNotifications;
	public static bool NotificationsEnabled
	{
		get { return notificationsEnabled; }
		set { notificationsEnabled = value; Save();}
	}

    public static void Save()
    {
        // Writes the unmuted fields, so Mute itself is not persisted.
        PlayerPrefs.SetFloat(MusicVolumePrefsKey, musicVolume);
        PlayerPrefs.SetFloat(SoundVolumePrefsKey, soundVolume);
        PlayerPrefs.SetInt( NotificationPrefsKey, notificationsEnabled.ToBit() );
        PlayerPrefs.Save();
    }

    public static void Reset()
    {
        musicVolume = DefaultMusicVolume;
        soundVolume = DefaultSoundVolume;
        notificationsEnabled = DefaultNotifications;
    }

    public static void Load()
    {
        try
        {   
            // Stored volumes are clamped into 0..1, so a stored 1.7 loads as 1; notifications
            // count as on only when the stored int is 1.
            musicVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(MusicVolumePrefsKey, DefaultMusicVolume));
            soundVolume = Mathf.Clamp01(PlayerPrefs.GetFloat(SoundVolumePrefsKey, DefaultSoundVolume));
            notificationsEnabled = PlayerPrefs.GetInt(NotificationPrefsKey, DefaultNotifications.ToBit()) == 1;
        }
        catch (Exception)
        {
            // Any exception while reading falls back to the defaults.
            Reset();
        }
    }
}
