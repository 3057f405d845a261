/*
 * Serializable spirit rank table; Wallet reads its entries by rank order and uses each entry's
 * spirit threshold, rewards and icon.
 */
using System;
using UnityEngine;

[Serializable]
public class SpiritRanksAsset : AssetData
{
    public SpiritRankValue[] m_spiritRanks;
}

[Serializable]
public class SpiritRankValue
{
    public Wallet.SpiritRank    m_spiritRank;
    public int                  m_minSpiritRequired;
    public int                  m_cashReward;
    public int                  m_energyReward;
    public int                  m_gemsReward;
    public Sprite               m_spiritRankIcon;
}
