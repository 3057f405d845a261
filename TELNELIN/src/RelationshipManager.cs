/*
 * Keeps one relationship record per NPC asset: the first use of instance creates the singleton,
 * which starts an asynchronous load of the relationship database. When the load completes, each
 * asset is paired with its saved met flag and points from "savefile". Until that callback has run,
 * the list is empty, so every lookup returns null and MarkNPCMet or AddToSocial do nothing. Both
 * mutators change one relationship, call Save to rewrite the met list and the points of every NPC,
 * and only then notify callbacks and VALNEBEXManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The NPCs of the asset "RelationshipDatabase" (m_relationships).
/// </summary>
public class RelationshipDatabase : AssetData
{
    /// <summary>
    /// Each asset becomes exactly one NPCRelationship in RelationshipManager, in list order.
    /// </summary>
    public List<NPCRelationship.RelationshipAsset> m_relationships = new List<NPCRelationship.RelationshipAsset>();
}

/// <summary>
/// Keeps every NPC relationship: meeting NPCs (which makes them contacts) and their social points,
/// whose tier comes from the social reward database. Met NPCs and points are saved.
/// </summary>
public class RelationshipManager
{
    /// <summary>
    /// Saved as the list of met NPC ids; points go under the next key as an id-to-points
    /// dictionary.
    /// </summary>
    private const string kMetSave = "RelationshipManager_Met";
    private const string kPointsSave = "RelationshipManager_Points";

    private static RelationshipManager _instance;
    public static RelationshipManager instance
    {
        get
        {
            // The first access also starts the database load in the constructor, so the first
            // caller may see an empty manager.
            if (_instance == null)
                _instance = new RelationshipManager();
            return _instance;
        }
    }

    /// <summary>
    /// Empty until OnDatabaseLoaded runs; the indexer searches it linearly.
    /// </summary>
    private List<NPCRelationship> m_relationships = new List<NPCRelationship>();
    private Action<NPCRelationship> onNPCMet;

    private RelationshipManager()
    {
        AssetManager.GetObjectAsync<RelationshipDatabase>("RelationshipDatabase", OnDatabaseLoaded);
    }

    private void OnDatabaseLoaded(RelationshipDatabase database)
    {
        if (database == null)
        {
            Debug.LogError("[RelationshipManager] RelationshipDatabase is missing!");
            return;
        }

        // Missing keys yield empty collections, so a first run starts every NPC unmet with zero
        // points.
        List<string> met = SaveManager.LoadOrGetDefault<List<string>>(kMetSave, new List<string>(), "savefile");
        Dictionary<string, int> points = SaveManager.LoadOrGetDefault<Dictionary<string, int>>(kPointsSave, new Dictionary<string, int>(), "savefile");
        foreach (NPCRelationship.RelationshipAsset asset in database.m_relationships)
        {
            NPCRelationship relationship = new NPCRelationship(asset);
            // List.Contains compares ids exactly, so saved ids must match the asset's casing here
            // even though lookups ignore case.
            relationship.met = met.Contains(asset.m_NPCID);
            // TryGetValue sets the out field to 0 when the id has no saved points.
            points.TryGetValue(asset.m_NPCID, out relationship.socialPoints);
            m_relationships.Add(relationship);
        }
    }

    public NPCRelationship this[string npcID]
    {
        // Case-insensitive match: "npc_a" finds an asset with id "NPC_A". When two assets differ
        // only in case, the first in the list wins. Returns null when nothing matches.
        get { return m_relationships.Find(x => string.Equals(x.relationshipAsset.m_NPCID, npcID, StringComparison.InvariantCultureIgnoreCase)); }
    }

    public NPCRelationship GetContact(string npcID)
    {
        return this[npcID];
    }

    /// <summary>
    /// The met NPCs that are contacts.
    /// </summary>
    public List<NPCRelationship> GetContacts()
    {
        // Both conditions are needed: an NPC whose asset has addContact false is never listed,
        // even after being met.
        return m_relationships.FindAll(x => x.met && x.relationshipAsset.addContact);
    }

    public void MarkNPCMet(string npcID)
    {
        NPCRelationship relationship = this[npcID];
        // Meeting an already-met NPC is a no-op, so the save, the callbacks and the new-friend
        // push each happen once per NPC.
        if (relationship == null || relationship.met)
            return;

        relationship.met = true;
        // The met flag is persisted before listeners run, so a listener that reads the save
        // already sees it.
        Save();

        if (onNPCMet != null)
            onNPCMet(relationship);
        if (relationship.relationshipAsset.addContact)
            VALNEBEXManager.instance.PushNewFriend(relationship);
    }

    /// <summary>
    /// Adds social points to an NPC; reaching a new tier shows the tier completion, other gains
    /// show progress.
    /// </summary>
    public void AddToSocial(string npcID, int points)
    {
        NPCRelationship relationship = this[npcID];
        if (relationship == null)
        {
            Debug.LogWarning("[RelationshipManager::AddToSocial] No relationship for " + npcID);
            return;
        }

        int oldTier = relationship.currentTier;
        // Points never drop below zero: 3 points plus -5 stores 0.
        relationship.socialPoints = Math.Max(0, relationship.socialPoints + points);
        // The tier is read before and after the change; only a rise counts, so a loss that lowers
        // the tier pushes nothing.
        bool tierUp = relationship.currentTier > oldTier;
        Save();

        // A tier rise shows completion in place of progress; zero or negative points without a
        // rise show nothing.
        if (tierUp)
            VALNEBEXManager.instance.PushRelationshipCompletion(relationship);
        else if (points > 0)
            VALNEBEXManager.instance.PushRelationshipProgress(relationship);
    }

    public void RegisterForNPCMetCallback(Action<NPCRelationship> callback)
    {
        // Multicast delegate: registering the same callback twice makes it run twice, and each
        // deregistration removes one copy.
        onNPCMet += callback;
    }

    public void DeregisterForNPCMetCallback(Action<NPCRelationship> callback)
    {
        onNPCMet -= callback;
    }

    // The highest social tier whose required points are reached (0 before the database is loaded).
    public static int GetTier(int socialPoints)
    {
        // With tiers (1 at 10 points) and (2 at 25), 30 points gives 2, 12 gives 1 and 5 gives 0.
        // The highest qualifying tier wins, so the order of socialTiers does not matter.
        int tier = 0;
        SocialRewardDatabase database = SocialQuestManager.RewardDatabase;
        if (database != null && database.socialTiers != null)
        {
            foreach (SocialRewardDatabase.SocialTiers t in database.socialTiers)
            {
                if (socialPoints >= t.socialPointsRequired && t.tier > tier)
                    tier = t.tier;
            }
        }
        return tier;
    }

    private void Save()
    {
        // Rebuilt from every relationship on each call. Points are stored for unmet NPCs too, so
        // they survive until the NPC is met.
        List<string> met = new List<string>();
        Dictionary<string, int> points = new Dictionary<string, int>();
        foreach (NPCRelationship relationship in m_relationships)
        {
            if (relationship.met)
                met.Add(relationship.relationshipAsset.m_NPCID);
            points[relationship.relationshipAsset.m_NPCID] = relationship.socialPoints;
        }
        // Each SaveManager.Save rewrites the whole file, so one change writes "savefile" twice.
        SaveManager.Save(kMetSave, met, "savefile");
        SaveManager.Save(kPointsSave, points, "savefile");
    }
}
