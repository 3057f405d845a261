using System;

/// <summary>
/// The player's relationship with one NPC: whether they have met, the social points earned and the
/// social tier those points reach.
/// </summary>
public class NPCRelationship
{
    /// <summary>
    /// One NPC of the relationship database.
    /// </summary>
    [Serializable]
    public class RelationshipAsset
    {
        public string m_NPCID;
        public string m_NPCName;
        public string m_NPCDataID;
        public string m_VALNEBEXTextAvatar;
        // Whether meeting the NPC adds them to the contacts list.
        public bool addContact = true;
    }

    public RelationshipAsset relationshipAsset { get; private set; }
    public bool met;
    public int socialPoints;

    public int currentTier { get { return RelationshipManager.GetTier(socialPoints); } }

    public string NPCName { get { return relationshipAsset.m_NPCName; } }
    public string NPCDataID { get { return relationshipAsset.m_NPCDataID; } }

    public NPCRelationship(RelationshipAsset asset)
    {
        relationshipAsset = asset;
    }
}
