/*
 * A 2D trigger that shows swipe-tutorial popups. Two messages enable the collider: one stores the
 * popup text, and the other also marks the swipe hint for removal. When a collider whose name is
 * an active swipe popup enters, the stored text is queued, the name removed and the text cleared.
 * When a collider with the level tag (matched case-insensitively) enters while removal is marked,
 * "Hide Swipe FTUE" is pushed. The collider is disabled again once nothing is left pending.
 */
using UnityEngine;
using System;

public class SwipeAnimationTrigger : MonoBehaviour
{
    /// <summary>
    /// Set by the show message and cleared when the tagged level collider is reached; while set,
    /// the collider stays enabled.
    /// </summary>
    private bool m_RemoveSwipeOnCollision = false;

    [SerializeField]
    private string m_SwipeColliderLevelTag = "SwipeCollider";

    /// <summary>
    /// Queued and cleared by the next collision with an active swipe popup name.
    /// </summary>
    private string m_PopupMessageString = string.Empty;

    private void Awake ()
    {
        MessageCenter.AddListener("Show Swipe FTUE", ActivateCameraCollider);
        MessageCenter.AddListener("Set Swipe Tutorial Popup Message", SetPopUpMsgString);
    }

    private void OnDestroy ()
    {
        MessageCenter.RemoveListener("Show Swipe FTUE", ActivateCameraCollider);
        MessageCenter.RemoveListener("Set Swipe Tutorial Popup Message", SetPopUpMsgString);
    }

    private void SetPopUpMsgString (Message m)
    {
        m_PopupMessageString = m.GetParameter<string>("Popup_Message");
        collider2D.enabled = true;
    }

    private void ActivateCameraCollider (Message m)
    {
        collider2D.enabled = true;
        m_RemoveSwipeOnCollision = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (World.instance.CheckActiveSwipePopupName(other.name))
        {
            GenericMessagePopup.instance.QueueMessage(m_PopupMessageString, null, null, string.Empty, string.Empty, null, string.Empty, null, true);

            World.instance.RemoveActiveSwipePopupName(other.name);
            m_PopupMessageString = string.Empty;

            // While a swipe hint still awaits removal, the collider stays on so the tagged level
            // collider can still be detected.
            if (!m_RemoveSwipeOnCollision)
            {
                collider2D.enabled = false;
            }
        }
        else
        {
            Debug.LogWarning("[SwipeAnimationTrigger::OnTriggerEnter2D] - Name doesn't exist in Active Swipe Popups: " + other.name);
        }

        if (other.tag.Equals(m_SwipeColliderLevelTag, StringComparison.InvariantCultureIgnoreCase)
            && m_RemoveSwipeOnCollision)
        {
            MessageCenter.PushMessage(new Message("Hide Swipe FTUE"));
            m_RemoveSwipeOnCollision = false;

            // If popup text was set but not yet consumed, the collider stays on for it.
            if (m_PopupMessageString.Equals(string.Empty, StringComparison.InvariantCultureIgnoreCase))
            {
                collider2D.enabled = false;
            }
        }
    }
}
