/*
 * Shows a fly-in announcing a newsfeed update from an NPC, then opens NewsfeedWindow for it.
 * ShowNewsfeedIndicator stores the NewsfeedData, fills in the title, body and portrait, opens the
 * fly-in and restarts an auto-answer timer that calls OnProgressIndicatorClicked. Dismissing only
 * closes the fly-in. When the close animation ends, OnFlyoutClosed clears isDisplaying and
 * QueueInitNewsfeedWindow opens the window if nothing else is on screen. If another window blocks
 * it, the data stays pending and the retry comes from the MainUI prioritized close action
 * registered in Start.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

public class NewsfeedFlyout : MonoBehaviour
{
    #region Constant Variables
    private const int kAutoAnswerDelay = 3;
    private const string kAutoAnswerTriggerID = "NewsfeedAutoAnswerTrigger";
    #endregion

    #region Variables (serialized)
    [SerializeField]
    private GenericFlyin m_flyinController;
    [SerializeField]
    private RawImage m_friendIcon;
    [SerializeField]
    private Text m_textTitle;
    [SerializeField]
    private Text m_textBody;
    [SerializeField]
    private GameObject m_acceptButton;
    #endregion

    #region Variables (const)
    /// <summary>
    /// Priority of the close action registered with MainUI, and the value passed to
    /// VALNEBEXManager.IsVALNEBEXFlyoutActive.
    /// </summary>
    [SerializeField]
    private int m_PrioritizedActionPriority = 2;
    #endregion

    /// <summary>
    /// Pending newsfeed: set by ShowNewsfeedIndicator and cleared once the window opens or on
    /// reset, so a stored item opens the window at most once.
    /// </summary>
    private NewsfeedData newsfeedData = null;

    #region Accessors
    public int PrioritizedActionPriority { get { return m_PrioritizedActionPriority; } }
    /// <summary>
    /// Stays true until the fly-in's close animation has finished, not just until dismissal, which
    /// holds the window back until then.
    /// </summary>
    public bool isDisplaying { get; private set; }
    #endregion

    private void Awake()
    {
        if (m_textTitle == null)
        {
            Debug.LogError("NewFriendFlyout::Awake - Text is null!");
        }

        if (m_acceptButton == null)
        {
            Debug.LogError("NewFriendFlyout::Awake - Accept Button is null!");
        }

        //Set this flag to false
        isDisplaying = false;

        // OnFlyoutClosed turns a finished close animation into an attempt to open the newsfeed
        // window; OnDestroy removes this hook.
        m_flyinController.RegisterForOnPlayCloseFinished(OnFlyoutClosed);

        newsfeedData = null;
    }

    private void Start()
    {
        MainUI.instance.RegisterOnUIClosePrioritizedAction(
            new MainUI.PrioritizedAction(
                m_PrioritizedActionPriority,
                OnCertainMenuClosed
            )
        );
    }

    void OnDestroy()
    {
        m_flyinController.DeregisterForOnPlayCloseFinished(OnFlyoutClosed);
    }

    private void OnFlyoutClosed()
    {
        isDisplaying = false;
        QueueInitNewsfeedWindow();
    }
    #region Public API
    public void OnResetToStart()
    {
        m_flyinController.PlayClose();
        newsfeedData = null;
    }

    /// <summary>
    /// Displays the newsfeed indicator
    /// </summary>
    /// <param name="_data">Newsfeed that will be shown</param>
    public void ShowNewsfeedIndicator(NewsfeedData _data)
    {
        if(_data == null) {
            return;
        }

        isDisplaying = true;

        newsfeedData = _data;

        m_textTitle.text = MainUI.GetLocalizedNPCName(newsfeedData.m_SourceID);
        m_textBody.text = Localizer.GetLocalizedString("$valnebex_newsfeed_update");
        string baseName = "portrait_";
        // Both casings are derived after special tags are replaced. The uppercase portrait name is
        // used when the icon database lists it, otherwise the lowercase one; e.g. a source "Mia"
        // picks "portrait_MIA" if listed, else "portrait_mia".
        string portraitNameLower = MainUI.FindReplaceSpecialTags(newsfeedData.m_SourceID).ToLower();
        string portraitNameUpper = MainUI.FindReplaceSpecialTags(newsfeedData.m_SourceID).ToUpper();
        string iconName = string.Empty;
        EntityDatabase entityDB = AssetManager.GetDatabase<IconTexture>();
        if (ListUtils.Contains<string>(entityDB.entityList, (baseName + portraitNameUpper)))
        {
            iconName = baseName + portraitNameUpper;
        }
        else
        {
            iconName = baseName + portraitNameLower;
        }
            
        // Asynchronous load that falls back to NewFriendFlyout.kDefaultIcon when the chosen
        // portrait is missing.
        AssetManager.GetObjectAsync<IconTexture>(iconName, (IconTexture _icon) => {
            if(_icon != null){
                m_friendIcon.texture = _icon.icon;
            }else{
                AssetManager.GetObjectAsync<IconTexture>(NewFriendFlyout.kDefaultIcon, (IconTexture _defaultIcon) => {
                    if(_defaultIcon != null){
                        m_friendIcon.texture = _defaultIcon.icon;
                    }
                });
            }
        });

        m_flyinController.PlayOpen();

        if (audio)
        {
            audio.Play();
        }

        //Start a timer that will auto answer
        if (TriggerSystem.instance.FindTrigger(kAutoAnswerTriggerID) != null)
        {
            TriggerSystem.instance.Remove(kAutoAnswerTriggerID);
        }
        TriggerSystem.instance.RegisterTrigger(kAutoAnswerTriggerID,
            () =>
            {
                OnProgressIndicatorClicked();
            },
            new TimedCondition(kAutoAnswerDelay),
            false
        );
    }

    public void OnAcceptClicked()
    {
        if (newsfeedData == null)
        {
            return;
        }

        DismissNewsfeedIndicator();

        //Send the message to attempt to show the AddFriend window
        VALNEBEXManager.instance.OnAcceptedNewsfeed();
    }

    /// <summary>
    /// Closes the fly-in without notifying VALNEBEXManager; the data stays pending, so the window
    /// can still open once the close animation ends.
    /// </summary>
    public void OnNewFriendIndicatorClicked()
    {
        if (newsfeedData == null)
        {
            return;
        }

        DismissNewsfeedIndicator();
    }

    /// <summary>
    /// Leaves newsfeedData and isDisplaying untouched; OnFlyoutClosed handles them after the close
    /// finishes.
    /// </summary>
    public void DismissNewsfeedIndicator()
    {
        if (TriggerSystem.instance.FindTrigger(kAutoAnswerTriggerID) != null)
        {
            TriggerSystem.instance.Remove(kAutoAnswerTriggerID);
        }
        m_flyinController.PlayClose();
    }

    public void OnProgressIndicatorClicked()
    {
        if (newsfeedData == null)
        {
            return;
        }

        DismissNewsfeedIndicator();

        //Send the message to attempt to show the Introduction window
        VALNEBEXManager.instance.OnAcceptedNewsfeed();
    }
    #endregion

    private bool IsAnotherWindowOpen()
    {
        // Any one of these blocks the window: running text, a conversation that cannot start, a
        // queued or showing XUP dialog, a message popup, a full-screen panel, or another VALNEBEX
        // flyout at this priority.
        bool _isDialogWindowActive = VALNEBEXText.instance.isDisplayingText ||
                                     !World.instance.conversation.canStartConversation ||
                                     MainUI.instance.IsDialogQueuedXUP ||
                                     MainUI.instance.IsDialogShowingXUP ||
                                     GenericMessagePopup.instance.isDisplayingMessage ||
                                     MainUI.instance.IsAFullScreenPanelActive ||
                                     VALNEBEXManager.instance.IsVALNEBEXFlyoutActive(m_PrioritizedActionPriority);

        return _isDialogWindowActive;
    }

    private void QueueInitNewsfeedWindow()
    {
        // All four conditions must hold; clearing newsfeedData right after starting the enter
        // animation stops later calls from opening it again.
        if(isActiveAndEnabled && !IsAnotherWindowOpen() && newsfeedData != null && !isDisplaying) { //If newsfeed not null, show
            NewsfeedWindow.instance.StartEnterAnimation();
            newsfeedData = null;
        }
    }

    /// <summary>
    /// Retry path for when a menu closes after an earlier attempt was blocked.
    /// </summary>
    private void OnCertainMenuClosed()
    {
        QueueInitNewsfeedWindow();
    }

    private IEnumerator AttemptToInitNewsFeedWindow()
    {
        // Runs the same checks as QueueInitNewsfeedWindow after the frame has rendered, but
        // without the isActiveAndEnabled test.
        yield return new WaitForEndOfFrame();


        if (!IsAnotherWindowOpen() && newsfeedData != null && !isDisplaying) { //If newsfeed not null, show
            NewsfeedWindow.instance.StartEnterAnimation();
            newsfeedData = null;

        }

    }
}
