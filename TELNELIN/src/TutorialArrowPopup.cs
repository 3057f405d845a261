/*
 * Shows and hides a named tutorial arrow through animator triggers. It reacts to show and hide
 * messages addressed to its GameObject name, compared case-insensitively. A show can schedule an
 * automatic fade-out after a delay; a hide cancels that pending fade-out first.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialArrowPopup : MonoBehaviour {
  private const string kFadeInString = "Fade_In";
  private const string kFadeOutString = "Fade_Out";

  public float timeDelay;
  private Animator m_ArrowAnimator;
  public bool recieveScriptMessages = true;

  public void ActivateArrow(Message m) {
    string arrowName = m.GetParameter<string>("Arrow_Name");
    if (arrowName.Equals(name, StringComparison.InvariantCultureIgnoreCase)) {
      // A positive inspector delay wins; otherwise Delay_Time from the message is stored, so later
      // activations reuse it without rereading the message.
      timeDelay = timeDelay <= 0f ? m.GetParameter<float>("Delay_Time") : timeDelay;
      SetFadeInTrigger();
      if (timeDelay > 0f) {
        // Started by name so that DeactivateArrow and OnDestroy can stop it by the same name.
        StartCoroutine("DeactivateArrowDelay");
      }
    }
  }

  public void DeactivateArrow(Message m) {
    string arrowName = m.GetParameter<string>("Arrow_Name");
    if (arrowName.Equals(name, StringComparison.InvariantCultureIgnoreCase)) {
      StopCoroutine("DeactivateArrowDelay");
      SetFadeOutTrigger();
    }
  }

  private void SetFadeInTrigger() {
    if (!m_ArrowAnimator)
      return;
    m_ArrowAnimator.SetTrigger(kFadeInString);
    // Clearing the opposite trigger keeps a stale pending fade-out from firing right after the
    // fade-in.
    m_ArrowAnimator.ResetTrigger(kFadeOutString);
  }

  private void SetFadeOutTrigger() {
    if (!m_ArrowAnimator)
      return;
    m_ArrowAnimator.SetTrigger(kFadeOutString);
    m_ArrowAnimator.ResetTrigger(kFadeInString);
  }

  public bool IsActive {
    get {
      if (!m_ArrowAnimator)
        return false;
      // Active means layer 0 is in any state other than Invisible.
      return !m_ArrowAnimator.GetCurrentAnimatorStateInfo(0).IsName("Invisible");
    }
  }

  private void Awake() {
    m_ArrowAnimator = GetComponentInChildren<Animator>();
    if (recieveScriptMessages) {
      MessageCenter.AddListener("Show Arrow FTUE", new Action<Message>(ActivateArrow));
      MessageCenter.AddListener("Hide Arrow FTUE", new Action<Message>(DeactivateArrow));
    }
  }

  private void OnDestroy() {
    if (recieveScriptMessages) {
      MessageCenter.RemoveListener("Show Arrow FTUE", new Action<Message>(ActivateArrow));
      MessageCenter.RemoveListener("Hide Arrow FTUE", new Action<Message>(DeactivateArrow));
    }
    StopCoroutine("DeactivateArrowDelay");
  }

  private IEnumerator DeactivateArrowDelay() {
    yield return new WaitForSeconds(timeDelay);
    SetFadeOutTrigger();
  }
}
