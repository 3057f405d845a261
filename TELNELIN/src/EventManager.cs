using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The room events (action sequences) of one room. When the room is entered, or when a quest
/// starts a sequence while the room is current, the matching event starts; its begin, progress
/// and completion are passed on to the listeners (zone flyout, characters, buttons).
/// </summary>
public class EventManager : MonoBehaviour
{
    // Tuning of how many action points stay spawned during a credit event (read by RoomEvent).
    public static float m_ProbabilityAddActionPoint = 0.5f;
    public static float m_ProbabilityRemActionPoint = 0.5f;
    public static float m_AddPhaseLimit = 0.1f;
    public static float m_RemPhaseLimit = 0.9f;
    public static float m_PhaseTwoLowFlipProbability = 0.2f;
    public static float m_PhaseTwoHighFlipProbability = 0.8f;

    [SerializeField]
    private RoomEvent[] m_events = new RoomEvent[0];

    public RoomEvent currentEvent { get; private set; }

    public bool Running
    {
        get { return currentEvent != null && currentEvent.started; }
    }

    private Action<float, bool, bool> onEventCredit;
    private Action<string, bool, TimedCondition, Trigger> onEventBegin;
    private Action<string> onEventComplete;

    /// <summary>
    /// Called by the room on enter: starts the first event whose sequence a quest is running.
    /// </summary>
    public void StartActiveSequences()
    {
        foreach (RoomEvent roomEvent in m_events)
        {
            if (ActionSequenceController.GetActionSequence(roomEvent.m_eventID) != null)
            {
                StartActionSequence(roomEvent.m_eventID);
            }
        }
    }

    /// <summary>
    /// Starts the room's event for a running sequence; one event runs at a time.
    /// </summary>
    public void StartActionSequence(string actionSequenceID)
    {
        ActionSequenceController.Sequence sequence = ActionSequenceController.GetActionSequence(actionSequenceID);
        RoomEvent roomEvent = Array.Find(m_events, e => string.Equals(e.m_eventID, actionSequenceID, StringComparison.InvariantCultureIgnoreCase));
        if (Running || sequence == null || roomEvent == null)
        {
            return;
        }

        if (currentEvent != null)
        {
            currentEvent.DeregisterForEventCredit(OnEventCredit);
            currentEvent.DeregisterForEventComplete(OnEventComplete);
        }
        currentEvent = roomEvent;
        roomEvent.rootQuestObject = sequence.quest;
        int.TryParse(sequence.quest[QuestDataHeaders.kHeaderQuestCurrencyRequired], out roomEvent.m_requiredCredit);
        int.TryParse(sequence.quest[QuestDataHeaders.kHeaderQuestCurrencyBonusThreshold], out roomEvent.m_bonusThreshold);
        roomEvent.m_isCreditEvent = roomEvent.m_requiredCredit > 0;
        roomEvent.m_isSocialEvent = sequence.quest[QuestDataHeaders.kHeaderCategory] == "Social";
        roomEvent.Init();
        roomEvent.RegisterForEventCredit(OnEventCredit);
        roomEvent.RegisterForEventComplete(OnEventComplete);

        // The timer counts from when the quest started the sequence, so a later visit gets what
        // is left of it.
        float hours;
        if (float.TryParse(sequence.quest[QuestDataHeaders.kHeaderQuestDurationHours], NumberStyles.Number, CultureInfo.InvariantCulture, out hours))
        {
            roomEvent.RegisterCurrentTimer(hours - (float)(TimeManager.Now - sequence.startTime).TotalHours);
        }

        roomEvent.StartEvent(sequence.quest.questKey);

        if (roomEvent.started && onEventBegin != null)
        {
            onEventBegin(roomEvent.m_eventName, roomEvent.m_isCreditEvent, roomEvent.eventTimer, roomEvent.eventTimerTrigger);
        }
    }

    public void ActionPointExhausted(ActionPoint actionPoint)
    {
        if (currentEvent != null)
        {
            currentEvent.ActionPointExhausted(actionPoint);
        }
    }

    /// <summary>
    /// A released tap acts on the topmost interactable it hit.
    /// </summary>
    public void ApplyTappedObjectList(List<RaycastResult> newHits)
    {
        foreach (RaycastResult hit in newHits)
        {
            InteractableBase target = hit.gameObject != null ? hit.gameObject.GetComponentInParent<InteractableBase>() : null;
            if (target != null && target.canInteract)
            {
                target.Interact();
                return;
            }
        }
    }

    public void RegisterForEventCredit(Action<float, bool, bool> eventProgress)
    {
        onEventCredit += eventProgress;
    }

    public void RegisterForEventBegin(Action<string, bool, TimedCondition, Trigger> eventBegin)
    {
        onEventBegin += eventBegin;
    }

    public void DeregisterForEventBegin(Action<string, bool, TimedCondition, Trigger> eventBegin)
    {
        onEventBegin -= eventBegin;
    }

    public void RegisterForEventComplete(Action<string> eventComplete)
    {
        onEventComplete += eventComplete;
    }

    public void DeregisterForEventComplete(Action<string> eventComplete)
    {
        onEventComplete -= eventComplete;
    }

    private void OnEventCredit(float progress, bool started, bool isCreditEvent)
    {
        if (onEventCredit != null)
        {
            onEventCredit(progress, started, isCreditEvent);
        }
    }

    private void OnEventComplete(string eventName)
    {
        if (onEventComplete != null)
        {
            onEventComplete(eventName);
        }
    }

    private void OnDestroy()
    {
        if (currentEvent != null)
        {
            currentEvent.DeregisterForEventCredit(OnEventCredit);
            currentEvent.DeregisterForEventComplete(OnEventComplete);
        }
    }
}
