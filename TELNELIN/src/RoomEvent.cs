/*
 * Tracks one room event's progress as credit toward a required total, shows and hides its action
 * points, and saves that state through SaveManager and TELNELINGateway. A credit event has a fixed
 * credit target and keeps a small, randomly adjusted number of points active, between 1 and 4. A
 * non-credit event sets its target to the sum of the points' energy costs and enables every point
 * at the start. StartEvent must run before the spawn and disable methods, because it builds the
 * disabled list and the START spawn list they use. Action points then report back through SaveTap
 * and ActionPointExhausted, and EventComplete ends the event and notifies listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using elveNex;
using TELNELIN;
using TELNELIN.Model;
using System.Linq;

[Serializable]
public class RoomEvent {
	private const float kClothingBonusPercent = 0.20f;

	public string m_eventName;
	public string m_eventID;
	[NonSerialized]
	public bool m_isSocialEvent = false;
	private int temp_credit_backer;

	/// <summary>
	/// Selects the mode: StartEvent and LoadProgress copy it and m_isSocialEvent into every action
	/// point, and when false they overwrite m_requiredCredit with the sum of energy costs.
	/// </summary>
	[NonSerialized]
	public bool m_isCreditEvent = true;
	/// <summary>
	/// Denominator of progress: for non-credit events it is recomputed on start and load.
	/// </summary>
	[NonSerialized]
	public int m_requiredCredit = 1;
	/// <summary>
	/// Pending credit that is not yet committed: it counts in the "WithFloatingCredit" checks, is
	/// reset on start and load, and is folded into accumulated credit by EventComplete.
	/// </summary>
	private int m_floatingCredit;
	[NonSerialized]
	public int m_bonusThreshold;

	/// <summary>
	/// Position in this array is the i in the "Progress"+i and "Enabled"+i save keys, so reordering
	/// it would misapply saved data.
	/// </summary>
	[SerializeField]
	private ActionPoint[] m_actionPoints;
	/// <summary>
	/// Points that are not currently active: the active count is always computed as
	/// m_actionPoints.Length minus this list's Count, and every enable method removes its choice
	/// from here.
	/// </summary>
	private List<ActionPoint> m_disabledActionPoints;
	public bool shouldRewardForEvent {
		get {
			return !m_isCreditEvent;
		}
	}
	public bool isInitialized { get; private set; }
	private string EventSaveKey {
		get {
			// Also used as the event's key in TELNELINGateway.
			return "eventProgress" + m_eventID;
		}
	}
	public string questSaveKey {
		get {
			return EventSaveKey + "_questID";
		}
	}
	public const string kEventTimerTriggerID = "EventTimerTrigger";
	/// <summary>
	/// Committed credit, stored in temp_credit_backer.
	/// </summary>
	private int m_accumulatedCredit {
		get {
			return temp_credit_backer;
		}
		set {
			temp_credit_backer = value;
		}
	}
	public bool started { get; private set; }
	public ActionPoint[] actionPoints {
		get {
			return m_actionPoints;
		}
	}
	public TimedCondition eventTimer { get; private set; }
	public Trigger eventTimerTrigger { get; private set; }
	/// <summary>
	/// Filled with m_actionPoints indices of START-tagged points, but consumed as indices into
	/// m_disabledActionPoints, which holds all points in the same order right after StartEvent.
	/// </summary>
	private List<byte> m_StartSpawnIndices;
	public float progress {
		get {
			// Can exceed 1: for example, 150 credit against 120 required gives 1.25.
			return ((float)m_accumulatedCredit / (float)m_requiredCredit);
		}
	}
	public float progressWithFloatingCredit {
		get {
			return ((float)(m_accumulatedCredit + m_floatingCredit) / (float)m_requiredCredit);
		}
	}

	public elveNex.Quest rootQuestObject { get; set; }

	/// <summary>
	/// Invoked with (progress, started, m_isCreditEvent).
	/// </summary>
	private Action<float, bool, bool> onEventProgress;
	private Action<string> onEventComplete;
	public bool isCleared {
		get {
			return m_accumulatedCredit >= m_requiredCredit;
		}
	}
	public bool isClearedWithFloatingCredit {
		get {
			return m_accumulatedCredit + m_floatingCredit >= m_requiredCredit;
		}
	}
	public void Init(){
		isInitialized = true;
	}
	/*!
	 * \brief Begin event by determining event progress quantities.
	 *
	 * This function will initialize the event's action points to their
	 * reset state, generate event progress quantities on the first time
	 * through, or generate them from save data in the case where the player
	 * has quit in the middle of the room event.
	 *
	 */
	public void StartEvent(string questID) {
		// Set first so that LoadProgress, when resuming, restores per-point state, and so that the
		// final SaveProgress writes.
		started = true;
		// LoadProgress later compares this stored quest ID with
		// RoomInstanceManager.CurrentQuestRoom before restoring.
		SaveManager.Save(questSaveKey, questID, "savefile");
		CurrentEvent storedEvent = TELNELINGateway.instance.GetEvent(EventSaveKey);
		// Credit is resumed only when the gateway holds an active record for this event.
		if (storedEvent == null || !storedEvent.active) {
			m_accumulatedCredit = 0;
		} else {
			m_accumulatedCredit = storedEvent.accumulatedCredit;
		}
		m_floatingCredit = 0;
		if (m_disabledActionPoints == null) {
			m_disabledActionPoints = new List<ActionPoint>();
		}
		m_disabledActionPoints.Clear();
		// Every point starts as disabled, so the enable calls below draw from the full set.
		m_disabledActionPoints.AddRange(m_actionPoints);

		QuestMessage.SendBasicQuestMessage("Start Action Sequence", m_eventID, false);
		for (int i = 0; i < m_actionPoints.Length; i++) {
			m_actionPoints[i].Initialize(rootQuestObject);
		}
		if (!m_isCreditEvent) {
			// For example, energy costs 5, 10 and 15 give a required credit of 30.
			m_requiredCredit = 0;
			for (int i = 0; i < m_actionPoints.Length; i++) {
				m_actionPoints[i].isCreditEvent = m_isCreditEvent;
				m_actionPoints[i].isSocialEvent = m_isSocialEvent;
				m_requiredCredit += m_actionPoints[i].energyCost;

			}
		} else {
			for (int i = 0; i < m_actionPoints.Length; i++) {
				m_actionPoints[i].isCreditEvent = m_isCreditEvent;
				m_actionPoints[i].isSocialEvent = m_isSocialEvent;
			}
		}
		m_StartSpawnIndices = new List<byte>();
		// Fresh start: a non-credit event enables all points, and a credit event targets 3 active
		// points, parsing subsets first so START points spawn before random ones.
		if (storedEvent == null || !storedEvent.active) {
			if (!m_isCreditEvent) {
				EnablePortionOfActionPoints(1.0f);
			} else {
				m_NumActionPointsToSpawn = 3;
				SetActionPointSubsets();
				EnableActionPointCount(m_NumActionPointsToSpawn);
				SaveManager.Save(EventSaveKey + "ActionPointsToSpawn", m_NumActionPointsToSpawn, "savefile");
			}
		} else {
			// Resume: the saved target count is restored and LoadProgress tops points up to it.
			// Subsets are parsed only afterwards, so START points play no part in that top-up.
			m_NumActionPointsToSpawn = SaveManager.Load<int>(EventSaveKey + "ActionPointsToSpawn", "savefile");
			LoadProgress();
			SetActionPointSubsets();
		}
		if (m_isCreditEvent) {
			// On a fresh start eventTimer is set only if RegisterCurrentTimer ran earlier, so a
			// credit event started without one completes at once.
			if (eventTimer == null || eventTimer.GetElapsedTime().TotalSeconds < 0) {
				EventComplete();
			}
		}
		SaveProgress();
	}
	/// <summary>
	/// Parses each point's space-separated setting. "SPAWN 2 5 START" adds points 2 and 5 (1-based)
	/// to its subset and marks it as a start point. "AVOID 3" gives it every point except point 3.
	/// "AVOID START" alone marks it as a start point without adding any subset.
	/// </summary>
	private void SetActionPointSubsets() {
		char[] delimiter = new char[]{ ' ' };
		// Add subsets to the APs before we start spawning.
		//      Determine subset to use when spawning 1st AP(s).
		for (int index = 0; index < m_actionPoints.Length; index++) {
			if (m_actionPoints[index] == null) {
				continue;
			}
			string subsetValues = m_actionPoints[index].actionPointSubSetValues;
			if (subsetValues == null) { continue; }
			string[] parsedStrings = subsetValues.Split(delimiter);
			if (parsedStrings[0].Equals("SPAWN", StringComparison.InvariantCultureIgnoreCase)) {
				for (int spawnIndex = 1; spawnIndex < parsedStrings.Length; spawnIndex++) {
					byte simpleIndex = 0;
					if (byte.TryParse(parsedStrings[spawnIndex], out simpleIndex)) {
						simpleIndex--;
						// Only a point that is present is added.
						if (actionPoints[simpleIndex]) {
							m_actionPoints[index].AddToSubsetAPs(actionPoints[simpleIndex]);
						}
					} else if (parsedStrings[spawnIndex].Equals("START", StringComparison.InvariantCultureIgnoreCase)) {
						m_StartSpawnIndices.Add((byte)index);
					}
				}
			} else if (parsedStrings[0].Equals("AVOID", StringComparison.InvariantCultureIgnoreCase)) {
				if (parsedStrings.Length != 2 || !parsedStrings[1].Equals("START", StringComparison.InvariantCultureIgnoreCase)) {
					m_actionPoints[index].AddFullSubSet(actionPoints);
				}
				for (int avoidIndex = 1; avoidIndex < parsedStrings.Length; avoidIndex++) {
					byte simpleIndex = 0;
					if (byte.TryParse(parsedStrings[avoidIndex], out simpleIndex)) {
						simpleIndex--;
						if (actionPoints[simpleIndex]) {
							m_actionPoints[index].RemFromSubsetAPs(actionPoints[simpleIndex]);
						}
					} else if (parsedStrings[avoidIndex].Equals("START", StringComparison.InvariantCultureIgnoreCase)) {
						m_StartSpawnIndices.Add((byte)index);
					}
				}
			} else if (parsedStrings[0].Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase)) {
				Debug.LogWarning("[EventManager::StartEvent] - Spawn Subset not set for " + m_actionPoints[index].name);
			} else {
				Debug.LogError("[EventManager::StartEvent] - ERROR: Starting Spawn Subset parameter not set correctly for " + m_actionPoints[index].name);
			}
		}
	}
	public void ClearDisabledActionPoints() {
		if (m_disabledActionPoints == null) {
			m_disabledActionPoints = new List<ActionPoint>();
		}
		m_disabledActionPoints.Clear();
	}
	/// <summary>
	/// Adds the point without duplicates and does not hide its node. The list must already exist,
	/// which StartEvent or ClearDisabledActionPoints ensures.
	/// </summary>
	public void DissableActionPoint(ActionPoint actionPoint) {
		if (!m_disabledActionPoints.Contains(actionPoint)) {
			m_disabledActionPoints.Add(actionPoint);
		}
	}
	/// <summary>
	/// Reapplies mode flags and the required credit, finds the saved timer, and, when started in
	/// the same quest room or with no current room, rebuilds each point's state from save data.
	/// </summary>
	public void LoadProgress() {
		if (!m_isCreditEvent) {
			m_requiredCredit = 0;
			for (int i = 0; i < m_actionPoints.Length; i++) {
				if (m_actionPoints[i] == null)
				{
					Debug.LogError(string.Format("[EventManager]::ActionPoint {0} is null!", i));
				}
				else
				{
					m_actionPoints[i].isCreditEvent = m_isCreditEvent;
					m_actionPoints[i].isSocialEvent = m_isSocialEvent;
					m_requiredCredit += m_actionPoints[i].energyCost;
				}
			}
		} else {
			for (int i = 0; i < m_actionPoints.Length; i++) {
				if (m_actionPoints[i] == null)
				{
					Debug.LogError(string.Format("[EventManager]::ActionPoint {0} is null!", i));
				}
				else
				{
					m_actionPoints[i].isCreditEvent = m_isCreditEvent;
					m_actionPoints[i].isSocialEvent = m_isSocialEvent;
				}
			}
		}
		if (TriggerSystem.instance.FindTrigger(kEventTimerTriggerID + m_eventID) != null) {
			eventTimerTrigger = TriggerSystem.instance.FindTrigger(kEventTimerTriggerID + m_eventID);
			if(eventTimerTrigger.Conditions.Count > 0) {
				// Only the trigger's first condition is treated as the timer.
				eventTimer = eventTimerTrigger.Conditions[0] as TimedCondition;
				if (eventTimer == null) {
					Debug.LogWarning("RoomEvent::LoadProgress - Could not convert conditional at index 0 to TimedCondition!");
				}
			}
		}

		if (started) {
			if (SaveManager.LoadOrGetDefault<string>(questSaveKey, string.Empty, "savefile") == RoomInstanceManager.CurrentQuestRoom
				|| string.IsNullOrEmpty(RoomInstanceManager.CurrentQuestRoom)) {
				CurrentEvent storedEvent = TELNELINGateway.instance.GetEvent(EventSaveKey);
				if (storedEvent == null || !storedEvent.active) {
					m_accumulatedCredit = 0;
				} else {
					m_accumulatedCredit = storedEvent.accumulatedCredit;
				}
				m_floatingCredit = 0;
				ClearDisabledActionPoints();
				for (int i = 0; i < m_actionPoints.Length; i++) {
					m_actionPoints[i].Initialize(rootQuestObject);
					string progressKey = EventSaveKey + "Progress" + i;
					string activeActionKey = EventSaveKey + "Enabled" + i;
					// A point returns only if it was saved as enabled with a progress value. Fully
					// spent points go back to disabled and hidden, and all others restart at 0 as
					// disabled.
					if (SaveManager.HasData(activeActionKey, "savefile") && SaveManager.Load<bool>(activeActionKey, "savefile") &&
					    SaveManager.HasData(progressKey, "savefile")) {
						float progress = SaveManager.Load<float>(progressKey, "savefile");
						m_actionPoints[i].InitializeNode(progress);
						if (m_actionPoints[i].EnergySpent == m_actionPoints[i].energyCost) {
							m_disabledActionPoints.Add(m_actionPoints[i]);
							m_actionPoints[i].HideNode();
						}
					} else {
						m_actionPoints[i].Progress = 0.0f;
						m_actionPoints[i].HideNode();
						m_disabledActionPoints.Add(m_actionPoints[i]);
					}
				}
				if (m_isCreditEvent) {
					// The loop starts at the active count. For example, with 5 points of which 3
					// are disabled, 2 are active, so a target of 3 enables one random point.
					for (int i = (m_actionPoints.Length - m_disabledActionPoints.Count); i < m_NumActionPointsToSpawn; i++) {
						EnableRandomActionPoint();
					}
				}
				if (onEventProgress != null) {
					onEventProgress.Invoke(progress, started, m_isCreditEvent);
				}
			}
		}
	}
	public void SaveProgress () {
		if (started) {
			Debug.Log("Saving progress: " + m_accumulatedCredit + "/" + m_requiredCredit);
			// Only while started.
			SaveManager.Save(EventSaveKey, m_accumulatedCredit, "savefile");
			for (int i = 0; i < m_actionPoints.Length; i++) {
				if (m_actionPoints[i] != null) {
					SaveActionPoint(m_actionPoints[i], i);
				}
			}
			TELNELINGateway.instance.UpdateEvent(EventSaveKey, m_accumulatedCredit, progress, m_actionPoints.Length);
		}
	}
	private void SaveActionPoint(ActionPoint actionPoint, int i) {
		float percentComplete = actionPoint.Progress;
		SaveManager.Save(EventSaveKey + "Progress" + i, percentComplete, "savefile");
		// Without the list the enabled flag is not written.
		if (m_disabledActionPoints != null) {
			SaveManager.Save(EventSaveKey + "Enabled" + i, !m_disabledActionPoints.Contains(actionPoint), "savefile");
		}
	}
	/// <summary>
	/// Makes up to two add rolls, each passing with probability m_ProbabilityAddActionPoint and
	/// capped at 4, stopping at the first failure. Only when the first roll fails does it make a
	/// single removal roll, floored at 1.
	/// </summary>
	private void ChangeNumActionPointsPhaseOne() {
		bool skip = false;
		float rand;
		//Phase 1 Check
		for (int attempt = 0; attempt < 2; attempt++) {
			rand = UnityEngine.Random.Range(0.0f, 1.0f);
			if (rand > EventManager.m_ProbabilityAddActionPoint) {
				break;
			}
			m_NumActionPointsToSpawn += (m_NumActionPointsToSpawn < 4) ? 1 : 0;
			Debug.Log("[RoomEvent::ChangeNumActionPointsToSpawn] - numAPs++ -> " + m_NumActionPointsToSpawn);
			skip = true;
		}

		if (!skip)
		{
		    rand = UnityEngine.Random.Range(0.0f, 1.0f);
		    if (rand <= EventManager.m_ProbabilityRemActionPoint)
		    {
		        m_NumActionPointsToSpawn -= (m_NumActionPointsToSpawn > 1) ? 1 : 0;
		        Debug.Log("[RoomEvent::ChangeNumActionPointsToSpawn] - numAPs-- -> " + m_NumActionPointsToSpawn);
		    }
		}
	}
	private void ChangeNumActionPointsPhaseTwo() {
		//Phase 2 Chance
		float rand = UnityEngine.Random.Range(0.0f, 1.0f);
		// Places progress between the two phase limits. For example, limits 0.1 and 0.9 with
		// progress 0.5 give norm 0.5. Mathf.Lerp clamps norm to 0..1, so alg moves from the low to
		// the high flip probability.
		float norm = (progressWithFloatingCredit - EventManager.m_AddPhaseLimit) / (EventManager.m_RemPhaseLimit - EventManager.m_AddPhaseLimit);
		float alg = Mathf.Lerp(EventManager.m_PhaseTwoLowFlipProbability, EventManager.m_PhaseTwoHighFlipProbability, norm);
		// A roll at or above alg tries an add; a roll below it tries a removal.
		if (rand >= alg) {
			rand = UnityEngine.Random.Range(0.0f, 1.0f);
			if (rand <= EventManager.m_ProbabilityAddActionPoint) {
				m_NumActionPointsToSpawn += (m_NumActionPointsToSpawn < 4) ? 1 : 0;
				Debug.Log("[RoomEvent::ChangeNumActionPointsToSpawn] - numAPs++ -> " + m_NumActionPointsToSpawn);
			}
		} else {
			rand = UnityEngine.Random.Range(0.0f, 1.0f);
			if (rand <= EventManager.m_ProbabilityRemActionPoint) {
				m_NumActionPointsToSpawn -= (m_NumActionPointsToSpawn > 1) ? 1 : 0;
				Debug.Log("[RoomEvent::ChangeNumActionPointsToSpawn] - numAPs-- -> " + m_NumActionPointsToSpawn);
			}
		}
	}
	/// <summary>
	/// Mirrors phase one: up to two removal rolls, and a single add roll only if the first removal
	/// roll fails.
	/// </summary>
	private void ChangeNumActionPointsPhaseThree() {
		bool skip = false;
		float rand;
		//Phase 3 Check
		for (int attempt = 0; attempt < 2; attempt++) {
			rand = UnityEngine.Random.Range(0.0f, 1.0f);
			if (rand > EventManager.m_ProbabilityRemActionPoint) {
				break;
			}
			m_NumActionPointsToSpawn -= (m_NumActionPointsToSpawn > 1) ? 1 : 0;
			Debug.Log("[RoomEvent::ChangeNumActionPointsToSpawn] - numAPs-- -> " + m_NumActionPointsToSpawn);
			skip = true;
		}
		if (!skip) {
			rand = UnityEngine.Random.Range(0.0f, 1.0f);
			if (rand <= EventManager.m_ProbabilityAddActionPoint) {
				m_NumActionPointsToSpawn += (m_NumActionPointsToSpawn < 4) ? 1 : 0;
				Debug.Log("[RoomEvent::ChangeNumActionPointsToSpawn] - numAPs++ -> " + m_NumActionPointsToSpawn);
			}
		}
	}
	private void ChangeNumActionPointsToSpawn(ActionPoint currentAP) {
		//Phase Check
		//  P1   - 0-10% - rand numAP +1 x0..2
		if (progressWithFloatingCredit <= EventManager.m_AddPhaseLimit) {
			ChangeNumActionPointsPhaseOne();
		//  P3   - 90-100% - rand numAP -1 x0..2
		} else if (progressWithFloatingCredit >= EventManager.m_RemPhaseLimit) {
			ChangeNumActionPointsPhaseThree();
		//  P2   - 10-90% - rand numAP +-(1 x80) x0..2
		} else {
			ChangeNumActionPointsPhaseTwo();
		}
		// The +1 is there because ActionPointExhausted calls this before adding the exhausted
		// point to the disabled list, so that point still counts as active.
		EnableActionPointCount(m_NumActionPointsToSpawn + 1, currentAP);
		
		SaveManager.Save(EventSaveKey + "ActionPointsToSpawn", m_NumActionPointsToSpawn, "savefile");
	}
	/// <summary>
	/// The target number of active points for credit events, starting at 3 and saved under
	/// "ActionPointsToSpawn".
	/// </summary>
	private int m_NumActionPointsToSpawn = 0;
	/// <summary>
	/// count is a target active total, and only the shortfall is enabled. For example, a target of
	/// 4 with 6 points and 3 disabled enables 1, and a target at or below the active count enables
	/// none.
	/// </summary>
	public void EnableActionPointCount(int count, ActionPoint currentAP = null) {
		int apLength = m_actionPoints.Length;
		int apTotal = (apLength - m_disabledActionPoints.Count);
		count -= apTotal;
		for (int i = 0; i < count; i++) {
			if (m_StartSpawnIndices.Count > 0) {
				// START points are drawn at random first. When they run out or an enable fails,
				// the target is reset to the number enabled in this call.
				int rnd = UnityEngine.Random.Range(0, m_StartSpawnIndices.Count);
				int dro = m_StartSpawnIndices[rnd];
				bool end = !EnableSpecificActionPoint(m_StartSpawnIndices[rnd]);
				m_StartSpawnIndices.RemoveAt(rnd);
				if (end || m_StartSpawnIndices.Count == 0) {
					m_NumActionPointsToSpawn = (i + 1);
					Debug.Log("[RoomEvent::EnableActionPointCount] - numAPs== -> " + m_NumActionPointsToSpawn);
					return;
				}
				// Keeps the remaining START indices aligned with the disabled list after the
				// removal shifted its later entries down.
				for (int remIndex = 0; remIndex < m_StartSpawnIndices.Count; remIndex++) {
					if (m_StartSpawnIndices[remIndex] > dro) {
						m_StartSpawnIndices[remIndex]--;
					}
				}
				continue;
			}
			// Random enables stop at the first failure.
			if (!EnableRandomActionPoint(currentAP)) {
				break; //Early out!
			}
		}
		if (m_disabledActionPoints.Count == m_actionPoints.Length) {
			Debug.LogError("RoomEvent::EnableRandomActionPoint - All Action Points disabled!  Double check that Q&M Doc - Action isn't broken.");
		}
	}
	public void EnablePortionOfActionPoints(float percent) {
		int apLength = m_actionPoints.Length;
		// Truncates: 0.5 of 5 points gives 2.
		int apValue = (int)(apLength * percent);
		EnableActionPointCount(apValue);
	}
	public bool EnableSpecificActionPoint(int index) {
		if (m_disabledActionPoints.Count == 0) {
			return false;
		}
		// index refers to the disabled list, not to m_actionPoints.
		ActionPoint actionPoint = m_disabledActionPoints[index];
		m_disabledActionPoints.RemoveAt(index);
		actionPoint.Reset();
		actionPoint.InitializeNode();
		return true;
	}
	/// <summary>
	/// With currentAP, the new point is taken from that point's subset among the disabled ones. If
	/// none is chosen, the active count (treating currentAP as already gone) is below target, and
	/// currentAP has a subset with no spawnable member, the target drops to that count clamped to
	/// 1..4 and false is returned. Otherwise a uniformly random disabled point is enabled.
	/// </summary>
	public bool EnableRandomActionPoint(ActionPoint currentAP = null) {
		if (m_disabledActionPoints == null || m_disabledActionPoints.Count <= 0) {
			Debug.LogWarning("RoomEvent::EnableRandomActionPoint - No remaining action points!");
			return false;
		}
		ActionPoint result = null;
		if (currentAP != null) {
			ActionPoint[] disabledAPs = m_disabledActionPoints.ToArray();
			result = currentAP.SpawnRandomSubsetActionPoint(disabledAPs);
			m_disabledActionPoints.Remove(result);
			if (result) {
				result.Reset();
				result.InitializeNode();
				return true;
			}

			// For example, with 8 points and 5 disabled, 8 − 6 leaves 2 other active points, so a
			// target of 3 becomes 2.
			if ((m_actionPoints.Length - (m_disabledActionPoints.Count+1)) < m_NumActionPointsToSpawn && currentAP.actionPointSubSetCount > 0 && !currentAP.DoesSpawnableSubsetActionPointExist(disabledAPs)) {
				m_NumActionPointsToSpawn = Mathf.Clamp(m_actionPoints.Length - (m_disabledActionPoints.Count+1), 1, 4);
				Debug.Log("[RoomEvent::EnableRandomActionPoint] - numAPs== -> " + m_NumActionPointsToSpawn);
				return false;
			}

		}
		int index = UnityEngine.Random.Range(0, m_disabledActionPoints.Count);
		result = m_disabledActionPoints[index];
		m_disabledActionPoints.RemoveAt(index);
		result.Reset();
		result.InitializeNode();
		return true;
	}
	public void UpdateProgress () {
		if (m_isCreditEvent) {
			// Floating credit reaching the target hides all points by message, while committed
			// credit reaching it completes the event.
			if (isClearedWithFloatingCredit) {
				ActionPointsComplete();
			}
			if (isCleared) {
				EventComplete();
			}
			SaveProgress();
		} else {
			// For non-credit events, progress is rebuilt as the full cost of each disabled point
			// plus the energy spent on each active one. For example, costs 5 (disabled) and 10 (4
			// spent) give 9 of 15.
			float oldProgress = progress;
			m_accumulatedCredit = 0;
			for (int i = 0; i < m_actionPoints.Length; i++) {
				if (m_disabledActionPoints.Contains(m_actionPoints[i])) {
					m_accumulatedCredit += m_actionPoints[i].energyCost;
				} else {
					m_accumulatedCredit += m_actionPoints[i].EnergySpent;
				}
			}
			SaveProgress();
			// Listeners are told only when progress rose.
			if (progress > oldProgress && onEventProgress != null) {
				onEventProgress.Invoke(progress, started, m_isCreditEvent);
			}
			if (m_accumulatedCredit >= m_requiredCredit) {
				EventComplete();
			}
		}
	}
	private void ActionPointsComplete() {
		Message message = new Message("Hide_All_Action_Points");
		MessageCenter.PushMessage(message);
	}
	private void EventComplete() {
		// Guarded by started, so a later call from the timer or from credit after completion does
		// nothing.
		if (started) {
			TriggerSystem.instance.Remove(kEventTimerTriggerID + m_eventID);
			for (int i = 0; i < m_actionPoints.Length; i++) {
				m_actionPoints[i].HideNode();
			}
			if (m_floatingCredit > 0) {
				// Commits any pending floating credit before started is cleared, since
				// SaveProgress writes only while started.
				m_accumulatedCredit += m_floatingCredit;
				m_floatingCredit = 0;
				SaveProgress();
			}
			started = false;
			if (onEventComplete != null) {
				onEventComplete.Invoke(m_eventName);
			}
			ActionSequenceController.CompleteActionSequence(m_eventID);
			QuestMessage.SendBasicQuestMessage("Complete Action Sequence", m_eventID, false);

			TELNELINGateway.instance.SetEventCompleted(EventSaveKey);
		}
	}
	/// <summary>
	/// Replaces any existing timer trigger. Hours become whole seconds, so 1.5 gives 5400. A
	/// non-positive duration only removes the trigger, and when the trigger fires it calls
	/// EventComplete.
	/// </summary>
	public void RegisterCurrentTimer(float durationInHours) {
		if (TriggerSystem.instance.FindTrigger(kEventTimerTriggerID + m_eventID) != null) {
			TriggerSystem.instance.Remove(kEventTimerTriggerID + m_eventID);
		}
		if (durationInHours > 0.0f) {
			int durationInSeconds = (int)TimeSpan.FromHours(durationInHours).TotalSeconds;
			eventTimer = new TimedCondition(durationInSeconds);
			eventTimerTrigger = TriggerSystem.instance.RegisterTrigger(kEventTimerTriggerID + m_eventID, EventComplete, eventTimer);
		}
	}
	public void AddFloatingCredit(int quantity) {
		// Neither method clamps, so floating credit can become negative.
		m_floatingCredit += quantity;
	}
	public void SubtractFloatingCredit(int quantity) {
		m_floatingCredit -= quantity;
	}
	public void AddCredit(int quantity) {
		// Progress is saved and reported before the completion check.
		m_accumulatedCredit += quantity;
		SaveProgress();
		if (onEventProgress != null) {
			onEventProgress.Invoke(progress, started, m_isCreditEvent);
		}
		if (m_isCreditEvent) {
			// Moves credit that was first added as floating, so it is not counted twice in
			// progressWithFloatingCredit.
			SubtractFloatingCredit(quantity);
			if (isCleared) {
				EventComplete();
			}
		} else if (m_accumulatedCredit >= m_requiredCredit) {
			EventComplete();
		}
	}
	public bool CheckFinalQuestCredits(int tokens) {
		// Reports whether adding tokens to committed and floating credit would reach the target.
		return m_accumulatedCredit + tokens + m_floatingCredit >= m_requiredCredit;
	}
	public void ActionPointExhausted(ActionPoint point) {
		// UpdateProgress runs while the point is still active, so non-credit progress counts its
		// EnergySpent. If this completes the event, started turns false and no respawn follows.
		UpdateProgress();
		QuestMessage.SendBasicQuestMessage("Complete Node", point.actionPointID, false);
		if (started) {
			if (m_isCreditEvent) {
				// Runs before the point joins the disabled list, which matches the +1 in
				// ChangeNumActionPointsToSpawn.
				ChangeNumActionPointsToSpawn(point);
			}
			m_disabledActionPoints.Add(point);
			SaveProgress();
		}
	}
	/// <summary>
	/// Returns -1 and logs when the point is not in the array.
	/// </summary>
	private int FindActionPointIndex(ActionPoint actionPoint) {
		for (int i = 0; i < m_actionPoints.Length; i++) {
			if (m_actionPoints[i] == actionPoint) {
				return i;
			}
		}
		Debug.LogError("RoomEvent::FindActionPointIndex - Couldn't find an action point in my array!");
		return -1;
	}
	public void SaveTap(ActionPoint actionPoint) {
		// Saves overall progress, then writes this point's own progress and enabled flag.
		UpdateProgress();
		SaveActionPoint(actionPoint, FindActionPointIndex(actionPoint));
	}
	public void RegisterForEventCredit(Action<float, bool, bool> action) {
		// Each register call should be paired with its deregister call to remove the same
		// delegate.
		onEventProgress += action;
	}
	public void DeregisterForEventCredit(Action<float, bool, bool> action) {
		onEventProgress -= action;
	}
	public void RegisterForEventComplete(Action<string> action) {
		onEventComplete += action;
	}
	public void DeregisterForEventComplete(Action<string> action) {
		onEventComplete -= action;
	}
}
