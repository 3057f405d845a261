/*
 * Runs a tappable action node that shows a description, energy and money costs and a progress
 * fill. The first tap expands the node through the animator's "expand" flag; taps while expanded
 * play a sound and invoke the actions added through RegisterForTap. Initialize registers for
 * conversation and text-display events, which fade the node out and back in, and OnDestroy
 * deregisters them along with the "Hide_All_Action_Points" listener added in Awake. That message
 * hides the node for good by locking SetTransparent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIActionPoint : MonoBehaviour {
	public bool expanded;

	public Text description;
	public Text energyCost;
	public Text moneyCost;
	public GameObject moneyIcon;
	public GameObject energyIcon;
	public Image progressBar;
	public Image actionPointIcon;
    
	System.Action onExpandedTap;

	Animator		myAnimator;
	CanvasGroup 	myCanvasGroup;

	/// <summary>
	/// Fill units per second; with a fill of 0 to 1, a full bar takes about a third of a second.
	/// </summary>
	const float kProgressPerSecond = 3;

    public AudioClip expandSound;
    public AudioClip tapSound;

	float currentProgressDisplay;
    bool isPressed;
    bool isQuestFinished;
    Color startingColor;

    public Color actionPointIconSplashColor = new Color(1.0f, 0.8980392f, 0.4862745f,1.0f);

    /// <summary>
    /// Index 0 is shown while released and index 1 while pressed.
    /// </summary>
    public GameObject[] tapButtons = new GameObject[2];

    public System.Action onFinishAnimating;
    /// <summary>
    /// Icon y position: index 0 while released, index 1 while pressed.
    /// </summary>
    public float[] tapIconPosition = new float[2];

	public bool Expanded
	{
		get { return expanded; }
		set
		{
			expanded = value;
			// The animator is only updated while active; OnEnable reassigns the property to push
			// the stored value once the node is active again.
			if ( gameObject.activeInHierarchy )
			{
				myAnimator.SetBool("expand", expanded );
			}
		}
	}

	public bool SetTransparent
	{
		set
		{
			// Once the quest is finished further changes are ignored, so the node stays hidden.
			if (myCanvasGroup && !isQuestFinished)
			{
				myCanvasGroup.alpha = value ? 0f : 1f;
				myCanvasGroup.blocksRaycasts = !value;
			}
		}
	}

	void ShowButtonAfterText()
	{
		SetTransparent = false;
	}

	void ShowButtonAfterDialog( CharacterConversation conversation, bool restarted )
	{
		SetTransparent = false;
	}

	void HideButtonDuringText()
	{
		SetTransparent = true;
	}

	void HideButtonDuringDialog(DialogConversation conversation, CharacterBase speaker, string questName, string questDuration)
	{
        SetTransparent = true;
	}

    void HideActionEndOfQuest(Message m)
    {
        // The hide is applied before the lock is set, so this call still takes effect.
        SetTransparent = true;
        isQuestFinished = true;
    }

	// Use this for initialization
	void Awake () 
	{
		myAnimator = GetComponent<Animator>();
		myCanvasGroup = GetComponent<CanvasGroup>();

        // Kept so Initialize can restore the energy icon after TransformEnergyAppleColor turns it
        // white.
        startingColor = energyIcon.GetComponent<Image>().color;


        MessageCenter.AddListener("Hide_All_Action_Points", HideActionEndOfQuest);

        // Starts the icon in the released position, keeping this node's x.
        Vector3 position = GetComponent<RectTransform>().anchoredPosition;
        position.y = tapIconPosition[0];

        actionPointIcon.GetComponent<RectTransform>().anchoredPosition = position;

        isQuestFinished = false;
    }

    void OnDestroy()
    {
        World.instance.conversation.DeregisterForConversationBegin(HideButtonDuringDialog);
        World.instance.conversation.DeregisterForConversationEnd(ShowButtonAfterDialog);

        VALNEBEXText.instance.DeregisterForOnTextDisplayBegin(HideButtonDuringText);
        VALNEBEXText.instance.DeregisterForOnTextDisplayEnd(ShowButtonAfterText);

        MessageCenter.RemoveListener("Hide_All_Action_Points", HideActionEndOfQuest);


    }

	void OnEnable()
	{
		Expanded = Expanded;
	}

	public void ShrinkNode()
	{
		Expanded = false;
	}

	public void Initialize(string description, int energyCost, int moneyCost)
	{
		// These registrations are undone in OnDestroy.
		World.instance.conversation.RegisterForConversationBegin(HideButtonDuringDialog);
		World.instance.conversation.RegisterForConversationEnd(ShowButtonAfterDialog);

        VALNEBEXText.instance.RegisterForOnTextDisplayBegin(HideButtonDuringText);
        VALNEBEXText.instance.RegisterForOnTextDisplayEnd(ShowButtonAfterText);

		// Sets the field directly, so the animator is not touched here.
		expanded = false;

		this.description.text = description;
		this.energyCost.text = energyCost.ToString();
		this.moneyCost.text = moneyCost.ToString();

		moneyIcon.SetActive( moneyCost > 0 );
		energyIcon.SetActive( energyCost > 0 );

        energyIcon.GetComponent<Image>().color = startingColor;

		// when you initialize, we reset
		currentProgressDisplay = 0;
        // Clears any finish callback left from an earlier use.
        onFinishAnimating = null;


    }

	public void DeactivateMoneyIcon()
	{
		moneyIcon.SetActive( false );
	}

	public void SetProgress( float progress )
	{
		// Restarts the fill animation from the value shown now.
		StopCoroutine("TickProgress");
		StartCoroutine("TickProgress",progress);
	}

	public IEnumerator TickProgress( float targetProg )
	{
        // Only rising targets animate: from 0.2 to 0.5 at 0.02 s per frame the fill gains 0.06 a
        // frame for five frames, while a lower target skips the loop and snaps down below.
        while (currentProgressDisplay < targetProg)
        {
            float newProg = Time.deltaTime * kProgressPerSecond + currentProgressDisplay;
            newProg = Mathf.Min( newProg, targetProg);

            SetProgressImmediate(newProg);

            yield return null;

        }

        // Runs before the final snap, even when no animation took place.
        if (onFinishAnimating != null)
        {
            onFinishAnimating();
        }

        SetProgressImmediate(targetProg);
		
	}



	public void SetProgressImmediate( float newProg )
	{
		progressBar.fillAmount = newProg;
		currentProgressDisplay = newProg;
	}

	public void SetEnergyRequired( int energy )
	{
        energyCost.SetTextAndMakeDirty(energy.ToString() );
	}

    public void NodeClickRelease()
    {

        isPressed = false;
        tapButtons[0].SetActive(!isPressed);
        tapButtons[1].SetActive(isPressed);

        Vector3 position = GetComponent<RectTransform>().anchoredPosition;
        position.y = tapIconPosition[0];

        actionPointIcon.GetComponent<RectTransform>().anchoredPosition = position;
    }

    public void NodeClick()
    {
        isPressed = true;
        tapButtons[0].SetActive(!isPressed );
        tapButtons[1].SetActive(isPressed );

		Vector3 position = GetComponent<RectTransform>().anchoredPosition;

        position.y = tapIconPosition[1];
        actionPointIcon.GetComponent<RectTransform>().anchoredPosition = position;
        // The sounds play only when both an audio source and the clip exist.
        if (!expanded)
        {
            if (audio && expandSound)
            {
                audio.PlayOneShot(expandSound);
            }
            Expanded = true;
        }
        else if (onExpandedTap != null)
        {

            if (audio && tapSound)
            {
                audio.PlayOneShot(tapSound);
            }
            onExpandedTap();
        }
    }

    public void TransformEnergyAppleColor()
    {
        energyIcon.GetComponent<Image>().color = Color.white;
    }


	/// <summary>
	/// Forwards the press to the main UI's scroll panel when one exists.
	/// </summary>
	public void OnPointerDown()
	{
		if ( MainUI.instance )
		{
			MainUI.instance.OnScrollPanelStartTap();
		}
	}

	public void OnPointerUp()
	{
		if ( MainUI.instance )
		{
			MainUI.instance.OnScrollPanelEndTap();
		}
	}

	public void RegisterForTap( System.Action tapAction )
	{
		// Actions accumulate across calls; Initialize does not clear them.
		onExpandedTap += tapAction;
	}
}
