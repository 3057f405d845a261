/*
 * Shows and hides tutorial arrows on the dress-up screen in response to broadcast messages. Awake
 * subscribes two handlers to the message center and OnDestroy removes them, so the handlers are
 * active only while the component exists. Each handler reads the arrow name from the message and
 * finds the first entry whose popup object name matches it, ignoring case. It then forwards the
 * request to the dress-up screen, and a name with no match does nothing.
 */
using UnityEngine;


// Attach this script as a child to DressUpScreen so that it can show/hide bouncing arrows as specific requested for FTUE
public class FTUEClothingArrowManager : MonoBehaviour
{
    public ArrowToHandle[] arrowsToHandle;

    [SerializeField] private DressupScreen  m_DressUpRoot;

    [System.Serializable]
    public class ArrowToHandle
    {
        public TutorialArrowPopup tutorialArrowPopup;
        /// <summary>
        /// Clothing identifiers passed to the dress-up screen when this entry's arrow is shown.
        /// </summary>
        public string[] relatedClothing;
    }


    void Awake()
    {
        MessageCenter.AddListener("Show Arrow FTUE", CheckForActivateArrow);
        MessageCenter.AddListener("Hide Arrow FTUE", CheckForDeactivateArrow);
    }


    void OnDestroy()
    {
        MessageCenter.RemoveListener("Show Arrow FTUE", CheckForActivateArrow);
        MessageCenter.RemoveListener("Hide Arrow FTUE", CheckForDeactivateArrow);
    }

    private void CheckForActivateArrow(Message message)
    {
        string obtainedParameter = message.GetParameter<string>("Arrow_Name");

        for (var i = 0; i < arrowsToHandle.Length; i++)
        {
            if (arrowsToHandle[i].tutorialArrowPopup.name.Equals(obtainedParameter, System.StringComparison.InvariantCultureIgnoreCase))
            {
                m_DressUpRoot.ShowArrowsFTUE(arrowsToHandle[i].relatedClothing, obtainedParameter);
                break;
            }
        }
    }



    private void CheckForDeactivateArrow(Message message)
    {
        string obtainedParameter = message.GetParameter<string>("Arrow_Name");

        for (var i = 0; i < arrowsToHandle.Length; i++)
        {
            if (arrowsToHandle[i].tutorialArrowPopup.name.Equals(obtainedParameter, System.StringComparison.InvariantCultureIgnoreCase))
            {
                // Hiding passes only the arrow name; the clothing list is used only when showing.
                m_DressUpRoot.HideArrowsFTUE(obtainedParameter, false);
                break;
            }
        }
    }
}
