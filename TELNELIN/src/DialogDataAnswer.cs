using System;
using System.Collections.Generic;

/// <summary>
/// One answer of an answerable line ("Type" Answer rows under it): its text id, where it leads,
/// what it costs and pays, and how it changes relationships ("Char Impact" as "NPC:points;NPC:points").
/// </summary>
[Serializable]
public class DialogDataAnswer
{
    public string m_dialogId;
    public string m_nextDialogId = string.Empty;
    public int m_energyCost;
    public int m_coinsCost;
    public int m_gemsCost;
    public int m_energyReward;
    public int m_coinsReward;
    public int m_gemsReward;
    public int m_xpReward;
    public string[] m_characterImpactIds = new string[0];
    public List<int> m_characterImpactValues = new List<int>();
    public int m_playerImpactValue;
}
