/*
 * Drives an on-screen spirit gauge that eases its fill toward the wallet's current spirit ratio
 * instead of jumping to it. Each frame Update compares the shown value m_SpiritGaugeTracker with
 * Wallet.instance.SpiritRequirementRatio(). On a difference it fires a green or red fade on the
 * fill's Animator, and the value moves only while that animator sits in a colored idle state.
 * Setup waits for the wallet to initialize; after that UpdateSpirit follows spirit changes and
 * resets the gauge to empty or full when the rank changes.
 */
using UnityEngine;
using UnityEngine.UI;
using elveNex;

public class LegendStatusPanel : MonoBehaviour {
	public Text 	statusText;
	public Image 	spiritIcon;
	public Image 	spiritFill;
	public string	legendPanelName = "Legend Panel";

	/// <summary>
	/// Speed of the shown fill in ratio units per second; with 2.0 and a 0.02 s frame the gauge
	/// moves 0.04 per frame.
	/// </summary>
	public float	m_SpiritFillRate = 2.0f;
	private float	m_SpiritGaugeTracker = 0.0f;

	private Animator m_SpiritFillAnimator;
	/// <summary>
	/// Holds Wallet.SpiritRank.Count until UpdateSpirit records a real rank, which marks that no
	/// rank has been seen yet.
	/// </summary>
	private Wallet.SpiritRank m_CurrentSpiritRank;
	private const string spiritLocalizationKey = "$spirit";

	private bool m_IsPlusSpirit;
	private bool m_IsEventBonusClosed;
	
	// Use this for initialization
	void Start () {
		m_CurrentSpiritRank = Wallet.SpiritRank.Count;
		if(!Wallet.instance.initialized ) {
			Wallet.instance.OnWalletInitialized += InitializeValues;
		} else {
			InitializeValues();
		}
		m_SpiritFillAnimator = spiritFill.GetComponent<Animator>();
		m_IsPlusSpirit = true;
		m_IsEventBonusClosed = true;

		MessageCenter.AddListener("X UP Dialog Complete", OnEventBonusClose);
	}
	
	void OnDestroy() {
		MessageCenter.RemoveListener("X UP Dialog Complete", OnEventBonusClose);
		if(Wallet.instance != null) {
			Wallet.instance.OnWalletInitialized -= InitializeValues;
			Wallet.instance.OnSpiritUpdate -= UpdateSpirit;
		}
	}

	void OnEventBonusClose(Message m)
	{
		m_IsEventBonusClosed = m.GetParameter<bool>("IsEventBonus");
	}
	
	void StartSpiritFillAnimation(bool isPlusSpirit, float currentSpririt)
	{
		if(isPlusSpirit) {
			// A fill change starts only from plain Idle: the fade trigger fires there, and the
			// value is held until the animator reaches Idle_Green or Idle_Red.
			if(m_SpiritFillAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
				m_SpiritFillAnimator.SetTrigger("Fade_Green");
				m_IsEventBonusClosed = false;
			} else if(IsColorIdleState()) {
				// The clamp's upper bound is the target ratio, so the last step lands exactly on
				// it and the equality test in Update can end the animation; e.g. tracker 0.48,
				// target 0.5 and step 0.04 give 0.5, not 0.52.
				m_SpiritGaugeTracker = Mathf.Clamp(m_SpiritGaugeTracker + m_SpiritFillRate * Time.deltaTime, 0, currentSpririt);
			}		
		} else {
			if(m_SpiritFillAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
				m_SpiritFillAnimator.SetTrigger("Fade_Red");
				m_IsEventBonusClosed = false;
			} else if(IsColorIdleState()){
				// Mirror of the increase: clamping at the target from below stops the drain
				// exactly at the ratio.
				m_SpiritGaugeTracker = Mathf.Clamp(m_SpiritGaugeTracker - m_SpiritFillRate * Time.deltaTime, currentSpririt, 1f);
			}
		}
	}

	void FinishSpiritFillUpAnimation(bool isPlusSpirit)
	{
		if(isPlusSpirit) {
			m_SpiritFillAnimator.SetTrigger("Pulse_Green");
		} else {
			m_SpiritFillAnimator.SetTrigger("Pulse_Red");
		}
		QuestMessage.SendBasicQuestMessage("Legend Meter Fill", legendPanelName);
	}

	bool IsColorIdleState()
	{
		return m_SpiritFillAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Green") || m_SpiritFillAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle_Red");
	}
	
	// Update is called once per frame
	void Update () {
		if(Wallet.instance != null) {
			//If popup is displaying, don't do any spirit modifications
			if(GenericMessagePopup.instance.isDisplayingMessage) {
				return;
			}

			float currentSpirit = Wallet.instance.SpiritRequirementRatio();
			// An exact float comparison is enough here because StartSpiritFillAnimation clamps the
			// tracker onto the target.
			if(m_SpiritGaugeTracker != currentSpirit) {
				m_IsPlusSpirit = currentSpirit > m_SpiritGaugeTracker;
				StartSpiritFillAnimation(m_IsPlusSpirit, currentSpirit);
			} else {
				// Once the value matches, a colored idle state means an animated change has just
				// completed, so the pulse and quest message follow; otherwise the flag stored by
				// OnEventBonusClose sends the quest message once and is then cleared.
				if(IsColorIdleState()) {
					FinishSpiritFillUpAnimation(m_IsPlusSpirit);
				} else if(m_IsEventBonusClosed) {
					m_IsEventBonusClosed = false;
					QuestMessage.SendBasicQuestMessage("Legend Meter Fill", legendPanelName);
				}
			}

			spiritFill.fillAmount = m_SpiritGaugeTracker;
		}
	}

	void InitializeValues()
	{
		// Unsubscribing makes this a one-shot handler; snapping the tracker to the current ratio
		// keeps the gauge from animating at startup.
		if(Wallet.instance.OnWalletInitialized != null) {
			Wallet.instance.OnWalletInitialized -= InitializeValues;
		}

		m_SpiritGaugeTracker = Wallet.instance.SpiritRequirementRatio();
		UpdateSpirit(Wallet.instance.Spirit);
		Wallet.instance.OnSpiritUpdate += UpdateSpirit;
	}

	void UpdateSpirit(int spirit){
		if(spiritIcon.sprite != Wallet.instance.spiritRankIcon)
		{
			spiritIcon.sprite = Wallet.instance.spiritRankIcon;
			spiritIcon.preserveAspect = true;
			spiritIcon.enabled = spiritIcon.sprite != null;
			spiritIcon.SetAllDirty();
			// On a rank change after the first recorded rank, the gauge restarts empty when the
			// rank rose and full when it fell, so it animates toward the new ratio; e.g. a rise
			// with ratio 0.3 fills from 0 up to 0.3.
			if(m_CurrentSpiritRank != Wallet.SpiritRank.Count) {
				m_SpiritGaugeTracker = m_CurrentSpiritRank < Wallet.instance.spiritRank? 0.0f : 1.0f;
			}
		}
		m_CurrentSpiritRank = Wallet.instance.spiritRank;
	}

}
