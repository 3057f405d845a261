/*
 * Extends the UI graphic raycaster so a tagged sidebar bubble button can "pass" a tap through to
 * the world behind the canvas. During normal UI raycasts it remembers the first tagged hit that
 * has a Button, together with that pointer event, and still hands every hit on unchanged.
 * CheckForActionPoint later raycasts again at the remembered position through the current room's
 * EventRaycaster. Raycast blocking on the controlled canvas group is switched off for that
 * raycast. It then forwards pointer down or up to an EventTrigger found there, or opens the
 * starter pack panel. A "Test Close Quest Sidebar Bubble" message makes it raycast for an
 * ExitPoint and decide whether to push a close-bubble message. All three raycasts share one
 * scratch hit list, and both checks clear the remembered button and event data when they finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using elveNex;

public class PassThroughRaycaster : GraphicRaycaster
{
    /// <summary>
    /// Each hit object is compared against every tag in this array; a match marks it as a
    /// pass-through bubble.
    /// </summary>
    [SerializeField]
    private string[] m_PassThroughUIComponentTags = null;
    /// <summary>
    /// Its blocksRaycasts is set false around each secondary raycast so the canvas does not swallow
    /// the ray, then set back to true whatever it was before.
    /// </summary>
    [SerializeField]
    private CanvasGroup m_ControlledCanvasGroup = null;

    /// <summary>
    /// Non-null means a bubble tap is pending a check; the Raycast override sets it and both checks
    /// clear it.
    /// </summary>
    private Button m_CurrentSideBarBubbleButton = null;
    /// <summary>
    /// The stored reference's position is read when a check runs, so it reflects that event object
    /// at check time.
    /// </summary>
    private PointerEventData m_LastPointerEventData = null;
    /// <summary>
    /// Trigger that has received (or is waiting for) a pointer down; it stays set across calls
    /// until a pointer-up check sends OnPointerUp and clears it.
    /// </summary>
    private EventTrigger m_LastActionPointTrigger = null;
    /// <summary>
    /// True when the last UI raycast on this canvas hit anything; a release with no world trigger
    /// opens the starter pack panel only in that case.
    /// </summary>
    private bool m_IsRayColliding = false;

    /// <summary>
    /// Scratch list reused by the override and by both secondary raycasts, so each clears it first
    /// and nothing may hold on to its contents between calls.
    /// </summary>
    private List<RaycastResult> m_NewHits = new List<RaycastResult>();

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        m_NewHits.Clear();
        // Hits go into the scratch list first so they can be inspected, then all are appended to
        // the caller's list below.
        base.Raycast(eventData, m_NewHits);

        m_IsRayColliding = m_NewHits.Count > 0;

        // Once a button is held, the outer loop stops after the first hit whether or not it was
        // tagged. So on later raycasts only the first hit can refresh the stored event data.
        foreach (RaycastResult result in m_NewHits)
        {
            foreach (string passThroughTag in m_PassThroughUIComponentTags)
            {
                if (result.gameObject.CompareTag(passThroughTag))
                {
                    // A tagged object without a Button gives null here, so scanning continues to
                    // the next hit.
                    if (!m_CurrentSideBarBubbleButton)
                    {
                        m_CurrentSideBarBubbleButton = result.gameObject.GetComponent<Button>();
                        m_LastPointerEventData = eventData;
                    }
                    else
                    {
                        m_LastPointerEventData = eventData;
                    }
                    break;
                }
            }
            if (m_CurrentSideBarBubbleButton)
            {
                break;
            }
        }

        resultAppendList.AddRange(m_NewHits);
    }

    /// <summary>
    /// Meant to be called with false on press and true on release. If a trigger is found and none
    /// is stored, it is stored (and on a press sent OnPointerDown), and the method returns. That
    /// early return leaves the button and event data set for the release call. On release with
    /// nothing new found, it either opens the starter pack panel or sends OnPointerUp to the stored
    /// trigger and clears it.
    /// </summary>
    public void CheckForActionPoint(bool checkForPointerUp = true)
    {
        if (m_CurrentSideBarBubbleButton)
        {
            // A fresh event with no EventSystem; only the remembered position is copied over.
            PointerEventData newEventData = new PointerEventData(null);
            newEventData.position = m_LastPointerEventData.position;

            m_NewHits.Clear();

            if (m_ControlledCanvasGroup)
            {
                m_ControlledCanvasGroup.blocksRaycasts = false;
                // Relies on the current room having an EventRaycaster component.
                World.instance.currentRoom.GetComponent<EventRaycaster>().Raycast(newEventData, m_NewHits);
                m_ControlledCanvasGroup.blocksRaycasts = true;

                foreach (RaycastResult result in m_NewHits)
                {
                    // The EventTrigger is looked up on the hit object's parent, not on the hit
                    // object itself.
                    EventTrigger tempTrigger = result.gameObject.transform.parent.GetComponent<EventTrigger>();
                    if (tempTrigger && !m_LastActionPointTrigger)
                    {
                        m_LastActionPointTrigger = tempTrigger;

                        if (!checkForPointerUp)
                        {
                            m_LastActionPointTrigger.OnPointerDown(newEventData);
                        }

                        return;
                    }
                }

                // On a press nothing more happens here; only a release opens the panel or sends
                // pointer up.
                if (checkForPointerUp)
                {
                    if (!m_LastActionPointTrigger && m_IsRayColliding)
                    {
                        MainUI.instance.StarterPackPanelOpen();
                    }
                    else if (m_LastActionPointTrigger)
                    {
                        m_LastActionPointTrigger.OnPointerUp(newEventData);
                        m_LastActionPointTrigger = null;
                    }
                }
            }
            else
            {
                Debug.LogError("[PassThroughRayCaster::CheckForActionPoint] - ERROR: Controlled Canvas Group NOT SET!");
            }

            m_CurrentSideBarBubbleButton = null;
            m_LastPointerEventData = null;
        }
        else
        {
            Debug.LogError("[PassThroughRayCaster::CheckForActionPoint] - ERROR: Current Sidebar Button NOT SET!");
        }
    }

    /// <summary>
    /// Returns 0 when there is no button or no ExitPoint is hit, 1 when the first hit exit is
    /// locked, and otherwise its exit count. For example, an unlocked exit with three exits gives
    /// 3. Without the canvas group no raycast is made, the list stays empty, and the result is 0.
    /// </summary>
    private int ShootRayToFindLayeredUIComponent(PointerEventData eventData, Button relatedButton)
    {
        if (!relatedButton)
        {
            return 0;
        }

        m_NewHits.Clear();

        if (m_ControlledCanvasGroup)
        {
            m_ControlledCanvasGroup.blocksRaycasts = false;
            Camera.main.GetComponent<Physics2DRaycaster>().Raycast(eventData, m_NewHits);
            m_ControlledCanvasGroup.blocksRaycasts = true;
        }
        else
        {
            Debug.LogError("[PassThroughRayCaster::ShootRayThroughButtonUIComponent] - ERROR: Controlled Canvas Group NOT SET!");
        }

        foreach (RaycastResult result in m_NewHits)
        {
            ExitPoint exitPoint = result.gameObject.GetComponent<ExitPoint>();
            if (exitPoint)
            {
                // weird hack for exits locked by quests - moving into the room added a new quest so doors are locked until hud update
                exitPoint.Interact();
                if (!exitPoint.exitIsUnlocked)
                {
                    return 1;
                }
                return exitPoint.exits.Length;
            }
        }

        return 0;
    }

    /// <summary>
    /// With no stored event data, the ray is cast from the default position of a new event. A
    /// result of 1 (a locked exit, or an unlocked one with a single exit) pushes nothing. A result
    /// of 0 passes the quest key on, and 2 or more passes an empty key.
    /// </summary>
    private void CheckForDoorButtonHUD(Message message)
    {
        string desiredQuestName = message.GetParameter<string>("Quest_Key");

        PointerEventData newEventData = new PointerEventData(null);
        if (m_LastPointerEventData != null)
        {
            newEventData.position = m_LastPointerEventData.position;
        }

        int exitCountResult = ShootRayToFindLayeredUIComponent(newEventData, m_CurrentSideBarBubbleButton);
        if (exitCountResult != 1)
        {
            Message closeSidebarBubbleMessage = new Message("Confirm Close Quest Sidebar Bubble");
            closeSidebarBubbleMessage.AddParameter("Quest_Key",  exitCountResult > 1 ? string.Empty : desiredQuestName);
            MessageCenter.PushMessage(closeSidebarBubbleMessage);
        }

        m_CurrentSideBarBubbleButton = null;
        m_LastPointerEventData = null;
    }

    private void Start()
    {
        // Paired with the removal in OnDestroy so the destroyed object is not called back.
        MessageCenter.AddListener("Test Close Quest Sidebar Bubble", CheckForDoorButtonHUD);
    }

    private void OnDestroy()
    {
        MessageCenter.RemoveListener("Test Close Quest Sidebar Bubble", CheckForDoorButtonHUD);
    }
}
