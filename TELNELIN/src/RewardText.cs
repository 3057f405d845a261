/*
 * When the fired entity is a Reward with a nonzero quantity, shows its signed amount on the
 * TextMesh and triggers the Interact animation; a zero quantity or a non-Reward entity changes
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class RewardText : MonoBehaviour, IInteractionEvent {
	public void FireEvent(EntityBase e){
		if(e is Reward){
			Reward reward = e as Reward;

			int amt = reward.quantity;
			TextMesh mTextMesh = GetComponent<TextMesh>();
			Animator mAnimator = GetComponent<Animator>();
	
			if(amt > 0){
				mTextMesh.text = "+" + Mathf.Abs(amt);
				mAnimator.SetTrigger("Interact");
			} else if(amt < 0){
				// Abs removes the value's own sign, so a quantity of -5 shows as "-5", not "--5".
				mTextMesh.text = "-" + Mathf.Abs(amt);
				mAnimator.SetTrigger("Interact");
			}
		}
	}
}
