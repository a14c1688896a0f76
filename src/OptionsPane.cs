/*
 * The options menu pane mirrors the Options settings in icons and captions and flips them from its
 * button handlers. The music, sound and notification handlers write through Options, which saves
 * the setting, then call Refresh to redraw. Showing the pane hides the debug language buttons, and
 * hiding it restores them.
 */
using MIVEFEN.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OptionsPane : Pane
{
    public SpriteRenderer musicIcon;
    public TMLocalizedLabel musicLabel;
    public SpriteRenderer soundIcon;
    public TMLocalizedLabel soundLabel;

    public GameObject freeFuelButton;
    public SpriteRenderer freeFuelIcon;

    public SpriteRenderer notificationIcon;
    public TMLocalizedLabel notificationLabel;

    public GameObject languageButton;
    public TextMesh languageLabel;

    [SerializeField] private GameObject googleButton;

    protected override void WillShow()
    {
        base.WillShow();

        Refresh();

        DebugLangButtons.show = false;
    }

    protected override void WillHide()
    {
        base.WillHide();

        DebugLangButtons.show = true;
    }

    public override void Refresh()
    {
        // update the music icon and caption
        if ( Options.MusicEnabled )
        {
            // Enabled settings draw their icon at full alpha, disabled ones at 0.4.
            musicIcon.SetSpriteAlpha( 1f );
            musicLabel.Refresh("options_music_on");
        }
        else
        {
            musicIcon.SetSpriteAlpha( 0.4f );
            musicLabel.Refresh("options_music_off");
        }

        // update the sound icon and caption
        if ( Options.SoundEnabled )
        {
            soundIcon.SetSpriteAlpha( 1f );
            soundLabel.Refresh("options_sound_on");
        }
        else
        {
            soundIcon.SetSpriteAlpha( 0.4f );
            soundLabel.Refresh("options_sound_off");
        }

        // update the notification icon and caption
        if ( Options.NotificationsEnabled )
        {
            notificationIcon.SetSpriteAlpha( 1f );
            notificationLabel.Refresh("options_notifications_on");
        }
        else
        {
            notificationIcon.SetSpriteAlpha( 0.4f );
            notificationLabel.Refresh("options_notifications_off");
        }
        
        // update the free fuel button
        if ( freeFuelButton != null )
        {
            // Free fuel is offered only to players without unlimited fuel, and the button
            // reference may be left unassigned.
            freeFuelButton.SetActive(!PlayerData.UnlimitedFuel);
        }

        // The language toggle appears only when the system language isn't "en". Its caption names
        // the language a tap switches to: "English" normally, or the system language while English
        // is forced.
        languageButton.SetActive(LocalizationManager.SystemLangId != "en");
        languageLabel.text = LocalizationManager.ForceEnglish ? Application.systemLanguage.ToString() : "English";
    }

    private void MusicAction()
    {
        Options.MusicEnabled = !Options.MusicEnabled;
        Refresh();
    }

    private void SoundAction()
    {
        Options.SoundEnabled = !Options.SoundEnabled;
        Refresh();
    }

    private void GetFreeFuelAction()
    {
        MenuControl.instance.ShowMechanic(MechanicPane.Mode.Fuel);
    }

    void NotificationAction()
    {
        Options.NotificationsEnabled = !Options.NotificationsEnabled;
        Refresh();
    }

    private void CreditsAction()
    {
        MenuControl.instance.creditsWindow.Show();
    }

    private void RestoreAction()
    {
        // Restoring purchases needs a connection; when offline, the no-network popup is shown
        // instead.
        if(Device.IsConnected())
        {
            StoreManager.Instance.RestorePurchases();
        }
        else
        {
            PopupManager.CreateNoNetPopup();
        }
    }

    private void LanguageAction()
    {
        LocalizationManager.ForceEnglish = !LocalizationManager.ForceEnglish;
        PopupManager.ClearAll();
        // SceneManager.LoadScene finishes on the next frame, so the race-name refresh and Refresh
        // below still run in the current scene first.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        RaceManager.Instance.RefreshNamesForLang(LocalizationManager.CurrentLangId);
        Refresh();
    }

    private void GooglePlayServicesAction()
    {
        ADManager.a.Exit_the_game();
    }
}
