/*
 * First-run window where the player picks a display name, typing it or taking it from a login. It
 * starts with a localized placeholder and shows the Facebook login bonus only if that reward is
 * still unclaimed. A Facebook name takes priority over the game-service name once a Facebook login
 * succeeds. Confirming or skipping completes the NameChosen tutorial event before hiding. Hide
 * undoes the escape-button registration that Show made.
 */
using UnityEngine;
using System.Collections;
using MIVEFEN.Localization;
using System;

public class InitialNameWindow : Window, IEscapeBackable {
  public OnScreenKeyboardField nameField;

  string initialName;
  bool cleared;

  public GameObject gPlusButton;

  [SerializeField] private TMProLocalizedLabel gpgsButtonLabel;
  [SerializeField] private SpriteRenderer gpgsUnderlay;
  [SerializeField] private Material basicUnderlayMaterial;
  [SerializeField] private Material grayUnderlayMaterial;

  public GameObject fbButton;

  string gameServiceName;

  bool fbNameIsSet;

  [SerializeField] private TMProLocalizedLabel fbLoginBonusLabel;

  private void OnEnable() {
  }

  private void OnDisable() {
  }

  void Start() {
    fbButton.gameObject.SetActive(false);
    gPlusButton.gameObject.SetActive(false);

    // The placeholder is kept so that ConfirmAction can tell an untouched field from a real name.
    initialName = LocalizationManager.GetText("player_tap_here_new");
    nameField.SetText(initialName);
    nameField.AddDoneCallback(NameConfirmed);

    if (!PlayerData.ReceivedRewardForFacebook) {
      fbLoginBonusLabel.SetLabelText("+ [gold] " + GameData.instance.facebookLoginReward);
    } else {
      fbLoginBonusLabel.SetLabelText(string.Empty);
    }
  }

  void OnDestroy() {
    nameField.RemoveDoneCallback(NameConfirmed);
  }

  void NameConfirmed() {
  }

  void PlayerAuthenticated() {
    string serviceName = "aaa";


    // fbNameIsSet stops a later service login from replacing a Facebook name.
    if (!String.IsNullOrEmpty(serviceName) && !fbNameIsSet) {
      nameField.SetText(serviceName);
    }

    RefreshGPGSButton(false);
  }

  void PlayerAuthFailed() {
    RefreshGPGSButton(true);
  }

  void RefreshGPGSButton(bool active) {
    if (active) {
      gpgsUnderlay.material = basicUnderlayMaterial;
      gpgsButtonLabel.Refresh("name_choose_login_with");
    } else {
      gpgsUnderlay.material = grayUnderlayMaterial;
      gpgsButtonLabel.Refresh("logged_in_new");
    }
  }

  public override void Show() {
    base.Show();

    EscapeButtonHandler.Register(this);

    if (GameSessionInfo.IsFirst()) {
    }
  }

  public override void Hide() {
    base.Hide();

    EscapeButtonHandler.Deregister(this);
  }

  public void EscapeButtonAction() {
  }

  void SkipAction() {
    TutorialManager.Instance.TutorialEventCompleted(
      TutorialEvent.NameChosen
    );
    PlayerData.SetName("Player");
    Hide();
  }

  void NameAction() {
    // The placeholder is cleared only on the first tap, so text typed afterwards survives
    // reopening the keyboard.
    if (!cleared) {
      nameField.text = string.Empty;
      cleared = true;
    }

    nameField.ToggleKeyboard(true);
  }

  void ConfirmAction() {
    TutorialManager.Instance.TutorialEventCompleted(
      TutorialEvent.NameChosen
    );

    // An empty field or the unchanged placeholder both fall back to "Player".
    if (!string.IsNullOrEmpty(nameField.text) && !nameField.text.Equals(initialName)) {
      PlayerData.SetName(nameField.text);
    }
    else {
      PlayerData.SetName("Player");
    }
    Hide();
  }

  void LoginGPlusAction() {
    RefreshGPGSButton(false);
  }

  void LoginFBAction() {
    SocialMedia.LoginToFb(null);
  }

  void FBLoginSuccess() {
    fbNameIsSet = true;
    StartCoroutine(WaitForFBName());
  }

  IEnumerator WaitForFBName() {
    // Checks once per frame until the Facebook user info refresh has finished, so fbName is filled
    // in when read.
    while (SocialMedia.instance.isRefreshingFBUserInfo) {
      yield return null;
    }

    SetFBName(SocialMedia.instance.fbName);
  }

  void SetFBName(string fbName) {
    nameField.SetText(fbName);
  }

  void PrivacyPolicy() {
    Application.OpenURL("http://marketing.studio.example/privacy_policy.txt");
  }
}
