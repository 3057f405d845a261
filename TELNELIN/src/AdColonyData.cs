using TELNELIN;
using TELNELIN.Model;
using wfHttps;
using UnityEngine;

/// <summary>
/// Reward-ad settings the server holds for this device: whether rewarded videos are on, how many
/// may be watched a day, and the chances and amounts of the coin, gem and energy rewards. Until
/// the settings arrive (or with the host disabled) rewarded videos stay off.
/// </summary>
public class AdColonyData
{
    private AdColony m_settings;

    public bool IsRewardEnabled
    {
        get { return m_settings != null && m_settings.Enable_Reward; }
    }

    public int AdVideoCap
    {
        get { return m_settings != null ? m_settings.cap : 0; }
    }

    public void Initialize()
    {
        TELNELINGateway gateway = TELNELINGateway.instance;
        if (gateway.apiHost == TELNELINGateway.Host.Disabled)
        {
            return;
        }
        gateway.adColonyApi.getAdColony(SystemInfo.deviceUniqueIdentifier, OnSettings, OnSettingsError, null, gateway.GetHeader());
    }

    private void OnSettings(AdColony settings)
    {
        m_settings = settings;
    }

    private void OnSettingsError(wfHttpsException e)
    {
        Debug.LogWarning("[AdColonyData] Reward ad settings unavailable: " + e.Message);
    }

    /// <summary>
    /// Draws the reward by the configured chances, e.g. coin 0.5, gem 0.2, energy 0.3.
    /// </summary>
    public void SetRewardTypeAndAmount(out PurchasableItemCategory type, out int amount)
    {
        type = PurchasableItemCategory.None;
        amount = 0;
        if (m_settings == null)
        {
            return;
        }

        float total = m_settings.Coin_Probability + m_settings.Gem_Probability + m_settings.Energy_Probability;
        float roll = Random.Range(0f, total);
        if (roll < m_settings.Coin_Probability)
        {
            type = PurchasableItemCategory.SoftCurrency;
            amount = m_settings.Coin_Amount;
        }
        else if (roll < m_settings.Coin_Probability + m_settings.Gem_Probability)
        {
            type = PurchasableItemCategory.HardCurrency;
            amount = m_settings.Gem_Amount;
        }
        else if (total > 0f)
        {
            type = PurchasableItemCategory.Energy;
            amount = m_settings.Energy_Amount;
        }
    }
}
