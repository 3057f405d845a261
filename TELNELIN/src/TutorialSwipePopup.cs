/*
 * Shows a swipe hint whose animator fades in or out on FTUE messages, mirrored horizontally for a
 * right swipe. A separate pair of OPTIONS messages hides and restores the hint through triggers
 * and CanvasGroup alpha. Those messages act only while an FTUE show is in effect, so they never
 * reveal a hint that was not started.
 */
using System;
using UnityEngine;

public class TutorialSwipePopup : MonoBehaviour {
  private const string kFadeInString = "Fade_In";
  private const string kFadeOutString = "Fade_Out";
  private const string kLeftChoice = "LEFT";
  private const string kRightChoice = "RIGHT";

  private Animator m_SwipeAnimator;
  /// <summary>
  /// Set by a valid show and cleared by a hide; gates the OPTIONS handlers.
  /// </summary>
  private bool m_IsAnimationActive;

  private void ActivateSwipe(Message m) {
    string direction = m.GetParameter<string>("Swipe_Direction");
    // LEFT keeps normal scale and RIGHT flips x to -1; any other value returns without showing
    // anything or changing state.
    if (direction.Equals(kLeftChoice, StringComparison.InvariantCultureIgnoreCase)) {
      GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
    } else if (direction.Equals(kRightChoice, StringComparison.InvariantCultureIgnoreCase)) {
      GetComponent<RectTransform>().localScale = new Vector3(-1f, 1f, 1f);
    } else {
      return;
    }
    SetFadeInTrigger();
    // The opposite trigger is reset so that a queued fade-out cannot play after this fade-in.
    ResetFadeOutTrigger();
    m_IsAnimationActive = true;
  }

  private void DeactivateSwipe(Message m) {
    SetFadeOutTrigger();
    ResetFadeInTrigger();
    m_IsAnimationActive = false;
  }

  private void SetFadeInTrigger() {
    m_SwipeAnimator.SetTrigger(kFadeInString);
  }

  private void ResetFadeInTrigger() {
    m_SwipeAnimator.ResetTrigger(kFadeInString);
  }

  private void SetFadeOutTrigger() {
    m_SwipeAnimator.SetTrigger(kFadeOutString);
  }

  private void ResetFadeOutTrigger() {
    m_SwipeAnimator.ResetTrigger(kFadeOutString);
  }

  private void FadeInCanvasGroup(Message m) {
    if (m_IsAnimationActive) {
      SetFadeInTrigger();
      ResetFadeOutTrigger();
      // Alpha is set directly alongside the trigger: 1 here, 0 in FadeOutCanvasGroup.
      GetComponent<CanvasGroup>().alpha = 1f;
    }
  }

  private void FadeOutCanvasGroup(Message m) {
    if (m_IsAnimationActive) {
      SetFadeOutTrigger();
      ResetFadeInTrigger();
      GetComponent<CanvasGroup>().alpha = 0f;
    }
  }

  private void Awake() {
    m_SwipeAnimator = GetComponentInChildren<Animator>();
    MessageCenter.AddListener("Show Swipe FTUE", new Action<Message>(ActivateSwipe));
    MessageCenter.AddListener("Hide Swipe FTUE", new Action<Message>(DeactivateSwipe));
    MessageCenter.AddListener("Show Swipe OPTIONS", new Action<Message>(FadeInCanvasGroup));
    MessageCenter.AddListener("Hide Swipe OPTIONS", new Action<Message>(FadeOutCanvasGroup));
  }

  private void OnDestroy() {
    MessageCenter.RemoveListener("Show Swipe FTUE", new Action<Message>(ActivateSwipe));
    MessageCenter.RemoveListener("Hide Swipe FTUE", new Action<Message>(DeactivateSwipe));
    MessageCenter.RemoveListener("Show Swipe OPTIONS", new Action<Message>(FadeInCanvasGroup));
    MessageCenter.RemoveListener("Hide Swipe OPTIONS", new Action<Message>(FadeOutCanvasGroup));
  }
}
