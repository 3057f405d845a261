/*
 * Drives the travel animation between two map locations. CallTransition loads the start and end
 * icons asynchronously and stores the two labels. Update then polls each frame and starts the
 * fade-in only once both icons are set, at least one label is non-empty and the canvas is enabled.
 * Starting copies the labels into the text fields and clears the stored strings, so the fade-in
 * starts once per transition. ResetTravelAnimationState clears everything, disables the canvas and
 * plays the load state, while LoadNewRoom moves to the room set by SetRoomToLoad.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TravelAnimationScreen : MonoBehaviour {
  private const string START_ANIMATION_STATE = "TravelFadeIn";
  private const string LOAD_ANIMATION_STATE = "TravelLoad";
  private const string NO_LOCATION = "";

  [SerializeField]
  private Image m_MainBackground;
  [SerializeField]
  private Image m_Vehicle;
  [SerializeField]
  private GameObject m_StartLocationGameObject;
  [SerializeField]
  private Image m_StartLocationBG;
  [SerializeField]
  private Image m_StartLocationIcon;
  [SerializeField]
  private Image m_StartLocationBanner;
  [SerializeField]
  private LocalizedText m_StartLocationText;
  [SerializeField]
  private GameObject m_EndLocationGameObject;
  [SerializeField]
  private Image m_EndLocationBG;
  [SerializeField]
  private Image m_EndLocationIcon;
  [SerializeField]
  private Image m_EndLocationBanner;
  [SerializeField]
  private LocalizedText m_EndLocationText;
  [SerializeField]
  private Image m_VehicleEnterPanel;
  [SerializeField]
  private Image m_VehicleExitPanel;
  [SerializeField]
  private Image m_DotCoverPanel;
  [SerializeField]
  private Image[] m_DotImages;

  private Canvas m_TravelAnimCanvas;
  private string m_StartLocationString;
  private string m_EndLocationString;
  private string m_RoomToLoad;
  /// <summary>
  /// Room used by LoadNewRoom when no room was set.
  /// </summary>
  private string m_FailCaseRoom = "$room_schoolEntrance";

  private void Awake() {
    m_StartLocationString = string.Empty;
    m_EndLocationString = string.Empty;
    m_RoomToLoad = string.Empty;
    m_StartLocationIcon.sprite = null;
    m_EndLocationIcon.sprite = null;
    m_TravelAnimCanvas = GetComponent<Canvas>();
  }

  private void Start() {
  }

  private void Update() {
    // If an icon lookup returned null, the sprite stays null and the animation does not start
    // until a later CallTransition supplies a sprite.
    if (m_StartLocationIcon.sprite == null)
      return;
    if (m_EndLocationIcon.sprite == null)
      return;
    if (m_StartLocationString == string.Empty && m_EndLocationString == string.Empty)
      return;
    if (!m_TravelAnimCanvas.enabled)
      return;

    PlayAnimation(START_ANIMATION_STATE);
  }

  public void CallTransition(ExitNodeTypes startIcon, ExitNodeTypes targetIcon, string startString, string targetString) {
    // Each callback sets one sprite whenever the asset arrives, possibly after the strings below
    // are stored; Update waits for both.
    AssetManager.GetObjectAsync<ExitNodeIcons>("ExitNodeIconsAsset", icons => {
      m_StartLocationIcon.sprite = icons.GetIcon(startIcon);
      if (icons.GetIcon(startIcon) == null) {
        Debug.LogError("Tried to travel somewhere, but the start icon that was loaded was null!");
      }
    });
    AssetManager.GetObjectAsync<ExitNodeIcons>("ExitNodeIconsAsset", icons => {
      m_EndLocationIcon.sprite = icons.GetIcon(targetIcon);
      if (icons.GetIcon(targetIcon) == null) {
        Debug.LogError("Tried to travel somewhere, but the end icon that was loaded was null!");
      }
    });
    m_StartLocationString = startString;
    m_EndLocationString = targetString;
  }

  public void ResetTravelAnimationState() {
    m_StartLocationString = string.Empty;
    m_EndLocationString = string.Empty;
    m_StartLocationText.SetText(string.Empty);
    m_EndLocationText.SetText(string.Empty);
    m_RoomToLoad = string.Empty;
    m_StartLocationIcon.sprite = null;
    m_EndLocationIcon.sprite = null;
    // Disabling the canvas stops Update from starting the fade-in even if a new transition is
    // stored before the canvas is re-enabled.
    m_TravelAnimCanvas.enabled = false;
    PlayAnimation(LOAD_ANIMATION_STATE);
  }

  public void SetRoomToLoad(string room) {
    m_RoomToLoad = room;
  }

  public void SetTravelAnimationCanvasEnabled(bool value) {
    m_TravelAnimCanvas.enabled = value;
  }

  private void PlayAnimation(string animName) {
    m_StartLocationText.SetText(m_StartLocationString);
    m_EndLocationText.SetText(m_EndLocationString);
    // Clearing the stored labels makes Update's guard fail on the next frame, so the animation is
    // not replayed every frame.
    m_StartLocationString = string.Empty;
    m_EndLocationString = string.Empty;
    gameObject.GetComponent<Animator>().Play(animName);
  }

  private IEnumerator TestAnimationCycle() {
    yield return new WaitForSeconds(10f);
    ResetTravelAnimationState();
    CallTransition(ExitNodeTypes.auradon, ExitNodeTypes.cathedral, "School Entrance", "Cathedral");
  }

  private void LoadNewRoom() {
    Debug.Log("[TravelAnimationScreen]::LoadNewRoom is loading: " + m_RoomToLoad);
    // An empty room name falls back to m_FailCaseRoom, with an error logged.
    if (m_RoomToLoad != string.Empty) {
      World.instance.TransitionRooms(m_RoomToLoad);
    } else {
      Debug.LogError("[TravelAnimationScreen]::LoadNewRoom: RoomToLoad NOT SET!  Going to SchoolEntrance!");
      World.instance.TransitionRooms(m_FailCaseRoom);
    }
  }
}
