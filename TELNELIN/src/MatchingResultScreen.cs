/*
 * Its continue button hides this screen and calls DeactivateMatchingStiching on
 * World.instance.minigameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchingResultScreen : MonoBehaviour {
    public Text TitleText;
    public Text DescriptionText;

    public void ContinueButtonPressed() {
        gameObject.SetActive(false);

        World.instance.minigameManager.DeactivateMatchingStiching();
    }
}
