/*
 * Requests a layout rebuild of this object's RectTransform every LateUpdate, so its layout is
 * recomputed each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LateUpdateLayoutGroup : MonoBehaviour
{
    void LateUpdate()
    {
        LayoutRebuilder.MarkLayoutForRebuild( this.transform as RectTransform );
    }
}
