/*
 * Shows one quest task row: SetTaskData or SetTaskDescription fills the localized text, with the
 * [RIVAL] token replaced by the string for the player's gender, and the status toggle shows
 * completion. SetTaskData subscribes to "Task Complete", and OnTaskComplete unsubscribes once its
 * own task arrives. A task that is already done is unsubscribed at once. While taskReady is false,
 * Update rewrites the text every frame with a countdown built by FormatTimeString from the format
 * strings that Start loads.
 */
using UnityEngine;
using System;
using elveNex;

public class QuestTaskPanel : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.UI.Text m_description;
	[SerializeField]
	private UnityEngine.UI.Toggle m_statusIcon;
	[SerializeField]
	private GameObject m_HorizontalRule;
	[SerializeField]
	[DBValue(typeof(AudioClipAsset))]
	private string m_taskCompletedSFX;

	private const string kRivalMaleKey = "$rival_male";
	private const string kRivalFemaleKey = "$rival_female";

	public bool initialized { get; private set; }
	public bool loading { get; private set; }
	public bool taskReady { get; private set; }
	public string taskID { get; private set; }
	public string taskUUID { get; private set; }
	public string taskDescriptionAvailable { get; private set; }
	public int taskNumber {get; private set;}
	private string questName = string.Empty;

	private Action<string> onLoadFinished;

	private string questAvailableTimeFormat;
	private string questAvailableDaysFormat;
	private string questAvailableHoursFormat;
	private string questAvailableMinutesFormat;
	private string questAvailableSecondsFormat;
	
	private bool isFTUE;
	
	void Awake()
	{
		if(m_description == null) {
			Debug.LogError("QuestTaskPanel::Awake - Description is not assigned!");
		}
		if(m_statusIcon != null) {
			m_statusIcon.isOn = false;
		}
		else {
			Debug.LogError("QuestTaskPanel::Awake - Status Icon is not assigned!");
		}
	}

	void Start()
	{
		questAvailableTimeFormat = Localizer.GetLocalizedString("$quest_available_timer_format");
		questAvailableDaysFormat = Localizer.GetLocalizedString("$quest_available_timer_days");
		questAvailableHoursFormat = Localizer.GetLocalizedString("$quest_available_timer_hours");
		questAvailableMinutesFormat = Localizer.GetLocalizedString("$quest_available_timer_minutes");
		questAvailableSecondsFormat = Localizer.GetLocalizedString("$quest_available_timer_seconds");
	}

	private void OnTaskComplete(Message m)
	{
		Task completedTask = m.GetParameter<Task>("Task");
		string completedQuestID = m.GetParameter<string>("Quest ID");

		// Matches the incoming task's uuid against taskID, which is the taskKey passed to
		// SetTaskData, ignoring case.
		if(string.Equals(completedTask.uuid, taskID, StringComparison.InvariantCultureIgnoreCase))
		{
			// The sound and the FTUE analytics fire only when the icon is still off, so a repeat
			// message, or an icon already set by UpdateProgress, does not log or play twice.
			if(!m_statusIcon.isOn)
			{
				if(isFTUE && elveNex.GameQuestManager.AllowAnalytics)
				{
					AnalyticsLogger.LogFTUEAction(questName + " : Task " + taskNumber);
				}

				if(! string.IsNullOrEmpty(m_taskCompletedSFX))
				{
					SoundPlayer.instance.PlaySound(m_taskCompletedSFX, 1, 1);
				}
			}
			
			m_statusIcon.isOn = true;
			// Removing the listener after the match means each panel reacts to its task's
			// completion once.
			MessageCenter.RemoveListener("Task Complete", OnTaskComplete);
		}
	}

	public void SetTaskData(string taskKey, Task taskData, int taskNumber, string questName, string questID, bool isFTUE)
	{
		taskID = taskKey;
		taskUUID = taskData.uuid;
		// Builds the key from the quest ID and task number, so questID "q1" with task 2 reads
		// "$q1_task2". Doubled quote marks in the text collapse to one.
		taskDescriptionAvailable = Localizer.GetLocalizedString("$" + questID + "_task" + taskNumber).Replace("\"\"", "\"");
		this.taskNumber = taskNumber;
		this.questName = questName;
		this.isFTUE = isFTUE;

		bool playerIsMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
		string rivalRepString = Localizer.GetLocalizedString(playerIsMale ? kRivalMaleKey : kRivalFemaleKey);
		// Every [RIVAL] token is replaced regardless of case, so "[rival]" matches too.
		taskDescriptionAvailable = System.Text.RegularExpressions.Regex.Replace(taskDescriptionAvailable, @"\[RIVAL\]", rivalRepString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

		m_description.text = taskDescriptionAvailable;

		// Subscribes before checking isDone, and the done branch below unsubscribes again.
		MessageCenter.AddListener("Task Complete", OnTaskComplete);

		if(taskData.isDone)
		{
			m_statusIcon.isOn = true;
			taskReady = true;
			MessageCenter.RemoveListener("Task Complete", OnTaskComplete);
		}
		else if(taskData.CheckFlags(Task.TaskFlags.Delay))
		{
			// An unfinished task with the Delay flag starts not ready, which makes Update show the
			// countdown.
			taskReady = false;
		}
		else
		{
			taskReady = true;
		}
	}

	public void SetTaskDescription(string questID)
	{
		taskDescriptionAvailable = Localizer.GetLocalizedString("$" + questID + "_description").Replace("\"\"", "\"");
		
		bool playerIsMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
		string rivalRepString = Localizer.GetLocalizedString(playerIsMale ? kRivalMaleKey : kRivalFemaleKey);
		taskDescriptionAvailable = System.Text.RegularExpressions.Regex.Replace(taskDescriptionAvailable, @"\[RIVAL\]", rivalRepString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		
		m_description.text = taskDescriptionAvailable;
		
		// The icon arrives through an async callback. The (bool) cast uses Unity's object check,
		// which is false once the toggle has been destroyed.
		AssetManager.GetObjectAsync<ExitNodeIcons>("ExitNodeIconsAsset", delegate(ExitNodeIcons icons) {
			if(icons != null)
			{
				if((bool)m_statusIcon) {
					m_statusIcon.image.sprite = icons.GetIcon(ExitNodeTypes.locked); 
				}
			}
			else
			{
				Debug.LogError("[QuestTaskPanel::SetTaskDescription] - lock icon doesn't exist!  Using default icon.");
			}
		});
	}
	
	public void SetTaskHorizontalRule(bool active)
	{
		m_HorizontalRule.SetActive(active);
	}

	public void UpdateProgress(Quest quest)
	{
		// completedTasks is read at the same index as taskList. If the uuid is not found,
		// FindIndex gives -1 and the panel is left unchanged.
		int value = quest.taskList.FindIndex(x => string.Equals(x.uuid, taskUUID, StringComparison.InvariantCultureIgnoreCase));

		if(value >= 0 && quest.completedTasks[value])
		{
			taskReady = true;
			if(!m_statusIcon.isOn && isFTUE && elveNex.GameQuestManager.AllowAnalytics)
			{
				AnalyticsLogger.LogFTUEAction(questName + " : Task " + taskNumber);
			}
			m_statusIcon.isOn = true;
		}
	}

	void Update()
	{
		if(!taskReady)
		{
			// Once the remaining time reaches zero, only the plain description shows. taskReady
			// stays false until UpdateProgress or SetTaskData sets it, so this still runs every
			// frame.
			TimeSpan sp = GameQuestManager.GetTimeForTask(taskUUID);
			if(sp > TimeSpan.Zero)
			{
				string formatTimer = FormatTimeString(sp);
				m_description.text = taskDescriptionAvailable + "\n" + formatTimer;
			}
			else
			{
				m_description.text = taskDescriptionAvailable;
			}
		}
	}

	private string FormatTimeString(TimeSpan sp)
	{
		// Each unit is left empty when it is zero, and seconds are kept only when days, hours and
		// minutes are all zero. So 1 day, 2 hours, 0 minutes, 5 seconds fills [DAYS] and [HOURS]
		// and blanks [MINUTES] and [SECONDS]. 45 seconds alone fills only [SECONDS].
		string days = sp.Days > 0 ? questAvailableDaysFormat.Replace("[TIME]", sp.Days.ToString()) + " " : string.Empty;
		string hours = sp.Hours > 0 ? questAvailableHoursFormat.Replace("[TIME]", sp.Hours.ToString()) + " " : string.Empty;
		string minutes = sp.Minutes > 0 ? questAvailableMinutesFormat.Replace("[TIME]", sp.Minutes.ToString()) : string.Empty;
		string seconds = sp.Seconds >= 0 ? questAvailableSecondsFormat.Replace("[TIME]", sp.Seconds.ToString()) : string.Empty;

		string timer = questAvailableTimeFormat;
		timer = timer.Replace("[DAYS]", days);
		timer = timer.Replace("[HOURS]", hours);
		timer = timer.Replace("[MINUTES]", minutes);
		if(sp.Days == 0 && sp.Hours == 0 && sp.Minutes == 0)
		{
			timer = timer.Replace("[SECONDS]", seconds);
		}
		else
		{
			timer = timer.Replace("[SECONDS]", string.Empty);
		}

		// The assembled timer is placed into the outer localized template at its [TIMER] token.
		return Localizer.GetLocalizedString("$quest_available_timer").Replace("[TIMER]", timer);
	}

	public void RegisterForOnLoadFinished(Action<string> callback) {
		onLoadFinished += callback;
	}
	
	public void DeregisterForOnLoadFinished(Action<string> callback) {
		onLoadFinished -= callback;
	}
}
