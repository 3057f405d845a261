/*
 * Marks the sibling Image fully dirty every LateUpdate, forcing its layout, mesh and material to
 * rebuild each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LateUpdateAnimation : MonoBehaviour {

    void LateUpdate () {
        Image image = GetComponent<Image>();
        image.SetAllDirty();
    }
}
