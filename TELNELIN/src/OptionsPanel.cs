using UnityEngine;

/// <summary>
/// The options menu, on the title screen and in game. While it is open the scroll panel is
/// disabled, the swipe hint is hidden, and isOpen tells other panels (the shop, the back button)
/// that it is up.
/// </summary>
public class OptionsPanel : MonoBehaviour
{
	public static bool isOpen { get; private set; }

	[SerializeField]
	private GenericFlyin m_flyinController;
	[SerializeField]
	private AboutPanel m_aboutPanel;

	public void ShowOptions()
	{
		isOpen = true;
		m_flyinController.PlayOpen();
		SendDisableScroll(true);
		MessageCenter.PushMessage("Hide Swipe OPTIONS");
	}

	public void HideOptions()
	{
		isOpen = false;
		m_flyinController.PlayClose();
		SendDisableScroll(false);
		MessageCenter.PushMessage("Show Swipe OPTIONS");
	}

	public void OnCloseAboutScreenCallback()
	{
		m_aboutPanel.gameObject.SetActive(false);
		SoundPlayer.instance.PlayModalSound("menu_select", 1f, 1f);
	}

	static void SendDisableScroll(bool _disable)
	{
		Message message = new Message("Disable_Scroll_Panel");
		message.AddParameter("Disable", _disable);
		MessageCenter.PushMessage(message);
	}
}
