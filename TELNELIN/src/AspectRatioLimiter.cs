/*
 * Every frame, compares the screen's width-to-height ratio with a set range. When the ratio is
 * outside that range, it shows the background with the too-wide or too-narrow sprite; inside the
 * range, it hides the background.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioLimiter : MonoBehaviour {

    public float minWidthToHeightRatio;
    public float maxWidthToHeightRatio;

    public Sprite tooNarrowSprite;
    public Sprite tooWideSprite;
    public Image image;
    public GameObject background;

    private float cachedRatio = 0f;

    void Awake() {
        CheckRatio();
    }

    void Update() {
        CheckRatio();
    }

    void CheckRatio() {

        float currentRatio = (float)Screen.width/(float)Screen.height;
        // Skips all work while the ratio is unchanged. cachedRatio starts at 0, so the first check
        // with a nonzero screen width applies a state.
        if (currentRatio.Equals(cachedRatio)) return;
        cachedRatio = currentRatio;

        if (currentRatio > maxWidthToHeightRatio) {
            image.sprite = tooWideSprite;
            background.SetActive(true);
        }
        else if (currentRatio < minWidthToHeightRatio) {
            image.sprite = tooNarrowSprite;
            background.SetActive(true);
        }
        else {
            background.SetActive(false);
        }
    }

}
