/*
 * Queues messages and shows one modal message popup at a time, built from plain text or from a
 * token string of text and image parts. Callers use DisplayMessage, DisplayLocalizedMessage or
 * DisplayMessageImmediate, which queue a message and try to show it at once. While other windows
 * block it, Update and a callback registered with MainUI retry later. Immediate messages sit in
 * their own queue, are dequeued first and skip the blocking check. Each button handler runs its
 * stored callback, if any, then dismisses, which closes the popup and tries the next queued
 * message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class GenericMessagePopup : UniqueAndPersistent
{
	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it unchanged.
	/// </summary>
	public static GenericMessagePopup instance { get; private set; }
	
	//populated by component
	[SerializeField]private int m_PrioritizedActionPriority;
	/// <summary>
	/// Overlay object; it is activated only when the shown message asks for an overlay.
	/// </summary>
	[SerializeField]private GameObject m_messagePopUpObject;
	/// <summary>
	/// Slots for token messages: the n-th MESSAGE token fills the n-th text and the n-th IMAGE
	/// token fills the n-th image. Plain messages use only the first text slot.
	/// </summary>
	[SerializeField]private Text[] m_messageTexts;
	[SerializeField]private Image[] m_messageImages;
	[SerializeField]private Text m_acceptText;
	[SerializeField]private GameObject m_rejectButtonObject;
	[SerializeField]private Text m_rejectText;
    [SerializeField] private GameObject m_utilityButtonObject;
    [SerializeField] private Text m_utilityText;
	[SerializeField]private Text m_headerText;
	/// <summary>
	/// Panel name reported to the quest service each time a message is dismissed.
	/// </summary>
	[SerializeField]private string m_PanelName = "UI Alert";
	/// <summary>
	/// Indexed by currency category minus one, so the first category after None maps to slot 0.
	/// </summary>
	[SerializeField]private Image[] m_CurrencyImages;
    [SerializeField]private Text m_CurrencyAmountText;
    [SerializeField] private Image m_CurrencyTimesImage;

	/// <summary>
	/// When both the flyin and the canvas group are set, showing plays the open animation and turns
	/// on raycast blocking, and dismissing reverses both.
	/// </summary>
	[SerializeField]private GenericFlyin m_flyinController;
    [SerializeField] private CanvasGroup m_canvasGroup;

	/// <summary>
	/// Callbacks of the message now on screen, copied from it in ShowQueuedMessage.
	/// </summary>
	Action onAcceptSelected;
	Action onRejectSelected;
	Action onUtilitySelected;

	//command queues to be replayed after messages are cleared
	Queue<GenericMessage> m_messageQueue = new Queue<GenericMessage>();
	/// <summary>
	/// Immediate messages; ShowQueuedMessage drains this queue before the normal one, and any entry
	/// here lets a show attempt go ahead even when another window is open.
	/// </summary>
	Queue<GenericMessage> m_messageImmediateQueue = new Queue<GenericMessage>();

    //Local variables
	public bool isDisplayingMessage { get; private set; }
	public bool isMessageQueued { get { return m_messageImmediateQueue.Count > 0 || m_messageQueue.Count > 0; } }
    public int PrioritizedActionPriority { get { return m_PrioritizedActionPriority; } }
    /// <summary>
    /// Becomes true once the callback is registered with MainUI; until then IsAnotherWindowOpen
    /// reports no blocking window.
    /// </summary>
    bool m_SetPrioritizedAction = false;
	
	/// <summary>
	/// Snapshot of one queued message's texts, callbacks and overlay flag.
	/// </summary>
	class GenericMessage
	{
		public string m_messageText;
		public string m_headerText;
		public string m_acceptText;
		public Action acceptCallback;
		public string m_rejectText;
		public Action rejectCallback;
        public string m_utilityText;
        public Action utilityCallback;
		public bool m_hasOverlay;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		if(instance == null)
		{
			instance = this;
			
			if(m_messagePopUpObject == null)
			{
				Debug.LogError("GenericMessagePopup::Awake - Message Pop Up Object is null!");
			}
			else
			{
				m_messagePopUpObject.SetActive( false );

	            // m_SetPrioritizedAction is still false here, so IsAnotherWindowOpen returns false
	            // and any message already queued is shown.
	            if (!IsAnotherWindowOpen() || m_messageImmediateQueue.Count > 0)
	            {
					ShowQueuedMessage();
				}
			}
            
            if (m_flyinController == null)
			{
				Debug.LogError("GenericMessagePopup::Awake - Flyin Controller is null!  Please connect a Generic Flyin Component!");
			}
            
            if(m_canvasGroup != null )
            {
                m_canvasGroup.blocksRaycasts = false;
            }
            else
            {
                Debug.LogError("GenericMessagePopup::Awake - Canvas Group is null!  Please connect a Canvas Group Component!");
            }
            
            // Start with every currency element hidden; None takes the hide branch.
            SetCurrencyImageAndValue( PurchasableItemCategory.None, 0 );
        }
    }
	
	/// <summary>
	/// Registers AttemptToShowMessage with MainUI at most once, on the first Update where MainUI
	/// exists, under this popup's priority.
	/// </summary>
	void SetPrioritizedAction()
	{
        if (!m_SetPrioritizedAction && MainUI.instance)
		{
            m_SetPrioritizedAction = true;
            MainUI.instance.RegisterOnUIClosePrioritizedAction( new MainUI.PrioritizedAction( m_PrioritizedActionPriority, new Action( AttemptToShowMessage ) ) );
		}
    }
	
	/// <summary>
	/// True when any listed state should hold normal messages back: text on display, a conversation
	/// that cannot start, a shown or queued MainUI dialog, a visible newsfeed, a world that is not
	/// ready, or an active VALNEBEX flyout at this priority.
	/// </summary>
	bool IsAnotherWindowOpen()
	{
		if(!m_SetPrioritizedAction)
        {
			return false;
		}
		
		return  VALNEBEXText.instance.isDisplayingText ||
				!World.instance.conversation.canStartConversation ||
				MainUI.instance.IsDialogShowingXUP ||
				MainUI.instance.IsDialogQueuedXUP ||
				NewsfeedWindow.instance.IsVisible ||
                !World.instance.isReady ||
				VALNEBEXManager.instance.IsVALNEBEXFlyoutActive( m_PrioritizedActionPriority );//If this is going to be above VALNEBEX, you must not be able to open VALNEBEX

	}
	
	/// <summary>
	/// Callback given to MainUI; shows the next message only if nothing blocks it.
	/// </summary>
	void AttemptToShowMessage()
	{
		if( !IsAnotherWindowOpen() )
		{
			if(m_messageQueue.Count > 0 || m_messageImmediateQueue.Count > 0)
			{
				ShowQueuedMessage();
            }
        }
    }

    /// <summary>
    /// Shows the icon for the category along with the amount and the times sign, or hides them all.
    /// Example: category value 2 with at least two images activates m_CurrencyImages[1] and sets
    /// the amount text to the number. Other icons keep their current state. None, or a category
    /// past the array, hides every icon and clears the amount text.
    /// </summary>
    public void SetCurrencyImageAndValue(PurchasableItemCategory category, int currencyValue)
    {
        if ((int)category - 1 < m_CurrencyImages.Length && category != PurchasableItemCategory.None)
        {
            m_CurrencyImages[(int)category - 1].gameObject.SetActive(true);

            if (m_CurrencyAmountText)
            {
                m_CurrencyAmountText.text = string.Format("{0}", currencyValue.ToString());
                m_CurrencyAmountText.gameObject.SetActive(true);
            }

            if (m_CurrencyTimesImage)
            {
                m_CurrencyTimesImage.gameObject.SetActive(true);
            }
        }
        else
        {

            foreach ( Image image in m_CurrencyImages )
            {
                image.gameObject.SetActive(false);
            }

            if ( m_CurrencyAmountText )
            {
                m_CurrencyAmountText.gameObject.SetActive(false);
                m_CurrencyAmountText.text = string.Empty;
            }

            if ( m_CurrencyTimesImage )
            {
                m_CurrencyTimesImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True while the amount text object is active, that is, after a currency was set and before it
    /// was cleared.
    /// </summary>
    public bool IsPopupCurrencySet
    {
        get
        {
            return (m_CurrencyAmountText).gameObject.activeSelf;
        }
    }

	/// <summary>
	/// Only adds to a queue; nothing shows until ShowQueuedMessage runs from a Display call,
	/// Update, Awake, a dismiss or the MainUI callback. Null or empty message text is logged and
	/// dropped. Callbacks are combined onto the new message's null delegates, so a null argument
	/// leaves them null.
	/// </summary>
	public void QueueMessage( string messageText, string acceptText = null, Action acceptCallback = null, string headerText = "", string rejectText = "", Action rejectCallback = null, string utilityText = "", Action utilityCallback = null, bool _hasOverlay = true, bool _isImmediate = false)
	{
		if(string.IsNullOrEmpty(messageText))
		{
			if (string.IsNullOrEmpty(messageText))
			{
				Debug.LogError("GenericMessagePopup::DisplayMessage - messageText is null or empty!");
			}

			return;
		}

		GenericMessage queuedMessage = new GenericMessage();
		queuedMessage.m_messageText = messageText;
		queuedMessage.m_headerText = headerText;
		queuedMessage.m_acceptText = acceptText;
		queuedMessage.acceptCallback += acceptCallback;
		queuedMessage.m_rejectText = rejectText;
		queuedMessage.rejectCallback += rejectCallback;
        queuedMessage.m_utilityText = utilityText;
        queuedMessage.utilityCallback += utilityCallback;
		queuedMessage.m_hasOverlay = _hasOverlay;

		if(_isImmediate)
		{
			m_messageImmediateQueue.Enqueue( queuedMessage );
        }
        else
        {
            m_messageQueue.Enqueue( queuedMessage );
        }
    }

	/// <summary>
	/// Returns null or empty input unchanged instead of passing it to the localizer.
	/// </summary>
	string Localize( string messageText )
	{  // fix for null strings cause exceptioin to throw
		if( string.IsNullOrEmpty(messageText) )
		{
			return messageText;
		}

		return Localizer.GetLocalizedString ( messageText );
	}

    /// <summary>
    /// Always marks the message as immediate. It goes ahead of queued normal messages and shows
    /// even while another window is open, or as soon as the current popup is dismissed.
    /// </summary>
    public void DisplayMessageImmediate(bool _localized = false, string messageText = null, string acceptText = null, Action acceptCallback = null, string headerText = "", string rejectText = "", Action rejectCallback = null, string utilityText = "", Action utilityCallback = null, bool _hasOverlay = true)
    {
        if(!_localized)
        {
            DisplayMessage(messageText, acceptText, acceptCallback, headerText, rejectText, rejectCallback, utilityText, utilityCallback, _hasOverlay, true);
        }
        else
        {
            DisplayLocalizedMessage(messageText, acceptText, acceptCallback, headerText, rejectText, rejectCallback, utilityText, utilityCallback, _hasOverlay, true);
        }
    }

	/// <summary>
	/// Localizes every text before queuing; callbacks are passed through unchanged.
	/// </summary>
	public void DisplayLocalizedMessage( string messageText, string acceptText = null, Action acceptCallback = null, string headerText = "", string rejectText = "", Action rejectCallback = null, string utilityText = "", Action utilityCallback = null, bool _hasOverlay = true, bool _isImmediate = false )
	{
		messageText = Localize(messageText);
		acceptText = Localize(acceptText);
		headerText = Localize(headerText);
		rejectText = Localize(rejectText);
		utilityText = Localize(utilityText);

		QueueMessage( messageText, acceptText, acceptCallback, headerText, rejectText, rejectCallback, utilityText, utilityCallback, _hasOverlay, _isImmediate );
		
		// An immediate message in the queue bypasses the blocking-window check; ShowQueuedMessage
		// still returns early while a popup is on screen.
		if(!IsAnotherWindowOpen() || m_messageImmediateQueue.Count > 0)
		{
			ShowQueuedMessage();
		}
	}
	
	public void DisplayMessage( string messageText, string acceptText = null, Action acceptCallback = null, string headerText = "", string rejectText = "", Action rejectCallback = null, string utilityText = "", Action utilityCallback = null, bool _hasOverlay = true, bool _isImmediate = false )
	{
		QueueMessage( messageText, acceptText, acceptCallback, headerText, rejectText, rejectCallback, utilityText, utilityCallback, _hasOverlay, _isImmediate );
		
		if(!IsAnotherWindowOpen() || m_messageImmediateQueue.Count > 0)
		{
			ShowQueuedMessage();
		}
	}
	
	/// <summary>
	/// Polls for normal queued messages whenever nothing is showing, and registers the MainUI
	/// callback once MainUI exists.
	/// </summary>
	void Update()
	{
		if( !isDisplayingMessage )
		{
			if(m_messageQueue.Count > 0)
			{
				if(!IsAnotherWindowOpen() || m_messageImmediateQueue.Count > 0)
				{
					ShowQueuedMessage();
				}
			}
		}
		
		SetPrioritizedAction();
	}

	/// <summary>
	/// Dequeues one message, immediate first, and builds the popup from it, returning early while a
	/// popup is showing. The fly-up sound plays before the queue check, so it also plays when both
	/// queues are empty.
	/// </summary>
	void ShowQueuedMessage()
    {
		if( isDisplayingMessage )
        {
            return;
        }

        SoundPlayer.instance.PlaySound( "window_fly_up", 1.0f, 1.0f, false);

        if (m_messageQueue.Count > 0 || m_messageImmediateQueue.Count > 0)
		{
            onAcceptSelected = null;
			onRejectSelected = null;
            
			var queuedMessage = m_messageImmediateQueue.Count > 0 ? m_messageImmediateQueue.Dequeue() : m_messageQueue.Dequeue();

			// Missing accept text falls back to the localized OK string; if the localizer returns
			// the key itself, the literal Ok is used.
			if (string.IsNullOrEmpty(queuedMessage.m_acceptText))
			{
				queuedMessage.m_acceptText = Localizer.GetLocalizedString("$generic_popup_ok");
				if (queuedMessage.m_acceptText == "$generic_popup_ok")
				{
					// Yet the be Localized, force ok message...
					Debug.LogWarning("[GenericMessagePopup::ShowQueuedMessage] - Failed to find generic_popup_ok string, defaulting to 'Ok'");
					queuedMessage.m_acceptText = "Ok";
				}
			}

			// Text with percent signs is read as alternating type and value tokens. Example:
			// MESSAGE%key_a%IMAGE%icon_b gives four tokens. key_a is localized into the first text
			// slot and icon_b loads into the first image slot.
			char[] seperators = { '%' };
			string[] messageTokens = queuedMessage.m_messageText.Split(seperators);

			//Disable All
			for (var i = 0; i < m_messageTexts.Length; i++)
			{
				m_messageTexts[i].gameObject.SetActive(false);
				m_messageImages[i].gameObject.SetActive(false);
			}
			
			if (messageTokens.Length > 1)
			{
				var messageIndex = (byte)0;
				var imageIndex = (byte)0;

				// Steps two tokens at a time, so each even index holds a type and the next one its
				// value; text and image slots are counted separately.
				for (int i = 0; i < messageTokens.Length; i += 2)
				{
					if (messageTokens[i] == "MESSAGE")
					{
						if (i + 1 < messageTokens.Length && messageTokens[i + 1] != null)
						{
							var displayText = Localizer.GetLocalizedString(messageTokens[i + 1]);
							displayText = MainUI.FindReplaceSpecialTags(displayText);
							m_messageTexts[messageIndex].text = displayText;
							m_messageTexts[messageIndex].gameObject.SetActive(true);
							messageIndex++;
						}
						else
						{
							Debug.LogError(string.Format("[GenericMessagePopup::ShowQueuedMessage] - ERROR: MESSAGE argument not set for {0} {1}", messageTokens[i], i));
						}
					}
					else if (messageTokens[i] == "IMAGE")
					{
						if (i + 1 < messageTokens.Length && messageTokens[i + 1] != null)
						{
							// Copy the slot index before the async load, because imageIndex keeps
							// advancing before the callback runs.
							int currentIndex = imageIndex;
							string imageName = messageTokens[i + 1];

							AssetManager.GetObjectAsync<TutorialImageIcons>("TutorialImageIconsAsset", (icons) =>
							{
								Sprite icon = icons.GetIcon(imageName);
								m_messageImages[currentIndex].sprite = icon;
								// A name with no icon makes the image fully transparent instead of
								// drawing it with no sprite.
								m_messageImages[currentIndex].color = icon == null ? Color.clear : Color.white;
							});

							m_messageImages[imageIndex].gameObject.SetActive(true);
							imageIndex++;
						}
						else
						{
							Debug.LogError(string.Format("[GenericMessagePopup::ShowQueuedMessage] - ERROR: IMAGE argument not set for {0} {1}", messageTokens[i], i));
						}
					}
					else
					{
						Debug.LogError("[GenericMessagePopup::ShowQueuedMessage] - ERROR: argument not set correctly.  Use IMAGE or MESSAGE " + messageTokens[i]);
					}
				}
			}
			else
			{
				// No separator gives a single token, so the raw text is shown without
				// localization.
				m_messageTexts[0].text = queuedMessage.m_messageText;
				m_messageTexts[0].gameObject.SetActive(true);
			}

			m_acceptText.text = queuedMessage.m_acceptText;
			onAcceptSelected = queuedMessage.acceptCallback;
			
			// Reject and utility buttons appear only when their text is non-empty; a callback
			// without text is never wired.
			if(!string.IsNullOrEmpty(queuedMessage.m_rejectText))
			{
				m_rejectButtonObject.SetActive(true);
				m_rejectText.text = queuedMessage.m_rejectText;
				onRejectSelected = queuedMessage.rejectCallback;
			}
			else
			{
				m_rejectButtonObject.SetActive(false);
			}

            if (!string.IsNullOrEmpty(queuedMessage.m_utilityText))
            {
                m_utilityButtonObject.SetActive(true);
                m_utilityText.text = queuedMessage.m_utilityText;
                onUtilitySelected = queuedMessage.utilityCallback;
            }
            else
            {
                m_utilityButtonObject.SetActive(false);
            }

            if ( !string.IsNullOrEmpty(queuedMessage.m_headerText))
            {
                m_headerText.gameObject.SetActive(true);
                m_headerText.text = queuedMessage.m_headerText;
            }
            else
            {
                m_headerText.gameObject.SetActive(false);
            }
			
			// The overlay follows the message's flag.
			if(m_messagePopUpObject != null)
			{
				m_messagePopUpObject.SetActive( queuedMessage.m_hasOverlay );
			}
			
			if( m_flyinController == null || m_canvasGroup == null )
			{
				m_messagePopUpObject.SetActive(queuedMessage.m_hasOverlay);
			}
			else
			{
				if( m_flyinController != null )
				{
					m_flyinController.PlayOpen();
				}
				
				if( m_canvasGroup != null )
				{
					m_canvasGroup.blocksRaycasts = true;
				}
			}

			// Makes further ShowQueuedMessage calls return early until DismissMessage clears it.
			isDisplayingMessage = true;

			// Closes the VALNEBEX panel so it is not left open under the popup.
			MessageCenter.PushMessage("Close VALNEBEX Panel");
		}
	}

	/// <summary>
	/// The callback runs while isDisplayingMessage is still true, so a message it displays is only
	/// queued and is shown by the dismiss that follows.
	/// </summary>
	public void OnAcceptSelected()
	{
		SoundPlayer.instance.PlaySound( "menu_button_forward", 1.0f, 1.0f, false);
		if(onAcceptSelected != null)
		{
			onAcceptSelected();
		}
		
		DismissMessage();
	}

	public void OnRejectSelected()
	{
		SoundPlayer.instance.PlaySound( "menu_button_back", 1.0f, 1.0f, false);
		if(onRejectSelected != null)
		{
			onRejectSelected();
		}
		
		DismissMessage();
    }

    public void OnUtilitySelected()
    {
        SoundPlayer.instance.PlaySound("menu_button_forward", 1.0f, 1.0f, false);
        if (onUtilitySelected != null)
        {
            onUtilitySelected();
        }

        DismissMessage();
    }

	/// <summary>
	/// Closes the popup without running any stored callback.
	/// </summary>
	public void DismissWithoutCallbacks()
	{
		SoundPlayer.instance.PlaySound( "menu_button_back", 1.0f, 1.0f, false);
		DismissMessage();
	}
	
	/// <summary>
	/// Hides the overlay, plays the close animation, clears the display flag, then tries the next
	/// message. The layering message is pushed only when the normal queue is empty. The quest
	/// service gets its UI Close event after the next message, if any, has been shown.
	/// </summary>
	void DismissMessage()
	{
		SoundPlayer.instance.PlaySound( "window_fly_down", 1.0f, 1.0f, false);

		if(m_messagePopUpObject != null)
		{
			m_messagePopUpObject.SetActive( false );
		}
		
		if( m_flyinController == null || m_canvasGroup == null )
		{
			m_messagePopUpObject.SetActive(false);
		}
		else
		{
			if( m_flyinController != null )
			{
				m_flyinController.PlayClose();
			}
			
			if( m_canvasGroup != null )
			{
				m_canvasGroup.blocksRaycasts = false;
			}
		}
		
		isDisplayingMessage = false;

        if (m_messageQueue.Count == 0)
        {
            MessageCenter.PushMessage("Update Window Layering");
        }

		if(!IsAnotherWindowOpen() || m_messageImmediateQueue.Count > 0)
		{
			ShowQueuedMessage();
		}
		
		//send message to quest service
		elveNex.QuestMessage.SendBasicQuestMessage("UI Close", m_PanelName, false);
	}
}
