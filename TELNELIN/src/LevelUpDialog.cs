using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The UI Screen that will show up when you level up.
/// </summary>
public class LevelUpDialog : UIPanel
{
    #region Variables (private)
    [SerializeField]
    private GenericFlyin m_flyinController;
    [SerializeField]
    private CanvasGroup m_canvasGroup;

    private int cashReward = 0;
    private int energyReward = 0;
    private int gemReward = 0;
    #endregion

    #region Variables (public)
    public Button okButton;
    public Text cashAmount;
    public Text gemAmount;
	
	[DBValue(typeof(AudioClipAsset), "Level Up sound", true)]
	public string levelUpSound;
	#endregion
	
	void Awake()
	{
		if (m_flyinController == null)
        {
            Debug.LogError("LevelUpDialog::Awake - Flyin Controller is null!  Please connect a Generic Flyin Component!");
        }
        
        if (m_canvasGroup != null)
        {
            m_canvasGroup.blocksRaycasts = false;
        }
        else
        {
            Debug.LogError("LevelUpDialog::Awake - Canvas Group is null!  Please connect a Canvas Group Component!");
        }
	}
	
    #region Public API

    /// <summary>
    /// Show the dialog for showing the level up.
    /// </summary>
    public void ShowDialog(int level, int cash, int energy, int gems)
    {
        // Must be set before the open animation so the dialog takes input; Awake leaves it off.
        m_canvasGroup.blocksRaycasts = true;
        m_flyinController.PlayOpen();

        cashReward = cash;
        energyReward = energy;
        gemReward = gems;

        cashAmount.text = "+" + cash;
        gemAmount.text = "+" + gems;
		
		SoundPlayer.QuickPlaySFX(levelUpSound, false);

        MessageCenter.PushMessage("Close VALNEBEX Panel");
        MessageCenter.PushMessage("Close Quest Task Bubbles");
    }

    /// <summary>
    /// Spawn the reward that will show up when the user selects OK.
    /// </summary>
    /// <param name="rewardType">The type of reward to spawn into the scene.</param>
    /// <param name="rewardAmount">The amount of that type of reward to spawn</param>
    private void SpawnAndSetReward(RewardType rewardType, int rewardAmount)
    {        
        // The OK button's screen position is turned into a world point so the rewards fly out from
        // the button.
        MainUI.instance.SpawnReward(rewardType, rewardAmount, Camera.main.ScreenToWorldPoint(okButton.transform.position), string.Empty);
    }

    /// <summary>
    /// Handle the button - blow up the rewards, adjust the value in the wallet, and then close the ui
    /// </summary>
    public void CloseButtonPressed()
    {
        SpawnAndSetReward(RewardType.Cash, cashReward);
        SpawnAndSetReward(RewardType.Gems, gemReward);
        SpawnAndSetReward(RewardType.Energy, energyReward);

        // The rewards were queued in the wallet; the negated amounts remove them from the queue
        // now that they are spawned.
        Wallet.instance.AdjustQueuedRewards(0, -cashReward, -energyReward, -gemReward, 0);

        m_canvasGroup.blocksRaycasts = false;
        m_flyinController.PlayClose();
		
		SoundPlayer.instance.PlaySound("menu_button_forward");

        MessageCenter.PushMessage("Update Window Layering");

        Hashtable ht = new Hashtable();
        // False tells the legend panel this was not an event bonus, which it stores as its closed
        // flag.
        ht.Add("IsEventBonus", false);
        MessageCenter.PushMessage("X UP Dialog Complete", ht);

        this.OnClosed();
    }
    #endregion
}
