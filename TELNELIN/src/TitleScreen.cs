/*
 * Runs the title screen. A tap reveals the dress-up screen, and a "Descendants_Start_Game" message
 * opens the naming panel, which then waits for a confirmed name. Confirming saves the chosen
 * gender, initializes default clothing, unlocks the camera and re-enables the scroll panel that
 * Start disabled. It then fades the screen and, inside the fade callback, hides the clothing store
 * and calls Continue. Each frame, Update also handles the Android back button while the title room
 * is current.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleScreen : BasicScreen {
  private const string kSelectSound = "menu_select";

  [SerializeField]
  private GameObject gameCenterButton;
  [SerializeField]
  private GameObject facebookButton;
  [SerializeField]
  private GameObject cyteraButton;
  [SerializeField]
  private OptionsPanel optionsScreen;
  [SerializeField]
  private AboutPanel aboutScreen;

  private GameObject dressUpRoot;

  [SerializeField]
  private AudioClip buttonSelectSound;

  [DBValue(typeof(MusicClipAsset))]
  public string closetMusicClip;

  [SerializeField]
  private GameObject namingPanel;
  [SerializeField]
  private GameObject uiCanvas;

  public enum Gender {
    Female = 0,
    Male = 1,
  }

  private void Start() {
    if (MainUI.instance != null) {
      MainUI.instance.walletMenuRoot.SetActive(false);
    }
    dressUpRoot = MainUI.instance.dressUpRoot;
    facebookButton.SetActive(false);
    GameCamera.instance.CameraLocked = true;
    MessageCenter.AddListener("Descendants_Start_Game", new Action<Message>(OnPlayerReady));

    // Disables the scroll panel while the title flow runs; TransitionToGame sends the same message
    // with Disable false to undo it.
    var disableScroll = new Message("Disable_Scroll_Panel");
    disableScroll.AddParameter("Disable", true);
    MessageCenter.PushMessage(disableScroll);
  }

  private void OnDestroy() {
    MessageCenter.RemoveListener("Descendants_Start_Game", new Action<Message>(OnPlayerReady));
  }

  public void OnTap() {
    Debug.Log("[TitleScreen] Tapped");
    MainUI.instance.ShowCanvas();

    var dressupScreen = dressUpRoot.GetComponent<DressupScreen>();
    dressupScreen.SetupWelcomeScreen(null);
    dressupScreen.HideStatusBanner();

    if (persistentPlayer && buttonSelectSound) {
      persistentPlayer.PlayOneShot(buttonSelectSound);
      // After the first tap with both set, the select sound is replaced by continueSound, so later
      // taps play that instead.
      buttonSelectSound = continueSound;
    }
    dressUpRoot.SetActive(true);
  }

  public void OnPlayerReady(Message m) {
    namingPanel.SetActive(true);
    namingPanel.GetComponent<NamingPanel>().ShowNamingPanel();
    // TransitionToGame unsubscribes this handler, so later confirmations do not repeat the
    // transition unless this message arrives again and re-adds it.
    namingPanel.GetComponent<NamingPanel>().onNameConfirmed += new Action(TransitionToGame);
  }

  private void SaveGender(Gender gender) {
    TELNELIN.TELNELINGateway.instance.SetPlayerIsMale(gender == Gender.Male);
  }

  public void TransitionToGame() {
    // C# delegate equality matches a new Action on the same method and target, so this removes the
    // handler added in OnPlayerReady.
    namingPanel.GetComponent<NamingPanel>().onNameConfirmed -= new Action(TransitionToGame);

    var root = dressUpRoot.GetComponent<DressupScreen>();
    // Gender is read from the dress-up screen and saved before clothing defaults are initialized.
    SaveGender(root.GetGender());
    World.instance.clothingManager.InitializeDefaults();
    GameCamera.instance.CameraLocked = false;
    uiCanvas.SetActive(false);
    MessageCenter.PushMessage(new Message("Initial Update OPTIONS"));

    var enableScroll = new Message("Disable_Scroll_Panel");
    enableScroll.AddParameter("Disable", false);
    MessageCenter.PushMessage(enableScroll);

    // The screen-hiding steps and Continue run only after the half-second fade to clear finishes,
    // inside its callback.
    ScreenFader.FadeScreen(Color.clear, 0.5f, () => {
      Debug.Log("[TitleScreen::TransitionToGame] - Hiding clothing screen!");
      MainUI.instance.HideClothingStore();
      root.ShowStatusBanner();
      Continue();
      MainUI.instance.HideCanvas();
      MainUI.instance.SetWalletUIActive(true);
    });
  }

  public override void Continue() {
    Debug.Log("[TitleScreen] continue");
    // Returns without calling the base while continuing is set, so repeated calls reach
    // base.Continue only while the flag is unset.
    if (continuing) {
      Debug.Log("[TitleScreen] early out");
      return;
    }
    Debug.Log("[TitleScreen] new game - headed to - " + nextScene);
    base.Continue();
  }

  public void OnOptionsPressed() {
    optionsScreen.ShowOptions();
    SoundPlayer.instance.PlayModalSound(kSelectSound, 1f, 1f);
  }

  public void OnOpenAboutScreen() {
    aboutScreen.gameObject.SetActive(true);
    SoundPlayer.instance.PlayModalSound(kSelectSound, 1f, 1f);
  }

  public void OnCloseAboutScreen() {
    aboutScreen.gameObject.SetActive(false);
    SoundPlayer.instance.PlayModalSound(kSelectSound, 1f, 1f);
  }

  public void FacebookLoginCallback() {
    SoundPlayer.instance.PlayModalSound(kSelectSound, 1f, 1f);
  }

  public void GameCenterCallback() {
    SocialInitializer.instance.AuthenticateGameCenter();
    SoundPlayer.instance.PlayModalSound(kSelectSound, 1f, 1f);
  }

  public void ReferralStoreCallback() {
    CyteraReferralStore.ShowMoreGamesStore();
    SoundPlayer.instance.PlayModalSound(kSelectSound, 1f, 1f);
  }

  private void OnFacebookLogin(bool _isLoggedIn) {
    var label = facebookButton.GetComponent<Text>();
    if (label == null) {
      label = facebookButton.GetComponentInChildren<Text>();
    }
    if (label == null) {
      return;
    }
  }

  public void Update() {
    // Back presses are handled only when the helper reports one and only in the title room,
    // whether it was instantiated by name or as a clone.
    if (!AndroidBackButtonHelper.IsAndroidBackButtonDown(true))
      return;

    var roomName = World.instance.currentRoom.name;
    if (roomName != "TitleScreen" && roomName != "TitleScreen(Clone)")
      return;

    bool aboutOpen = aboutScreen != null && aboutScreen.gameObject.activeInHierarchy;

    // With neither panel open, the press becomes an exit prompt; otherwise it closes the About
    // panel first, or else the options panel.
    if (!aboutOpen && !OptionsPanel.isOpen) {
      AndroidBackButtonHelper.EatBackButton();
      // Any message already on screen is rejected before the exit prompt replaces it.
      if (GenericMessagePopup.instance.isDisplayingMessage) {
        GenericMessagePopup.instance.OnRejectSelected();
      }
      GenericMessagePopup.instance.DisplayMessage(
          Localizer.GetLocalizedString("$android_exit_prompt"),
          Localizer.GetLocalizedString("$generic_popup_ok"),
          () => SendGameToBackground(),
          string.Empty,
          Localizer.GetLocalizedString("$portablesave_confirmation_no"),
          null,
          string.Empty,
          null,
          true,
          false);
    } else if (aboutOpen) {
      optionsScreen.OnCloseAboutScreenCallback();
      AndroidBackButtonHelper.EatBackButton();
    } else if (OptionsPanel.isOpen) {
      AndroidBackButtonHelper.EatBackButton();
      optionsScreen.HideOptions();
    }
  }

  public void SendGameToBackground() {
    StartCoroutine(WaitAndSendToBackground(1f));
  }

  /// <summary>
  /// Waits the given seconds, then calls SendToBackground on the current Android activity through
  /// UnityPlayer; the using blocks dispose both Java handles.
  /// </summary>
  private IEnumerator WaitAndSendToBackground(float waitTime) {
    yield return new WaitForSeconds(waitTime);
    using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
      using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
        activity.Call("SendToBackground");
      }
    }
  }
}
