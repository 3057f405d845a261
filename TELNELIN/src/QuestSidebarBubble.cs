using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using elveNex;

/// <summary>
/// This is a Bubble that pops up in the Quest Sidebar to show the player the current
/// status of the quest.
/// </summary>
public class QuestSidebarBubble : MonoBehaviour 
{
	// --------------
	// --- Fields ---
	// --------------

	/// <summary>
	/// The Toggle used to activate/deactivate the Bubble
	/// </summary>
	[SerializeField]
	Toggle m_toggle;

	/// <summary>
	/// The Text for the name of the Quest
	/// </summary>
	[SerializeField]
	Text m_name;

	/// <summary>
	/// The panel that shows the description of the Quest
	/// </summary>
	[SerializeField]
	GameObject m_descriptionPanel;

	/// <summary>
	/// The root object that will contain all of the Quest's Task Panels
	/// </summary>
	[SerializeField]
	Transform m_taskPanelRoot;

	/// <summary>
	/// Button allowing the player to pay to have the Quest Task come sooner.
	/// </summary>
	[SerializeField]
	GameObject m_startNowButton;

	/// <summary>
	/// The prefab that will contain the Task information for the panels
	/// </summary>
	[SerializeField]
	GameObject m_taskPanelPrefab;

	/// <summary>
	/// The image showing the icon of the Quest's character
	/// </summary>
	[SerializeField]
	RawImage m_CharacterIcon;

    /// <summary>
    /// The quest that owns this panel
    /// </summary>
    Quest m_quest;

    /// <summary>
    /// Determines whether or not the "Start Now" button has been pressed
    /// </summary>
    bool m_IsStartNowPressed;

    /// <summary>
    /// Determines whether or not this sidebar has been initialized with it's first toggle
    /// </summary>
    bool m_IsInitialEnable;

	// -----------------
	// --- Variables ---
	// -----------------

	/// <summary>
	/// The list that contains all of the updates that have
	/// been loaded for the Bubble
	/// </summary>
	List<GameObject> m_taskPanels = new List<GameObject>();

	/// <summary>
	/// The state of the toggle
	/// </summary>
	public bool toggledOn
	{
		get
		{
			return m_toggle.isOn;
		}
	}

	/// <summary>
	/// The quest ID associated with this Bubble
	/// </summary>
	public string questID { get; private set; }

    /// <summary>
    /// The quest name associated with this Quest ID.
    /// </summary>
    public string questName { get; private set; }

    /// <summary>
    /// Determines if the Quest Sidebar Bubble has been initialized
    /// </summary>
    public bool initialized { get; private set; }

	// -------------------------
	// --- Bubble Functions ---
	// -------------------------

	/// <summary>
	/// Initial function that checks to make sure all of the serialized fields
	/// are correctly asisigned.
	/// </summary>
	void Awake()
	{
		if (m_toggle == null) 
		{
			Debug.LogError ("QuestSidebarBubble::Awake - Toggle is not assigned!");
		}
		if (m_name == null) 
		{
			Debug.LogError ("QuestSidebarBubble::Awake - Name is not assigned!");
		}
		if (m_descriptionPanel == null) 
		{
			Debug.LogError ("QuestSidebarBubble::Awake - Description Panel is not assigned!");
		}
		if (m_taskPanelRoot == null) 
		{
			Debug.LogError ("QuestSidebarBubble::Awake - Task Panel Root is not assigned!");
		}
		if (m_taskPanelPrefab == null) 
		{
			Debug.LogError ("QuestSidebarBubble::Awake - Task Panel Prefab is not assigned!");
		}
		if (m_startNowButton == null) 
		{
			Debug.LogError ("QuestSidebarBubble::Awake - Start Now Button is not assigned!");
		}
		else
		{
			// The button starts hidden and is shown only once a delayed or fake-delayed task is
			// found.
			m_startNowButton.SetActive(false);
		}

        m_IsStartNowPressed = false;
        // Lets the first OnToggle call skip broadcasting "close all others", so bubbles opened
        // during setup do not close each other.
        m_IsInitialEnable = true;

		// Any bubble whose key matches, or every bubble when an empty key is sent, closes in
		// response to this message.
		MessageCenter.AddListener ("Confirm Close Quest Sidebar Bubble", OnToggleInactive);
	}

	/// <summary>
	/// Method called to set the data fo the sidebar bubble so that it reflects the
	/// current status of the quest.
	/// </summary>
	/// <param name="questKey"></param>
	/// <param name="questData"></param>
	/// <param name="distanceAwayFromActiveQuest"></param>
	public void SetQuestParameters(string questKey, Quest questData, int distanceAwayFromActiveQuest)
	{
        // Set local variables
        questID = questKey;
        m_quest = questData;
        m_name.text = Localizer.GetLocalizedString("$" + questID + "_name").Replace("\"\"", "\"");
		questName = questData["Name"];
        

        // Make the CharacterIcon Grey if this QuestBubble isn't the active one!
        if (distanceAwayFromActiveQuest != 0)
        {
			m_CharacterIcon.color = Color.grey;
        }

		int questDelay = 0;
		// A missing or non-numeric delay leaves questDelay at 0 rather than throwing.
		int.TryParse (questData ["Quest Delay (hours)"], out questDelay);

        if (distanceAwayFromActiveQuest == 0)
        {
            // Loop through and set all of the task panels associated to the quest
            int maxTaskFlag = 0;
            // First pass finds the highest step flag (1 to 3) among tasks with descriptions, so
            // the second pass knows whether more steps follow each panel. Later tasks can only
            // raise the value, never lower it.
            for (int i = 0; i != questData.taskList.Count; i++)
            {
                // Don't create a panel if the task description is blank
                if (string.IsNullOrEmpty(questData.taskList[i].taskDescription))
                {
                    continue;
                }

                if (questData.taskList[i].CheckFlags(Task.TaskFlags.Task3))
                {
                    maxTaskFlag = 3;
                }
                else if (questData.taskList[i].CheckFlags(Task.TaskFlags.Task2))
                {
                    maxTaskFlag = (maxTaskFlag > 2) ? maxTaskFlag : 2; // If the maxTaskFlag is already 3, then leave it as 3
                }
                else if (questData.taskList[i].CheckFlags(Task.TaskFlags.Task1))
                {
                    maxTaskFlag = (maxTaskFlag > 1) ? maxTaskFlag : 1; // If the maxTaskFlag is already 2, then leave it as 2
                }
            }

            // The step number counts only panels actually created, because blank-description tasks
            // are skipped before the increment. With tasks A, blank, B, the steps are A=1 and B=2.
            int currentTaskFlag = 1;
            for (int i = 0; i != questData.taskList.Count; i++)
            {
                // Don't create a panel if the task description is blank
                if (string.IsNullOrEmpty(questData.taskList[i].taskDescription))
                {
                    continue;
                }

                QuestTaskPanel taskPanel = CreateBlankTaskPanel();

                bool isFTUE = questData["Arc / Procedural Type"].Contains("FTUE");
                taskPanel.SetTaskData(questData.taskList[i].uuid, questData.taskList[i], currentTaskFlag, questData["Name"], questID, isFTUE);

                // Show the top fade effect if there are still tasks above the current flag
                taskPanel.SetTaskHorizontalRule(currentTaskFlag < maxTaskFlag);

                // If this task index is the current updated index and it's not finished, check to see if there is a delay
                if (questData.currentTask >= i && !questData.completedTasks[i])
                {
                    if (questData.taskList[i].hasDelay)
                    {
                        UpdateStartButtonStatus(questData.taskList[i]);
                    }

					// A tutorial fake delay shows the button even when the task has no real delay.
					// The questID check keeps it limited to tasks of this quest.
					if (questData.taskList[i].questID == questID && questData.taskList[i].CheckFlags (Task.TaskFlags.TutorialFakeDelay)) 
					{
                        m_startNowButton.SetActive(true);
					}
				}

                currentTaskFlag++;
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(questData["Description"]))
            {
                QuestTaskPanel taskPanel = CreateBlankTaskPanel();
                taskPanel.SetTaskDescription(questKey);
                taskPanel.SetTaskHorizontalRule(false);
            }
        }

        // Set the Quest's icon in the QuestBubble
        Debug.Log("[QuestSidebarBubble::SetQuestParameters] - Setting Quest Sidebar Bubble Icon for " + questData["Characters"] + " with " + questKey);

        string characterIcon = questData["Characters"].ToLower();
        string characterUpperIcon = questData["Characters"].ToUpper();

        // The rival portrait depends on the player's gender. Both lowercase and uppercase names
        // are then tried, because the icon database may hold either form.
        if (characterUpperIcon == "RIVAL")
        {
            if (TELNELIN.TELNELINGateway.instance.IsPlayerMale())
            {
                characterIcon = "carter";
            }
            else
            {
                characterIcon = "scarlet";
            }

            characterUpperIcon = characterIcon.ToUpper();
        }

        Debug.Log("[QuestSidebarBubble::SetQuestParameters] - Icon name lowercase: portrait_" + characterIcon);
        Debug.Log("[QuestSidebarBubble::SetQuestParameters] - Icon name UPPERCASE: portrait_" + characterUpperIcon);

        var db = AssetManager.GetDatabase<IconTexture>();

        // Check to see if the icon exists as lowercase, upper case, or doesn't exist at all
        if (ListUtils.Contains<string>(db.entityList, "portrait_" + characterIcon))
        {
            Debug.Log("[QuestSidebarBubble::SetQuestParameters] - Loading portrait_" + characterIcon + " Icon!");
            LoadCharacterIcon("portrait_" + characterIcon);
        }
        else if (ListUtils.Contains<string>(db.entityList, "portrait_" + characterUpperIcon))
        {
            Debug.Log("[QuestSidebarBubble::SetQuestParameters] - Loading portrait_" + characterUpperIcon + " Icon!");
            LoadCharacterIcon("portrait_" + characterUpperIcon);
        }
        else
        {
            // If neither case matches, the generic portrait is used so the bubble never shows an
            // empty image.
            Debug.LogError("[QuestSidebarBubble::SetQuestParameters] - No Icon for \"" + questData["Characters"] + "\" exists!  Using default icon.");
            LoadCharacterIcon("portrait_generic");
        }

        

        // These listeners are added every time parameters are set, and OnDestroy does not remove
        // them. Calling this method twice registers them twice.
        MessageCenter.AddListener("Task Began", OnTaskBegan);
		MessageCenter.AddListener ("Task Complete", OnTaskComplete);
	}

    /// <summary>
    /// Method called to load in the character icon by the provided icon name.
    /// </summary>
    /// <param name="iconName">String containing the Icon name to load in.</param>
    void LoadCharacterIcon(string iconName)
    {
        // Using the AssetManager to try to load the character icon
        AssetManager.GetObjectAsync<IconTexture>(iconName, delegate (IconTexture icon)
        {
            // If the Icon exists..
            if (icon != null)
            {
                // And if the CharacterIcon still exists...
                if (m_CharacterIcon)
                {
                    // Set the QuestBubble's icon with the icon we're loading in
                    m_CharacterIcon.texture = icon.icon;
                    Debug.Log("[QuestSidebarBubble::LoadCharacterIcon] - \"" + iconName + "\" loaded into QuestBubble!");
                }
            }
            else // Load the default icon in if the wanted icon doesn't exist!
            {
                Debug.LogError("[QuestSidebarBubble::LoadCharacterIcon] - \"" + iconName + "\" doesn't exist!  Using default icon.");
                // Falls back to the generic portrait. If the generic portrait itself fails to
                // load, this calls itself again and keeps retrying.
                LoadCharacterIcon("portrait_generic");
            }
        });
    }

    void UpdateStartButtonStatus(Task task)
	{
		// The button shows if the task is counting down or carries the Delay flag, and is hidden
		// otherwise.
		if (task.isDelayed || task.CheckFlags (Task.TaskFlags.Delay))
		{
			m_startNowButton.SetActive (true);
		} 
		else
		{
			m_startNowButton.SetActive (false);
		}
	}

	/// <summary>
	/// Method called to resume the progress for the quest based on
	/// the task that has been completed so far.
	/// </summary>
	/// <param name="questData"></param>
	public void ResumeProgress(Quest questData)
	{	
        // Loop through all of the Task Panels for this quest and update
        // the state of the panel so that the task that's been completed
        // is updated to show it's completed as well as any new tasks.
        for (int i = 0; i != m_taskPanels.Count; i++)
		{
            m_taskPanels[i].GetComponent<QuestTaskPanel>().UpdateProgress(questData);
		}
	}

	/// <summary>
	/// Helper method called to create a Task Panel and then return it.
	/// </summary>
	/// <returns></returns>
	QuestTaskPanel CreateBlankTaskPanel()
	{
		// Verify that the panel we're going to create is valid
		if (!m_taskPanelPrefab)
		{
			// Fails loudly here, because a panel without a QuestTaskPanel would break every later
			// GetComponent lookup in this class.
			throw new System.NullReferenceException ("QuestSidebarBubble m_taskPanelPrefab is NULL!");
		}

		if (m_taskPanelPrefab.GetComponent<QuestTaskPanel> () == null)
		{
			throw new System.NullReferenceException ("QuestSidebarBubble m_taskPanelPrefab is missing a QuestTaskPanel component!");
		}

		// Create the Task Panel
		GameObject panel = Instantiate(m_taskPanelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		QuestTaskPanel taskPanelScript = panel.GetComponent<QuestTaskPanel>();

		// Add it to the task panel list
		m_taskPanels.Add(panel);

		// Set the parent to the Task Panel Root
		panel.transform.SetParent(m_taskPanelRoot, false);

		return taskPanelScript;
	}

	/// <summary>
	/// Function that removes any allocated memory created
	/// </summary>
	void OnDestroy()
	{
		// Panels may already have been destroyed along with their parent, so null entries are
		// skipped.
		for (int i = 0; i < m_taskPanels.Count; i++)
		{
			if (m_taskPanels [i] != null)
			{
				Destroy (m_taskPanels [i]);
			}
		}
		m_taskPanels.Clear ();
		MessageCenter.RemoveListener ("Confirm Close Quest Sidebar Bubble", OnToggleInactive);
	}

	public void TestToggleInactive()
	{
		Message msg = new Message("Test Close Quest Sidebar Bubble");
		msg.AddParameter("Quest_Key", m_quest.questKey);
		MessageCenter.PushMessage (msg);
	}

	/// <summary>
	/// Toggles the panel so that it is inactive
	/// </summary>
	void OnToggleInactive(Message m)
	{
		string questKey = m.GetParameter<string> ("Quest_Key");
		// An empty key is a broadcast to close all bubbles. Comparison ignores case.
		if (questKey.Equals(m_quest.questKey, System.StringComparison.InvariantCultureIgnoreCase) || questKey.Equals(string.Empty, System.StringComparison.InvariantCultureIgnoreCase))
		{
			m_toggle.isOn = false;
		} 
	}

    /// <summary>
    /// Set the toggle state for inactive as we want to have certain bubbles paused on initialization
    /// </summary>
    public void ToggleActive()
    {
        m_toggle.isOn = !m_toggle.isOn;
    }
 
	/// <summary>
	/// Called when the toggle for the bubble has been changed. This will
	/// cause the panel to adjust its visibility
	/// </summary>
	public void OnToggle()
	{
		m_descriptionPanel.SetActive (m_toggle.isOn);
		// The first toggle after Awake only clears the initial flag, whether it turns the bubble
		// on or off. Every later switch to on asks the other bubbles to close.
		if (m_toggle.isOn && !m_IsInitialEnable)
		{
			Message msg = new Message("Close All Other Quest Sidebar Bubbles");
			msg.AddParameter("QuestID", questID);
			MessageCenter.PushMessage (msg);
		}
        else
        {
            m_IsInitialEnable = false;
        }
	}

	/// <summary>
	/// Activated when the "Start Now" button is pressed for this bubble
	/// </summary>
	public void OnStartNow()
	{	
        // We'll loop through all of the Task Panels and try to find the one
        // that can be paid in order to start the quest again.
		for (int i = 0; i < m_taskPanels.Count; i++)
		{
			QuestTaskPanel taskPanel = m_taskPanels [i].GetComponent<QuestTaskPanel> ();
			
            if (taskPanel != null)
			{
				if (!taskPanel.taskReady) 
				{
                    // Panels hold only the task uuid, so the Task is found again in the quest's
                    // list. The uuid match ignores case. An index of -1 means the quest no longer
                    // has that task, and the panel is skipped.
                    int taskIndex = m_quest.taskList.FindIndex(x => string.Equals(x.uuid, taskPanel.taskUUID, System.StringComparison.InvariantCultureIgnoreCase));
                    if (taskIndex >= 0)
                    {
                        Task task = m_quest.taskList[taskIndex];
                        if (task.isDelayed && task.CheckFlags(Task.TaskFlags.Delay) && !task.isDone)
                        {
                            System.TimeSpan time = GameQuestManager.GetTimeForTask(taskPanel.taskUUID);
                            // Cost is whole hours of remaining wait rounded up, times two: 2h10m
                            // left gives ceil(2.17) = 3, so 6 gems. Any fraction of an hour is
                            // charged as a full hour.
                            int gemCost = Mathf.CeilToInt((float)time.TotalHours) * 2;

                            string speedupText = string.Format(Localizer.GetLocalizedString("$startmission"), gemCost);

                            // Display a popup asking the player to spend gems to start the task now
                            if (!m_IsStartNowPressed)
                            {
                                m_IsStartNowPressed = true;
                                GenericMessagePopup.instance.DisplayMessage(speedupText, Localizer.GetLocalizedString("$portablesave_confirmation_yes"), delegate 
                                {
                                    // Set it to false when we have confirmed OR denied it
                                    m_IsStartNowPressed = false;

                                    // First attempt to spend the currency
                                    if (Wallet.instance.TrySpendCurrency(0, gemCost, 0))
                                    {
                                        // Set the Start Now Button to false/not active.
                                        m_startNowButton.SetActive(false);

                                        AnalyticsLogger.LogSkipWait(questName, taskPanel.taskNumber.ToString(), questID);

                                        // Order matters: the task is forced ready before
                                        // StartReadyTask is asked to start it.
                                        GameQuestManager.ForceReadyTask(taskPanel.taskUUID);
                                        GameQuestManager.StartReadyTask(taskPanel.taskUUID);
                                        GameQuestManager.EnableStartNowPopup();
                                    }
                                }, Localizer.GetLocalizedString("$quest_hurry"), Localizer.GetLocalizedString("$portablesave_confirmation_no"), delegate
                                {
                                    m_IsStartNowPressed = false;
                                }, string.Empty, null, true, false);
                            }

                            // Exit this function/itteration of the loop
                            break;
                        }
                        else if (task.CheckFlags(Task.TaskFlags.Delay) && !task.isDone)
                        {
                            // Set the Start Now Button to false/not active.
                            m_startNowButton.SetActive(false);
                            GameQuestManager.ForceAddReadyTask(taskPanel.taskUUID);
                            GameQuestManager.StartReadyTask(taskPanel.taskUUID);

                            // Exit this function/itteration of the loop
                            break;
                        }
                    }
                }
				else
				{
                    int taskIndex = m_quest.taskList.FindIndex(x => string.Equals(x.uuid, taskPanel.taskUUID, System.StringComparison.InvariantCultureIgnoreCase));
                    if (taskIndex >= 0)
                    {
                        Task task = m_quest.taskList[taskIndex];
                        // A panel that already reports ready but whose task still has the Delay
                        // flag is started without cost.
                        if (task.CheckFlags(Task.TaskFlags.Delay) && !task.isDone)
                        {
                            // Set the Start Now Button to false/not active.
                            m_startNowButton.SetActive(false);
                            GameQuestManager.ForceAddReadyTask(taskPanel.taskUUID);
                            GameQuestManager.StartReadyTask(taskPanel.taskUUID);

                            // Exit this function/itteration of the loop
                            break;
                        }
                    }
				}
			}
			else
			{
				Debug.LogError ("QuestSidebarBubble::OnStartNow - Task Panels at " + i.ToString () + " does not have a QuestTaskPanel Component!");
			}
		}
	}

	void OnTaskPanelLoaded(string taskAssetName)
	{
		List<int> removalList = new List<int> ();
		for (int i = 0; i < m_taskPanels.Count; i++)
		{
			if (m_taskPanels [i] != null)
			{
				QuestTaskPanel scriptCmp = m_taskPanels [i].GetComponent<QuestTaskPanel> ();
				if (scriptCmp != null)
				{
					if (!scriptCmp.initialized)
					{
						removalList.Add (i);
					}
				}
				else
				{
					Debug.LogError ("QuestSidebarBubble::OnTaskPanelLoaded - TaskPanel at index " + i + " has no Quest Task Panel script!  Removing!");
					removalList.Add (i);
				}
			}
			else
			{
				Debug.LogWarning ("QuestSidebarBubble::OnTaskPanelLoaded - Task Panel at index " + i + " is null!  Removing!");
				removalList.Add (i);
			}
		}

		// Indices are removed from highest to lowest, so earlier removals do not shift the
		// positions still pending.
		for (int i = removalList.Count - 1; i >= 0; i--)
		{
			GameObject go = m_taskPanels [removalList [i]];
			m_taskPanels.RemoveAt (removalList [i]);

			if (go != null)
			{
				go.transform.SetParent (null);
				Destroy (go);
			}
		}
		
		// Each remaining panel is detached and then re-parented, which moves it to the end of the
		// root in list order. Scale is reset because this SetParent keeps world transforms.
		for (int i = 0; i < m_taskPanels.Count; i++)
		{
			m_taskPanels [i].transform.SetParent (null);
			QuestTaskPanel scriptCmp = m_taskPanels [i].GetComponent<QuestTaskPanel> ();
			if (scriptCmp.initialized)
			{
				m_taskPanels [i].transform.SetParent (m_taskPanelRoot);
				m_taskPanels [i].transform.localScale = Vector3.one;
			}
		}
	}

	void OnTaskBegan(Message m)
	{
		Task task = m.GetParameter<Task> ("Task");
		for (int i = 0; i < m_taskPanels.Count; i++)
		{
			QuestTaskPanel scriptCmp = m_taskPanels [i].GetComponent<QuestTaskPanel> ();
			if (scriptCmp != null)
			{
				// A panel matching the started task updates the button from that task and stops
				// the search.
				if (string.Equals(task.uuid, scriptCmp.taskID, System.StringComparison.InvariantCultureIgnoreCase))
				{
					UpdateStartButtonStatus (task);
					break;
				}
				else if (task.questID == questID && task.CheckFlags (Task.TaskFlags.TutorialFakeDelay))
				{
                    m_startNowButton.SetActive(true);
				}
			}
			else
			{
				Debug.LogError ("QuestSidebarBubble::OnTaskBegan - Task Panels at index " + i.ToString () + " does not have a QuestTaskPanel Component!");
			}
		}
	}

	void OnTaskComplete(Message m)
	{
		Task task = m.GetParameter<Task> ("Task");
		for (int i = 0; i < m_taskPanels.Count; i++)
		{
			QuestTaskPanel scriptCmp = m_taskPanels [i].GetComponent<QuestTaskPanel> ();
			if (scriptCmp != null)
			{
				// Completing any task shown by this bubble hides the button.
				if (string.Equals(task.uuid, scriptCmp.taskID, System.StringComparison.InvariantCultureIgnoreCase))
				{
					m_startNowButton.SetActive (false);
					break;
				}
			}
			else
			{
				Debug.LogError ("QuestSidebarBubble::OnTaskComplete - Task Panels at index " + i.ToString () + " does not have a QuestTaskPanel Component!");
			}
		}
	}

	public bool IsThereAFakeDelay()
	{
		// currentTask is clamped into the list range, so a value past the end checks the last
		// task. An empty task list would still index -1 and throw.
		if(m_quest.taskList[Mathf.Clamp(m_quest.currentTask,0,m_quest.taskList.Count - 1)].CheckFlags(Task.TaskFlags.TutorialFakeDelay))
		{
			return true;
		}

		return false;
	}
}
