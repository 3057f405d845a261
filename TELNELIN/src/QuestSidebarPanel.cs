using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using TELNELIN;
using elveNex;


/// <summary>
/// This class controls the quest side bar UI.
/// </summary>
public class QuestSidebarPanel : MonoBehaviour 
{
	public const int kMaxQuestBubbles = 3; // Maximum displaying quest bubbles

	[SerializeField]
	private int						m_maxBubblesOnScreen;	// Display how many bubbles on the screen.
	[SerializeField]
	private Transform				m_questPanel;			// Panel that holds the quest bubbles
	[SerializeField]
	private GameObject				m_questBubblePrefab;	// Quest bubble prefab reference used to insantiate new quest bubbles
	[DBValue(typeof(AudioClipAsset))]
	[SerializeField]
	private string					m_questAddedSFX;		// Sound to play when a new quest bubble is added
	/// <summary>
	/// m_PlannerQuestPanel is called without a null check in QuestResumed, QuestComplete, TaskBegan
	/// and OnQuestSelected, so it must be assigned for those paths to run.
	/// </summary>
	[SerializeField]
	private QuestPanel				m_PlannerQuestPanel;	// The quest panel in the Planner

	/// <summary>
	/// Order matters: OnQuestSelected and the full-screen flags use positions in this list, and
	/// m_displayingBubbleIndexes holds indexes into it.
	/// </summary>
	private List<QuestSidebarBubble>m_questSBubbles = new List<QuestSidebarBubble>(); // List of quests, currently only shows (Active) quests
	/// <summary>
	/// Holds m_maxBubblesOnScreen consecutive list indexes when the list is longer than the panel.
	/// For example, with 3 on screen and the window at 2..4, it holds {2,3,4}.
	/// </summary>
	private int[]					m_displayingBubbleIndexes; // The indexes of quest bubbles that are currently displaying when there are more quest bubbles than maxBubblesOnScreen.
	/// <summary>
	/// Bit i is set when the bubble at slot i of m_displayingBubbleIndexes was toggled on before a
	/// full-screen panel opened. For example, slots 0 and 2 give the value 5.
	/// </summary>
	private int						m_DisplayingBubbleFlags; // Store whether the quest bubbles are displaying on fullscreen panel open.

	void Start()
	{
		if(m_questPanel == null) {
			Debug.LogError("QuestSidebarPanel::Awake - Quest Panel is not assigned!");
		}
		if(m_questBubblePrefab == null) {
			Debug.LogError("QuestSidebarPanel::Awake - Quest Bubble Prefab is not assigned!");
		}
		if(m_maxBubblesOnScreen <= 0) {
			Debug.LogError("QuestSidebarPanel::Awake - Max Bubbles On Screen is either negative or equal to zero!");
		}

		// Initialise the list of indexes
		m_displayingBubbleIndexes = new int[(m_maxBubblesOnScreen > 0) ? m_maxBubblesOnScreen : 0];
	}

	private void OnEnable()
	{
		AddListeners();
	}

	private void OnDisable()
	{
		RemoveListeners();
	}

	private void AddListeners()
	{
		MessageCenter.AddListener("Quest Began", QuestBegan);
		MessageCenter.AddListener("Descendants_UpdateQuest", QuestCancelled);
		MessageCenter.AddListener("Quest Resumed", QuestResumed);
		MessageCenter.AddListener("Quest Complete", QuestComplete);

		MessageCenter.AddListener("Task Began", TaskBegan);
		MessageCenter.AddListener("Task Complete", TaskComplete);

		MessageCenter.AddListener("Close Quest Task Bubbles",	OnFullScreenPanelOpen);
		MessageCenter.AddListener("Open Quest Task Bubbles",	OnFullScreenPanelClose);
		MessageCenter.AddListener("Close All Other Quest Sidebar Bubbles", CloseAllOtherQuestBubbles);

		// Conversation and text-display begin hide the toggled bubbles, and end or cancel bring
		// them back. All three paths feed the same flag word.
		World.instance.conversation.RegisterForConversationBegin(OnConversationBegin);
		VALNEBEXText.instance.RegisterForOnTextDisplayBegin(OnVALNEBEXTextBegin);
		World.instance.conversation.RegisterForConversationEnd(OnConversationEnd);
		World.instance.conversation.RegisterForConversationCancelled(OnConversationCancelled);
		VALNEBEXText.instance.RegisterForOnTextDisplayEnd(OnVALNEBEXTextEnd);
	}

	private void RemoveListeners()
	{
		MessageCenter.RemoveListener("Quest Began", QuestBegan);
		MessageCenter.RemoveListener("Descendants_UpdateQuest", QuestCancelled);
		MessageCenter.RemoveListener("Quest Resumed", QuestResumed);
		MessageCenter.RemoveListener("Quest Complete", QuestComplete);

		MessageCenter.RemoveListener("Task Began", TaskBegan);
		MessageCenter.RemoveListener("Task Complete", TaskComplete);

		MessageCenter.RemoveListener("Close Quest Task Bubbles",	OnFullScreenPanelOpen);
		MessageCenter.RemoveListener("Open Quest Task Bubbles",		OnFullScreenPanelClose);
		MessageCenter.RemoveListener("Close All Other Quest Sidebar Bubbles", CloseAllOtherQuestBubbles);

		World.instance.conversation.DeregisterForConversationBegin(OnConversationBegin);
		VALNEBEXText.instance.DeregisterForOnTextDisplayBegin(OnVALNEBEXTextBegin);
		World.instance.conversation.DeregisterForConversationEnd(OnConversationEnd);
		World.instance.conversation.DeregisterForConversationCancelled(OnConversationCancelled);
		VALNEBEXText.instance.DeregisterForOnTextDisplayEnd(OnVALNEBEXTextEnd);
	}

	private void QuestBegan(Message m)
	{
		Quest activeQuest = m.GetParameter<Quest>("Quest");

		RebuildQuestBubbles(activeQuest);
	}

	private void QuestCancelled(Message m)
	{
		Quest q = m.GetParameter<Quest>("Quest");

		RebuildQuestBubbles(q);
	}

	/// <summary>
	/// This rebuilds every bubble from scratch. The bubbles stay hidden when the quest's first task
	/// carries the Hidden flag.
	/// </summary>
	private void RebuildQuestBubbles(Quest q)
	{
		bool showBubble = true;
		if(q.taskList != null &&
		   q.taskList.Count > 0 &&
		   q.taskList[0].CheckFlags(Task.TaskFlags.Hidden))
		{
			showBubble = false;
		}
		CreateCurrentAndNextQuestBubbles();
		ShowAllQuestBubbles(showBubble);
	}

	private void QuestResumed(Message m)
	{
		// QuestBegan rebuilds the list first, so this lookup searches the fresh bubbles and not
		// the old ones.
		QuestBegan(m);

		Quest resumedQuest = m.GetParameter<Quest>("Quest");
		QuestSidebarBubble bubble = m_questSBubbles.Find(x => string.Equals(x.questID, resumedQuest.questKey, StringComparison.InvariantCultureIgnoreCase));
		if(bubble != null) {
			bubble.ResumeProgress(resumedQuest);
			
			ShowAllQuestBubbles(true);
			m_PlannerQuestPanel.AddQuestEntry(resumedQuest.questKey);
		}
	}

	private void QuestComplete(Message m)
	{
		Quest q = m.GetParameter<Quest>("Quest");
		AnalyticsLogger.LogQuestCompletionDuration(q["Name"], (int)(q.questEndTime.Subtract(q.questStartTime)).TotalSeconds);
		
		QuestSidebarBubble bubble = m_questSBubbles.Find(x => string.Equals(x.questID, q.questKey, StringComparison.InvariantCultureIgnoreCase));
		if(bubble != null)
		{
			// The bubble must leave the list before its GameObject is destroyed. Later loops index
			// the list, and a destroyed entry would break them.
			m_questSBubbles.Remove(bubble); // remove this bubble from our list
			// using destroy mini hack to prevent the mask from reclaiming this object when it's destroyed
			bubble.transform.SetParent(null);
			Destroy(bubble.gameObject);
		}
		if(GameQuestManager.activeQuestCount > 0)
		{
			CreateActiveOrNextQuestBubble(true);
		}
		ShowAllQuestBubbles(true);

		m_PlannerQuestPanel.RemoveQuestEntry(q); // remove this in the quest planner
		// Once the list fits on screen again, all bubbles are unparented and then re-parented in
		// list order, and the window resets to 0..max-1. Slots past Count still get an index, and
		// the full-screen handlers skip them with their "< numBubbles" check.
		if(m_questSBubbles.Count <= m_maxBubblesOnScreen)
		{
			for(int i = 0; i < m_questSBubbles.Count; ++i)
			{
				m_questSBubbles[i].gameObject.transform.SetParent(null);
			}
			for(int i = 0; i < m_maxBubblesOnScreen; ++i)
			{
				if(i < m_questSBubbles.Count)
				{
					m_questSBubbles[i].gameObject.transform.SetParent(m_questPanel);
					m_questSBubbles[i].gameObject.transform.localScale = Vector3.one;
				}
				m_displayingBubbleIndexes[i] = i;
			}
		}
	}
	
	private void TaskBegan(Message m)
	{
		Task t = m.GetParameter<Task>("Task");
		if(t.CheckFlags(Task.TaskFlags.AnyTask))
		{
			QuestSidebarBubble bubble = m_questSBubbles.Find(x => string.Equals(x.questID, t.questID, StringComparison.InvariantCultureIgnoreCase));
			if(bubble != null) {
				ShowAllQuestBubbles(true);
				m_PlannerQuestPanel.AddQuestEntry(t.questID);
			}
		}

		// OnQuestSelected runs whether or not a bubble was found above, so the planner entry can
		// also be added for a quest that has no bubble.
		if(t.CheckFlags(Task.TaskFlags.AnyTask))
		{
			OnQuestSelected(t.questID);
		}
	}

	private void TaskComplete(Message m)
	{
		Task t = m.GetParameter<Task>("Task");
		if(t.CheckFlags(Task.TaskFlags.AnyTask))
		{
			OnQuestSelected(t.questID);
		}
	}

	//-----------------------------------------------------------------------------------------------------------

	/// <summary>
	/// Creates a blank bubble.
	/// </summary>
	/// <returns>The blank <see cref="QuestSidebarBubble"/> object which was just created.</returns>
	private QuestSidebarBubble CreateBlankBubble()
	{
		// This throws and does not only log, because every caller dereferences the returned
		// bubble.
		if(null == m_questBubblePrefab)
		{
			throw new NullReferenceException("QuestSideBar does not have an assignment for m_questBubblePrefab!");
		}

		if(null == m_questBubblePrefab.GetComponent<QuestSidebarBubble>())
		{
			throw new NullReferenceException("QuestSideBar m_questBubblePrefab does not have a QuestSidebarBubble component!");
		}

		GameObject bubble   = Instantiate(m_questBubblePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// worldPositionStays is false so the bubble takes the panel's layout space, not the
		// prefab's world transform.
		bubble.transform.SetParent(m_questPanel, false);

		QuestSidebarBubble questBubble = bubble.GetComponent<QuestSidebarBubble>();
		m_questSBubbles.Add(questBubble);

		return questBubble;
	}

	/// <summary>
	/// Create a quest bubble for the currently active quest. If there is no currently active quest, then create a quest bubble for the first quest from the list of quest arcs.
	/// If neither of the above is true, do nothing.
	/// </summary>
	/// <param name="showBubble">Determines whether or not the bubble is displayed</param>
	private void CreateActiveOrNextQuestBubble(bool showBubble = true)
	{
		// Only the first active quest without a bubble gets one, and the method returns right
		// after. A caller must call it again for each missing bubble.
		for(int i = 0; i < GameQuestManager.activeQuests.Length; ++i)
		{
			if(GameQuestManager.activeQuests[i] != null)
			{
				QuestSidebarBubble bubbleActive = m_questSBubbles.Find(x => string.Equals(x.questID, GameQuestManager.activeQuests[i].questKey, StringComparison.InvariantCultureIgnoreCase));
				if(bubbleActive != null)
				{
					continue;
				}

				bubbleActive = CreateBlankBubble();
				bubbleActive.SetQuestParameters(GameQuestManager.activeQuests[i].questKey, GameQuestManager.activeQuests[i], 0);
				if(bubbleActive.toggledOn)
				{
					bubbleActive.ToggleActive();
				}

				// if there is a currently active quest, display that one and return now
				bubbleActive.gameObject.SetActive(showBubble);
				return;
			}
		}

		// Create quest bubbles for the quests in line
		Quest nextQuest = null;
		nextQuest = GameQuestManager.GetNextQuestFromArcManager();
		if(nextQuest != null)
		{
			QuestSidebarBubble bubbleNext = m_questSBubbles.Find(x => string.Equals(x.questID, nextQuest.questKey, StringComparison.InvariantCultureIgnoreCase));
			if(bubbleNext == null)
			{
				bubbleNext = CreateBlankBubble();
				// The last argument of SetQuestParameters is the distance ahead: 0 for active, 1
				// for the next quest, 2 for two ahead.
				bubbleNext.SetQuestParameters(nextQuest.questKey, nextQuest, 1);
				if(bubbleNext.toggledOn)
				{
					bubbleNext.ToggleActive();
				}
				
				bubbleNext.gameObject.SetActive(showBubble);
				return;
			}
		}

		nextQuest = GameQuestManager.Get2QuestsAheadFromArcManager();
		if(nextQuest != null)
		{
			QuestSidebarBubble bubbleNext = m_questSBubbles.Find(x => string.Equals(x.questID, nextQuest.questKey, StringComparison.InvariantCultureIgnoreCase));
			if(bubbleNext == null)
			{
				bubbleNext = CreateBlankBubble();
				bubbleNext.SetQuestParameters(nextQuest.questKey, nextQuest, 2);
				if(bubbleNext.toggledOn)
				{
					bubbleNext.ToggleActive();
				}
				
				bubbleNext.gameObject.SetActive(showBubble);
				return;
			}
		}
	}

	/// <summary>
	/// Create quest bubbles for the currently active quest and the future quests.
	/// </summary>
	private void CreateCurrentAndNextQuestBubbles()
	{
		// Destroy is deferred to the end of the frame, so the old objects still exist under the
		// panel during this frame. The list is cleared right away so lookups below ignore them.
		for(int i = m_questSBubbles.Count - 1; i >= 0; --i)
		{
			if(m_questSBubbles[i] != null)
				Destroy(m_questSBubbles[i].gameObject);
		}
		m_questSBubbles.Clear();

		Quest[] activeAndNextQuests = new Quest[kMaxQuestBubbles];
		int     nextIndex           = 0;
		// nextOffset is the first slot that holds a future quest. It starts at the array length,
		// so with three active quests every slot counts as active.
		int     nextOffset          = kMaxQuestBubbles;
		int     qind                = 0;
		for(int i = 0; i < GameQuestManager.activeQuests.Length; ++i)
		{
			if(GameQuestManager.activeQuests[i] != null)
			{
				activeAndNextQuests[qind] = GameQuestManager.activeQuests[i];
				qind++;
			}

			if(qind == kMaxQuestBubbles)
			{
				break;
			}
		}

		if(qind == 0)
		{
			Debug.LogError("[QuestSidebarPanel::CreateCurrentAndNextQuestBubbles] - ERROR: No active quests found for quest task bubbles.");
		}

		// Each free slot is filled with the next quest and then the one two ahead. Only two future
		// quests exist, so with zero active quests the third pass logs a warning and stops.
		if(qind < kMaxQuestBubbles)
		{
			while(qind < kMaxQuestBubbles)
			{
				nextIndex += 1;
				if(nextIndex == 1)
				{
					nextOffset = qind;
					activeAndNextQuests[qind] = GameQuestManager.GetNextQuestFromArcManager();
					qind++;
				}
				else if(nextIndex == 2)
				{
					activeAndNextQuests[qind] = GameQuestManager.Get2QuestsAheadFromArcManager();
					qind++;
				}
				else
				{
					Debug.LogWarning("[QuestSidebarPanel::CreateCurrentAndNextQuestBubbles] - Only 2 future quests bubbles are supported for 1 active quest as of now...");
					break;
				}
			}
		}

		for(int i = 0; i < activeAndNextQuests.Length; ++i)
		{
			if(activeAndNextQuests[i] == null) continue;

			QuestSidebarBubble bubbleActive = m_questSBubbles.Find(x => string.Equals(x.questID, activeAndNextQuests[i].questKey, StringComparison.InvariantCultureIgnoreCase));
			if(bubbleActive != null)
			{
				// For the currently selected quest, we don't want to show the quest details upon reconstruction
				OnQuestSelected(activeAndNextQuests[i].questKey, false);
				continue;
			}

			bubbleActive = CreateBlankBubble();
			// Distance for future slots is i - (nextOffset - 1). With one active quest, nextOffset
			// is 1, so slot 1 gives 1 and slot 2 gives 2.
			bubbleActive.SetQuestParameters(activeAndNextQuests[i].questKey, activeAndNextQuests[i], (i < nextOffset) ? 0 : i - (nextOffset - 1));
			if(bubbleActive.toggledOn)
			{
				bubbleActive.ToggleActive();
			}

			// New bubbles start hidden. RebuildQuestBubbles shows them afterwards through
			// ShowAllQuestBubbles.
			bubbleActive.gameObject.SetActive(false);
		}

		SoundPlayer.instance.PlaySound(m_questAddedSFX, 1, 1);
	}

	/// <summary>
	/// Controls whether to show or hide all the quest bubbles.
	/// </summary>
	/// <param name="active">Whether or not to show or hide all the quest bubbles</param>
	private void ShowAllQuestBubbles(bool active)
	{
		foreach(QuestSidebarBubble q in m_questSBubbles) 
		{
			q.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// When any one of the quest bubbles has been clicked. Show all the active quests (multiple active or no active).
	/// </summary>
	/// <param name="questID">The ID of the quest that is clicked on.</param>
	/// <param name="showPlannerEntry"> Whether or not we are opening the Planner's quest entry</param>
	public void OnQuestSelected(string questID, bool showPlannerEntry = true)
	{
		if(m_maxBubblesOnScreen <= 0)
			return;
		
		if(showPlannerEntry)
			m_PlannerQuestPanel.AddQuestEntry(questID);

		// Every bubble is turned off first and then the chosen one is turned on, so at most one
		// stays toggled on.
		if(m_questSBubbles.Count <= m_maxBubblesOnScreen)
		{
			for(int i = 0; i < m_questSBubbles.Count; i++)
			{
				if(m_questSBubbles[i].toggledOn)
				{
					m_questSBubbles[i].ToggleActive();
				}
				if(m_questSBubbles[i].questID == questID)
				{
					m_questSBubbles[i].ToggleActive();
				}
			}
		}
		else
		{
			int activeIndex = -1;
			for(int i = 0; i < m_questSBubbles.Count; i++)
			{
				if(m_questSBubbles[i].toggledOn)
				{
					m_questSBubbles[i].ToggleActive();
				}
				if(m_questSBubbles[i].questID == questID)
				{
					activeIndex = i;
				}
			}

			
			if(activeIndex >= 0)
			{
				bool needShifting = true;
				for(int i = 0; i < m_displayingBubbleIndexes.Length; ++i)
				{
					if(m_displayingBubbleIndexes[i] == activeIndex)
					{
						needShifting = false;
						break;
					}
				}

				if(needShifting)
				{
					for(int i = 0; i < m_questSBubbles.Count; ++i)
					{
						m_questSBubbles[i].gameObject.transform.SetParent(null);
					}

					// The window slides so the chosen bubble becomes its first slot when it lies
					// before the window, or its last slot when it lies after. A window of 3 at
					// {0,1,2} with index 4 chosen becomes {2,3,4}.
					if(activeIndex < m_displayingBubbleIndexes[0])
					{
						for(int i = 0; i < m_maxBubblesOnScreen; ++i)
						{
							m_displayingBubbleIndexes[i] = activeIndex + i;
						}
					}
					else if(activeIndex > m_displayingBubbleIndexes[m_maxBubblesOnScreen - 1])
					{
						for(int i = 0; i < m_maxBubblesOnScreen; ++i)
						{
							m_displayingBubbleIndexes[m_maxBubblesOnScreen - 1 - i] = activeIndex - i;
						}
					}

					for(int i = 0; i < m_maxBubblesOnScreen; ++i)
					{
						m_questSBubbles[m_displayingBubbleIndexes[i]].gameObject.transform.SetParent(m_questPanel);
						m_questSBubbles[m_displayingBubbleIndexes[i]].gameObject.transform.localScale = Vector3.one;
					}
				}

				
				m_questSBubbles[activeIndex].ToggleActive();
			}
			else
			{
				Debug.LogWarning("QuestSidebarPanel::OnQuestSelected - Quest \"" + questID + "\" could not be found!");
			}
		}
	}

	//-----------------------------------------------------------------------------------------------------------
	// Handle receiving Conversation or J.M.N.I. messages to trigger quest bubble visibility.

	private void OnConversationBegin(DialogConversation currentConversation, CharacterBase speaker, string questName, string questDuration)
	{
		OnFullScreenPanelOpen(null);
	}

	private void OnConversationCancelled()
	{
		OnFullScreenPanelClose(null);
	}

	private void OnConversationEnd(CharacterConversation conversation, bool restart)
	{
		OnFullScreenPanelClose(null);
	}

	private void OnVALNEBEXTextBegin()
	{
		OnFullScreenPanelOpen(null);
	}
	
	private void OnVALNEBEXTextEnd()
	{
		OnFullScreenPanelClose(null);
	}
	//-----------------------------------------------------------------------------------------------------------


	/// <summary>
	/// When any one of the quest bubbles has been clicked. Hide all the other quest bubbles (if any were active)
	/// </summary>
	public void CloseAllOtherQuestBubbles(Message m)
	{
		string activeQuestID = m.GetParameter<string> ("QuestID");
		int numQuestBubbles = m_questSBubbles.Count;
		
		// Closes all the bubbles except the bubble with the string key that was defined in quest_journey
		for(var i = 0; i < m_questSBubbles.Count; i++)
		{
			if(m_questSBubbles[i].toggledOn && m_questSBubbles[i].questID != activeQuestID)
			{
				Message confirmClose = new Message("Confirm Close Quest Sidebar Bubble");
				confirmClose.AddParameter("Quest_Key", m_questSBubbles[i].questID);
				MessageCenter.PushMessage(confirmClose);
			}
		}
	}

	/// <summary>
	/// Hide any quest bubbles that are currently active when a quest bubble becomes visible is displayed.
	/// </summary>
	/// <param name="m"></param>
	private void OnFullScreenPanelOpen(Message m)
	{
		// A second open while the flags are set returns early, so nested conversation and
		// text-display events do not overwrite the saved state.
		if(m_DisplayingBubbleFlags > 0) return;

		int numBubbles = m_questSBubbles.Count;
		for(int i = 0; i < m_displayingBubbleIndexes.Length; ++i)
		{
			if(m_displayingBubbleIndexes[i] < numBubbles)
			{
				if(m_questSBubbles[m_displayingBubbleIndexes[i]].toggledOn)
				{
					m_questSBubbles[m_displayingBubbleIndexes[i]].ToggleActive();
					// The bit value is 2^i, one bit per visible slot, so the slot count has to fit
					// in the bits of an int.
					m_DisplayingBubbleFlags |= (int)Mathf.Pow(2, i);
				}
			}
		}
	}

	/// <summary>
	/// Return all the quest bubbles that are currently active when the quest bubbles becomes visible is displayed.
	/// </summary>
	/// <param name="m"></param>
	private void OnFullScreenPanelClose(Message m)
	{
		if(m_DisplayingBubbleFlags == 0) return;

		int numBubbles = m_questSBubbles.Count;
		for(int i = 0; i < m_displayingBubbleIndexes.Length; ++i)
		{
			if(m_displayingBubbleIndexes[i] < numBubbles)
			{
				int activeBubbleFlag = m_DisplayingBubbleFlags & (int)Mathf.Pow(2, i);
				if(!m_questSBubbles[m_displayingBubbleIndexes[i]].toggledOn && activeBubbleFlag > 0)
				{
					m_questSBubbles[m_displayingBubbleIndexes[i]].ToggleActive();
				}
			}
		}
		// The flags are cleared so that the next open records a new state.
		m_DisplayingBubbleFlags = 0;
	}
}
