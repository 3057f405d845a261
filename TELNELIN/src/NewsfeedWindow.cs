using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup that shows one newsfeed post from an NPC. It is filled when the player accepts the
/// newsfeed notice and opens once the notice has flown out and nothing else is showing.
/// </summary>
public class NewsfeedWindow : UIPanel
{
	public static NewsfeedWindow instance { get; private set; }

	[SerializeField]
	private GenericFlyin m_flyinController;
	[SerializeField]
	private Text m_Header;
	[SerializeField]
	private Text m_Body;

	private NewsfeedData m_Data;

	public bool IsVisible { get; private set; }

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Initialize(NewsfeedData newsfeed)
	{
		m_Data = newsfeed;
		m_Header.text = MainUI.GetLocalizedNPCName(newsfeed.m_SourceID);
		m_Body.text = MainUI.FindReplaceSpecialTags(Localizer.GetLocalizedString("$" + newsfeed.m_NewsfeedID));
	}

	/// <summary>
	/// Does nothing until a post has been given, or while the window is already up.
	/// </summary>
	public void StartEnterAnimation()
	{
		if (m_Data == null || IsVisible)
		{
			return;
		}

		IsVisible = true;
		m_flyinController.PlayOpen();
		SoundPlayer.instance.PlaySound("window_fly_up");
		OnOpened();
	}

	public void OnClosePressed()
	{
		if (!IsVisible)
		{
			return;
		}

		IsVisible = false;
		m_Data = null;
		m_flyinController.PlayClose();
		SoundPlayer.instance.PlaySound("window_fly_down");
		MessageCenter.PushMessage("Update Window Layering");
		OnClosed();
	}
}
