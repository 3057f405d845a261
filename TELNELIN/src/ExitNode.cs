using UnityEngine;
using UnityEngine.UI;

public class ExitNode : MonoBehaviour
{
  #region Actionables
  /// <summary>
  /// The banner expands while the node is within the middle 70% of the screen width, between 15%
  /// and 85%.
  /// </summary>
  private const float kBannerUnfurlScreenPortion = 0.70f;

  private const float kFocusDuration = 0.75f;
  private const float kFocusBounds = 0.05f;
  #endregion

  #region privates
  private Animator myAnimator;
  
  private float focusOffsetStart;
  private float focusOffsetEnd;
  private float focusDuration;
  private float focusTimer;
  #endregion

  #region Unity Components
  [SerializeField]
  private string lockedImageName = "icon_world_lockicon_";
  [SerializeField]
  private Color transparentColor = new Color(1f, 1f, 1f, 0.78f);

  public Image doorIcon;
  public Image doorBackgroundIcon;
  public Button button;
  public Text doorLabel;
  #endregion

  #region Author Field
  public bool canFocus;
  #endregion

  public bool IsFocusing
    {
      get
      {
        return isFocusing;
      }
      set
      {
        // Only a real change of state updates TravelUI, so setting the same value again does not
        // reset its starting position.
        if (isFocusing != value)
        {
          // Value is different so make an update
          TravelUI.instance.trackFocus = !value && TravelUI.instance.gameObject.activeSelf;
          if (TravelUI.instance.trackFocus)
          {
            TravelUI.instance.startingPosition = Camera.main.WorldToScreenPoint(TravelUI.instance.transform.position);
          }
        }
        isFocusing = value;
      }
    }
  private bool isFocusing;

  #region Unity Methods
  void Start()
  {
    // Containers C4
    myAnimator = GetComponent<Animator>();

    // Private Variables
    focusOffsetStart = 0.0f;
    focusOffsetEnd = 0.0f;

    focusDuration = 0.0f;
    focusTimer = 0.0f;

    IsFocusing = false;

    SetButtonCallbacks(OnInteractCallback);
  }

  void Update()
  {
    myAnimator.SetBool("expand", IsExpanded());

    // Focus
    if (isFocusing)
    {
      FocusTranslation();
      // Any tap during the pan cancels it, leaving the offset where it is.
      if (Input.GetMouseButtonDown(0))
      {
        IsFocusing = false;
      }
    }
  }
  #endregion Unity Methods

  #region Actionable Methods
  private void FocusTranslation()
  {
    // Accumulate and clam the timer
    focusTimer = Mathf.Clamp(focusTimer + Time.deltaTime, 0.0f, focusDuration);

    // Lerp along ParallaxManager Offset
    ParallaxManager.Instance.Offset = Mathf.Lerp(focusOffsetStart, focusOffsetEnd, focusTimer / focusDuration);

    // Check if translation is complete, then change state
    IsFocusing = (focusTimer != focusDuration);
  }
  #endregion

  #region Methods
  bool IsExpanded()
  {
    float positionX = Camera.main.WorldToScreenPoint(transform.position).x;
    int screenWidth = Screen.width;
    float screenBannerUnfurlSize = screenWidth * kBannerUnfurlScreenPortion * 0.5f;

    float leftScreenBoundSize = (screenWidth * 0.5f) - screenBannerUnfurlSize;
    float rightScreenBoundSize = (screenWidth * 0.5f) + screenBannerUnfurlSize;
    return positionX > leftScreenBoundSize && positionX < rightScreenBoundSize;
  }
  #endregion

  #region Message Handlers
  void OnInteractCallback()
  {
    MessageCenter.PushMessage("Close VALNEBEX Panel");
    
    // Check if can focus
    // NOTE: We return from the function because we want the appearance that the ExitNode pulses for immediate user feedback
    if (!canFocus)
    {
      return;
    }

    // Change the state
    IsFocusing = true;

    // Set up the required values for interpolation to the desired ParallaxManager Offset

    // Capture the initial offset for interpolation
    focusOffsetStart = ParallaxManager.Instance.Offset;

    // Capture the end knowing that the element's height is subtracted from offset
    focusOffsetEnd = ParallaxManager.Instance.PositionToOffset(this.gameObject.transform);

    // The pan distance is taken as a fraction of OffsetMax, e.g. 0.2 of the range gives 0.2 * 0.75
    // = 0.15 s.
    float focusDistance = focusOffsetStart - ParallaxManager.Instance.OffsetMin;
    float focusDistanceToo = focusOffsetEnd - ParallaxManager.Instance.OffsetMin;
    float begintoEndTranslationRatio = (Mathf.Abs(focusDistance - focusDistanceToo) / ParallaxManager.Instance.OffsetMax);
    // Moves under 5% of the range are skipped, which also avoids a zero duration and a divide by
    // zero in FocusTranslation.
    if (begintoEndTranslationRatio < kFocusBounds)
    {
      IsFocusing = false;
      return;
    }

    // Set the focus duration scale from the ParallaxManager ratio to the Focus v. Total offset values times the focus time
    focusDuration = begintoEndTranslationRatio * kFocusDuration;

    // Reset the timer
    focusTimer = 0.0f;
  }
  #endregion

  public void SetDoorIcon(Sprite sprite)
  {
    if (doorIcon != null)
    {
      doorIcon.sprite = sprite;
      doorIcon.color = sprite ? Color.white : Color.clear;
    }
  }

  public void SetDoorBackground(Sprite sprite)
  {
    if (doorBackgroundIcon != null)
    {
      doorBackgroundIcon.sprite = sprite;

      // Reads the new sprite's name, so a null sprite throws here; the object also needs a Shiny
      // component.
      if(doorBackgroundIcon.sprite.name.Equals(lockedImageName, System.StringComparison.InvariantCultureIgnoreCase))
      {
          doorBackgroundIcon.gameObject.GetComponent<Shiny>().enabled = false;
          doorBackgroundIcon.color = transparentColor;
      }
      else
      {
          doorBackgroundIcon.gameObject.GetComponent<Shiny>().enabled = true;
          doorBackgroundIcon.color = Color.white;
      }
    }
  }

  public void OnPointerUp()
  {
    if (MainUI.instance)
      MainUI.instance.OnScrollPanelEndTap();
  }

  public void OnPointerDown()
  {
    if (MainUI.instance)
      MainUI.instance.OnScrollPanelStartTap();

  }

  /// <summary>
  /// Adds and never replaces, so each call stacks one more click listener.
  /// </summary>
  public void SetButtonCallbacks(UnityEngine.Events.UnityAction callback)
  {
    if (button != null)
    {
      button.onClick.AddListener(callback);
    }
  }

  public void SetInteractible(bool value)
  {
    if (button != null)
    {
      button.interactable = value;
    }
  }

  public void SetLabel(string text)
  {
    if (doorLabel != null)
    {
      doorLabel.text = text;
    }
  }
}
