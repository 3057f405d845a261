/*
 * Forwards a press to its MatchingStiching root, passing its own game object, when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchingSpool : MonoBehaviour {
    public Image ImageHandle;
    public MatchingStiching GameRoot;

    public void OnSpoolDown() {
        if(GameRoot != null) {
            GameRoot.OnSpoolPressed(gameObject);
        }
    }
}
