using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Event bonus ("X UP") dialog shown after an event quest: the bonus cash, experience and spirit
/// and the completion stars earned. Closing it pays the bonus out and runs the quest's callback.
/// </summary>
public class EventBonusPanel : UIPanel
{
	[SerializeField]
	private GenericFlyin m_flyinController;
	[SerializeField]
	private CanvasGroup m_canvasGroup;

	public Button okButton;
	public Text headerText;
	public Text cashAmount;
	public Text experienceAmount;
	public Text spiritAmount;
	public GameObject[] completionStars;

	private int m_Cash;
	private int m_Experience;
	private int m_Spirit;
	private Action m_Callback;
	private string m_QuestName;

	void Awake()
	{
		// Raycasts stay off until the dialog is shown, so the hidden panel does not swallow touches.
		m_canvasGroup.blocksRaycasts = false;
	}

	public void ShowDialog(int cash, int experience, int spirit, int completionStars, Action callback, string questName, bool isSocialQuest)
	{
		m_Cash = cash;
		m_Experience = experience;
		m_Spirit = spirit;
		m_Callback = callback;
		m_QuestName = questName;

		headerText.text = Localizer.GetLocalizedString(isSocialQuest ? "$event_bonus_social_header" : "$event_bonus_header");
		cashAmount.text = "+" + cash;
		experienceAmount.text = "+" + experience;
		spiritAmount.text = "+" + spirit;
		for (int i = 0; i < this.completionStars.Length; ++i)
		{
			this.completionStars[i].SetActive(i < completionStars);
		}

		m_canvasGroup.blocksRaycasts = true;
		m_flyinController.PlayOpen();
		SoundPlayer.instance.PlaySound("window_fly_up");

		MessageCenter.PushMessage("Close VALNEBEX Panel");
		MessageCenter.PushMessage("Close Quest Task Bubbles");
		OnOpened();
	}

	public void CloseButtonPressed()
	{
		// The pickups fly out from the OK button.
		Vector3 origin = Camera.main.ScreenToWorldPoint(okButton.transform.position);
		MainUI.instance.SpawnReward(RewardType.Cash, m_Cash, origin, m_QuestName);
		MainUI.instance.SpawnReward(RewardType.Experience, m_Experience, origin, m_QuestName);
		Wallet.instance.Spirit += m_Spirit;

		m_canvasGroup.blocksRaycasts = false;
		m_flyinController.PlayClose();
		SoundPlayer.instance.PlaySound("menu_button_forward");

		Action callback = m_Callback;
		m_Callback = null;
		if (callback != null)
		{
			callback();
		}

		MessageCenter.PushMessage("Update Window Layering");
		Hashtable parameters = new Hashtable();
		parameters.Add("IsEventBonus", true);
		MessageCenter.PushMessage("X UP Dialog Complete", parameters);

		OnClosed();
	}
}
