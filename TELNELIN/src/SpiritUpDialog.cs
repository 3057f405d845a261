using UnityEngine;
using System.Collections;

using UnityEngine.UI;

/// <summary>
/// Rank-up reward dialog; the rewards it shows stay queued in the wallet until the close button
/// pays them out.
/// </summary>
public class SpiritUpDialog : UIPanel 
{
    [SerializeField]
    private GenericFlyin    m_flyinController;              // controller for fly-in animations
    [SerializeField]
    private CanvasGroup	    m_canvasGroup;					// The root group for this prompt
    private int cashReward;									
    private int energyReward;
    private int gemReward;
    public Button okButton;
    public Text congratulationsText;						// The text that says congratulations
    public Text cashAmount;									// Earned cash text
    public Text gemAmount;									// Earned gem text

    [DBValue(typeof(AudioClipAsset), "Legend Up sound", true)]
    public string legendUpSound;                             // "You leveled up!" sound

    void Awake()
    {
        if( m_flyinController == null )
        {
            Debug.LogError("SpiritUpDialog::Awake - Flyin Controller is null!  Please connect a Generic Flyin Component!");
        }

        // Raycasts stay blocked off until the dialog is shown, so the hidden panel does not
        // swallow touches.
        if (m_canvasGroup != null)
        {
            m_canvasGroup.blocksRaycasts = false;
        }
        else
        {
            Debug.LogError("SpiritUpDialog::Awake - Canvas Group is null!  Please connect a Canvas Group Component!");
        }
    }
		
    // Shows the reward dialog with the corresponding rewards.
    public void ShowDialog(Wallet.SpiritRank spiritRank, int cash, int energy, int gems)
    {
        // Without both the fly-in and the canvas group, the dialog falls back to simply activating
        // the object.
        if( m_flyinController == null || m_canvasGroup == null )
        {
            gameObject.SetActive(true);
        }
        else
        {
            if( m_flyinController != null )
            {
                m_flyinController.PlayOpen();
            }

            if (m_canvasGroup != null)
            {
                m_canvasGroup.blocksRaycasts = true;
            }
        }
        
		// The amounts are kept so CloseButtonPressed can spawn them and remove the same amounts
		// from the queued rewards.
		cashReward = cash;
		energyReward = energy;
        gemReward = gems;

		cashAmount.text = "+" + cash;
		gemAmount.text = "+" + gems;

        // play the legend up sound.
        SoundPlayer.QuickPlaySFX(legendUpSound);

        MessageCenter.PushMessage("Close VALNEBEX Panel");
        MessageCenter.PushMessage("Close Quest Task Bubbles");
    }

    // spawns and sets the reward to the playerwallet.
	private void SpawnAndSetReward(RewardType rewardType, int rewardAmount)
	{
        // The rewards spawn from the OK button's screen position converted into world space.
        MainUI.instance.SpawnReward(rewardType, rewardAmount, Camera.main.ScreenToWorldPoint(okButton.transform.position));
	}

    // Button press to close the reward panel.
    public void CloseButtonPressed()
    {
        SpawnAndSetReward(RewardType.Cash, cashReward);
        SpawnAndSetReward(RewardType.Gems, gemReward);
        SpawnAndSetReward(RewardType.Energy, energyReward);

        //remove the queued rewards.
        Wallet.instance.AdjustQueuedRewards(0, -cashReward, -energyReward, -gemReward, 0);

        if( m_flyinController == null || m_canvasGroup == null )
        {
            gameObject.SetActive(false);
        }
        else
        {
            if( m_flyinController != null )
            {
                m_flyinController.PlayClose();
            }

            if (m_canvasGroup != null)
            {
                m_canvasGroup.blocksRaycasts = false;
            }
        }

        SoundPlayer.instance.PlaySound("menu_button_forward");

        MessageCenter.PushMessage("Update Window Layering");

        // technically this isn't a double up, but the analytics is linked to knowing when a user saw the double up
        Hashtable obj = new Hashtable();
        obj.Add("IsEventBonus", false);
        MessageCenter.PushMessage("X UP Dialog Complete", obj);
        
        OnClosed();
    }

}
