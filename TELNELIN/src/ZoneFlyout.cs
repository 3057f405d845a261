/*
 * Shows the current zone name as a label that stays fully visible for VisibleDuration seconds and
 * then fades over FadeOutDuration seconds. While a room event is running, it switches to a mission
 * view with progress shields and an optional countdown. Start waits one frame, listens for room
 * exit and preload messages, and flies in the current room's name. Flyin registers with the room's
 * event manager and replays any event already running. Update either refreshes the countdown while
 * the mission view is active, or advances the fade timers when it is not.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ZoneFlyout : MonoBehaviour {
	
	public float VisibleDuration = 4f;
	public float FadeOutDuration = 2f;
	
	/// <summary>
	/// Set by EventBegin only when both a timer and its trigger are supplied; Update reads them to
	/// show the countdown.
	/// </summary>
	private TimedCondition currentEventTimer = null;
	private Trigger currentEventTimerTrigger = null;
	
	/// <summary>
	/// Advanced only while the mission view is inactive; the fade starts once this reaches
	/// VisibleDuration.
	/// </summary>
	private float m_VisibleTimer = 0f;
	private float m_FadeOutTimer = 0f;
	
	public Text zoneTextField;
	public GameObject missionTextObject;
	public Text missionTextField;
	public GameObject eventProgressFlyout;
	public GameObject progressMeterObject;
	/// <summary>
	/// Shield images filled in list order by EventProgress; their sprites are swapped with the
	/// backgrounds in EventBegin.
	/// </summary>
	public List<Image> progressMeter;
	public List<Image> progressMeterBG;
	public Image banner;
	public GameObject eventTimerObject;
	public Text eventTimerText;
	
	private IEnumerator Start()
	{
		yield return null; //zone manager needs to state initialize before we call into its rooms
		
		MessageCenter.AddListener("Descendants_OnRoomExit", Flyout);
		MessageCenter.AddListener("Descendants_OnRoomPreload", Flyin);

		if( World.instance )
		{
			if( World.instance.currentRoom )
			{
				// Preload messages only cover later rooms, so the room already loaded is shown
				// here.
				Flyin(World.instance.currentRoom.GetLocalizedName());
			}
		}
		else
		{
			Debug.LogError("Some sort of initialization order error with the zone flyout label.");
		}
	}
	
	void OnDestroy()
	{
		MessageCenter.RemoveListener("Descendants_OnRoomExit", Flyout);
		MessageCenter.RemoveListener("Descendants_OnRoomPreload", Flyin);
	}
	
	/// <summary>
	/// Reads the zone name from the message's "name" parameter.
	/// </summary>
	private void Flyin(Message m)
	{
		Flyin( m.GetParameter<string>("name") );
	}
	
	private void Flyin(string name)
	{
		progressMeterObject.SetActive(false);
		
		zoneTextField.gameObject.SetActive(true);
		banner.enabled = true;
		
		zoneTextField.text = name;
		UpdateBannerWidth();

		if (World.instance.currentRoom != null && World.instance.currentRoom.eventManager != null)
		{
			EventManager eventManager = World.instance.currentRoom.eventManager;

			eventManager.RegisterForEventCredit( EventProgress );
			eventManager.RegisterForEventBegin( EventBegin );
			eventManager.RegisterForEventComplete( EventComplete );

			// Replaying the running event makes a label created mid-event show its mission and
			// progress straight away.
			if( eventManager.Running && eventManager.currentEvent != null )
			{
				// A quest key "q1" is localized through "$q1_name".
				string eventName = Localizer.GetLocalizedString( "$" + eventManager.currentEvent.rootQuestObject.questKey + "_name" );
				EventBegin( eventName,
							eventManager.currentEvent.m_isCreditEvent,
							eventManager.currentEvent.eventTimer,
							eventManager.currentEvent.eventTimerTrigger);
				EventProgress( eventManager.currentEvent.progress, eventManager.currentEvent.started, eventManager.currentEvent.m_isCreditEvent );
			}
		}

		ResetFadeOut();
	}
	
	/// <summary>
	/// Non-credit events are ignored. With 4 shields and progress 0.6, each section is 0.25.
	/// Shields 1 and 2 fill fully, and shield 3 gets (0.25 - (0.75 - 0.6)) / 0.25 = 0.4 before the
	/// loop stops. Shield 4 stays empty from the reset above.
	/// </summary>
	private void EventProgress( float progress, bool started, bool isCreditEvent )
	{
		if( isCreditEvent )
		{
            foreach( Image shield in progressMeter )
            {
                shield.fillAmount = 0;
            }

            float section = 1.0f / (float)progressMeter.Count;
            float iter = section;

            for( int i = 0; i < progressMeter.Count; i++ )
            {
                if(iter <= progress)
                {
                    progressMeter[i].fillAmount = 1;
                }
                else //partial fill to finish interpolation
                {
                    float part = (section - (iter - progress)) / section;
                    progressMeter[i].fillAmount = Mathf.Clamp(part, 0.0f, 1.0f);
                    break;
                }

                iter += section;
            }

            // The meter is shown only once the event has started.
            progressMeterObject.SetActive( started );
		}
	}
	
	private void EventBegin(string eventName, bool isCreditEvent, TimedCondition eventTimer, Trigger eventTimerTrigger)
	{
		zoneTextField.gameObject.SetActive(false);
		banner.enabled = false;
		eventProgressFlyout.SetActive(true);
		
		currentEventTimer = null;
		currentEventTimerTrigger = null;
		
		missionTextObject.SetActive(true);
		missionTextField.text = MainUI.FindReplaceSpecialTags( eventName );
		// For multi-line names only the second line is kept, trimmed, so "Title\nGoal " shows
		// "Goal".
		string[] names = missionTextField.text.Split(new char[] { '\n' } );

		if(names.Length > 1)
		{
			missionTextField.text = names[1].Trim();
		}
		
		if( isCreditEvent )
		{
			progressMeterObject.SetActive(true);
		}
		else
		{
			progressMeterObject.SetActive(false);
		}

        // Reads the current event from the room's event manager rather than the arguments, so a
        // current room, event manager and current event must exist. Social events get red shields,
        // others blue, and all fills restart at zero.
        bool isSocialEvent = World.instance.currentRoom.eventManager.currentEvent.m_isSocialEvent;

        foreach( Image shieldBG in progressMeterBG )
        {
            shieldBG.sprite = isSocialEvent ? MainUI.instance.RedShield : MainUI.instance.BlueShield;
        }

        foreach( Image shield in progressMeter )
        {
            shield.sprite = isSocialEvent ? MainUI.instance.RedShield : MainUI.instance.BlueShield;
            shield.fillAmount = 0;
        }
		
		// The countdown is shown only when both a timer and its trigger are given.
		if (eventTimer != null && eventTimerTrigger != null)
		{
			eventTimerObject.SetActive(true);
			currentEventTimer = eventTimer;
			currentEventTimerTrigger = eventTimerTrigger;
		}
		else
		{
			eventTimerObject.SetActive(false);
		}

		// Fade it in
		ResetFadeOut();
	}

	/// <summary>
	/// Notification callback invoked when the mission event is complete.
	/// 
	/// It would be nice if we knew what the mission was, but whatever.  Really, we
	/// just need to swap back to the Location UI
	/// </summary>
	private void EventComplete(string eventName)
	{
		// No fade reset happens here. The timers were zeroed by EventBegin and stood still while
		// the mission view was active, so the name now shows for the full visible time before
		// fading.
		zoneTextField.text = World.instance.currentRoom.GetLocalizedName();
		banner.enabled = true;
		zoneTextField.gameObject.SetActive(true);
		eventProgressFlyout.SetActive(false);
		progressMeterObject.SetActive(false);
		
		currentEventTimer = null;
		currentEventTimerTrigger = null;
		eventTimerObject.SetActive(false);
	}

	/// <summary>
	/// Room exit messages leave the label as it is.
	/// </summary>
	void Flyout(Message m)
	{
		//Do we need a particular location string? probably not.
	}
	
	/// <summary>
	/// Sets the text's vertical size, with anchors kept, to its preferred height for the current
	/// text; it changes height, not width.
	/// </summary>
	void UpdateBannerWidth()
	{
		float newWidth = zoneTextField.preferredHeight;
		
		RectTransform textTransform = zoneTextField.GetComponent<RectTransform>();
		textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newWidth);
	}

	private void Update()
	{
		// The mission view and the fade are exclusive: while the mission view is active the fade
		// timers stand still.
		if (eventProgressFlyout.activeInHierarchy)
		{
			// check in here for updates to the timer
			if (World.instance.currentRoom != null)
			{
				EventManager eventManager = World.instance.currentRoom.eventManager;
				if (eventManager != null && eventManager.currentEvent != null)
				{
					if (eventManager.currentEvent.started)
					{
						if (currentEventTimer != null && currentEventTimerTrigger != null)
						{
							// The event has started, and has a timer
							if (!currentEventTimerTrigger.IsFinished)
							{
								// Remaining time is required span minus elapsed time. One hour, 5
								// minutes and 9 seconds shows "01:05:09", and 4 minutes 7 seconds
								// shows "04:07".
								System.TimeSpan remainingTimeSpan = currentEventTimer.RequiredSpan - currentEventTimer.GetElapsedTime();
								string time = string.Empty;
								if (remainingTimeSpan.Hours > 0)
								{
									time = string.Format("{0:00}:{1:00}:{2:00}", remainingTimeSpan.Hours, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
								}
								else
								{
									time = string.Format("{0:00}:{1:00}", remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
								}
								
								eventTimerText.text = time;
							}
							else
							{
								// A finished trigger pins the display at "0:00".
								eventTimerText.text = "0:00";
							}
						}
					}
					else
					{
						// Before the event starts, the countdown is hidden.
						if (eventTimerObject.activeInHierarchy)
						{
							eventTimerObject.SetActive(false);
						}
					}
				}
				else
				{
					// Without a current event the mission view is hidden, which lets the fade
					// branch run from the next frame.
					if (eventProgressFlyout.activeInHierarchy)
					{
						eventProgressFlyout.SetActive(false);
					}
				}
			}
			else
			{
				// Without a current room the mission view is hidden, so the fade branch runs from
				// the next frame.
				if (eventProgressFlyout.activeInHierarchy)
				{
					eventProgressFlyout.SetActive(false);
				}
			}
		}
		else
		{
			// Update the timer for fade out
			m_VisibleTimer = Mathf.Clamp(m_VisibleTimer + Time.deltaTime, 0f, VisibleDuration);
			// Clamping makes the exact equality reachable. With the defaults, the fade begins
			// after 4 seconds, and 1 second into it alpha is Lerp(1, 0, 0.5) = 0.5. It stops once
			// the fade timer reaches FadeOutDuration.
			if (m_VisibleTimer == VisibleDuration &&
			    m_FadeOutTimer != FadeOutDuration)
			{
				m_FadeOutTimer = Mathf.Clamp(m_FadeOutTimer + Time.deltaTime, 0f, FadeOutDuration);
				SetFadeAlpha(Mathf.Lerp(1f, 0f, m_FadeOutTimer / FadeOutDuration));
			}
		}
	}
	
	/// <summary>
	/// Changes only the alpha of the banner image and the zone text, keeping their colours.
	/// </summary>
	private void SetFadeAlpha(float _alpha)
	{
		Image image = banner.GetComponent<Image>();
		Color bannerColor = image.color;
		bannerColor.a = _alpha;
		image.color = bannerColor;
		
		Color textColor = zoneTextField.color;
		textColor.a = _alpha;
		zoneTextField.color = textColor;
	}
	
	/// <summary>
	/// Restarts the visible period at full opacity; called whenever new zone or event content is
	/// shown.
	/// </summary>
	private void ResetFadeOut()
	{
		m_VisibleTimer = 0f;
		m_FadeOutTimer = 0f;
		SetFadeAlpha(1f);
	}
}
