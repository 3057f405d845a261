/*
 * Shows a full-screen message-of-the-day panel under the main UI and announces its opening and
 * closing through the message center. Closing the panel directly and returning from the closet
 * both run DisableMenu. GoToCloset only hides the panel, so IsDisplaying stays true until the
 * "Closet_Closed" message arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateDialogMotdPanel : MonoBehaviour  
{
    private GameObject m_DressupRoot;
    private bool m_IsDisplaying = false;

    public bool IsDisplaying
    {
        get { return m_IsDisplaying; }
    }

    public void OnClosetButtonPress()
    {
        GoToCloset();
        SoundPlayer.instance.PlaySound("menu_select");
        SoundPlayer.instance.PlaySound("menu_button_back");
    }

    public void OnCloseButtonPress()
    {
        gameObject.SetActive(false);
        DisableMenu();
        SoundPlayer.instance.PlaySound("menu_button_forward");
        SoundPlayer.instance.PlaySound("menu_button_back");
    }

    public void Initialize()
    {
        gameObject.layer = LayerMask.NameToLayer("UI");
        gameObject.transform.parent = MainUI.instance.transform;
        // Puts the panel second to last among MainUI's children; with 5 children it lands at index
        // 3.
        gameObject.transform.SetSiblingIndex(gameObject.transform.parent.childCount - 2);

        RectTransform rect = this.GetComponent<RectTransform>();

        // The anchors span the whole parent and the zero offsets make the panel fill it.
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.localPosition = new Vector3(0, 0, 1);
        rect.offsetMin = Vector3.zero;
        rect.offsetMax = Vector3.zero;
        rect.localScale = Vector3.one;

        EnableMenu();
    }

    public void EnableMenu()
    {
        MessageCenter.PushMessage("MotD_Opened");
        MessageCenter.PushMessage("Close VALNEBEX Panel");
        MessageCenter.PushMessage("Close Quest Task Bubbles");

        m_IsDisplaying = true;
        gameObject.SetActive(true);
    }

    private void Awake()
    {
        MessageCenter.AddListener("Closet_Closed", OnClosetClosed);
    }

    private void OnDestroy()
    {
        MessageCenter.RemoveListener("Closet_Closed", OnClosetClosed);
    }

    private void Start()
    {
        // Fetched in Start, so GoToCloset relies on Start having run first.
        m_DressupRoot = MainUI.instance.dressUpRoot;
    }

    private void DisableMenu()
    {
        m_IsDisplaying = false;

        MessageCenter.PushMessage("MotD_Closed");
        MessageCenter.PushMessage("Update Window Layering");
        MessageCenter.PushMessage("Open Quest Task Bubbles");
    }

    private void GoToCloset()
    {
        gameObject.SetActive(false);
        m_DressupRoot.SetActive(true);
    }

    private void OnClosetClosed(Message m)
    {
        DisableMenu();
    }
}
