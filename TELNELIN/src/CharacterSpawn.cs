/*
 * Places one character at a spawn point by loading its NPC data asynchronously and instantiating
 * the data's prefab as a child. A player spawn picks the male or female player prefab. Any other
 * spawn asks CharacterSpawnPoints which character belongs to its m_spawnID and, on a matching
 * "SpawnPointChanged" message, fades, despawns and respawns when the assignment differs. A request
 * counter makes only the latest load count, and the previous asset is released before a new load
 * and on destroy; the loaded character is offset, mirrored, dressed, given IDs and the spawn
 * layer, then handed to onSpawn and told to update its dialog.
 */
using UnityEngine;
using System;

public class CharacterSpawn : MonoBehaviour, IRoomStateListener
{
    private const float kFadeTime = 0.5f;

    /// <summary>
    /// Set by RespawnMale and RespawnFemale, passed to the next generic character's composite load,
    /// then cleared.
    /// </summary>
    private bool loadDefault;

    public bool playerSpawn;
    public bool isMale;
    public bool fixedGender;
    public bool contactsSpawn;

    [DBValue(typeof(NPCData))]
    public string[] validNPCs;

    private bool m_didSpawn = false;
    public bool didSpawn { get { return m_didSpawn; } }

    public string spawnedNPC { get; private set; }

    public GameObject spawnedCharacter { get; private set; }

    public string m_spawnID = String.Empty;
    
    private String loadedAsset = String.Empty;
    private OutfitData outfitOverride;
    private int m_spawnRequest = 0;

    /// <summary>
    /// A contacts spawn that already has a character keeps it and registers no listener; other
    /// non-player spawns resolve their assigned character and listen for spawn point changes.
    /// </summary>
    private void OnEnable()
    {
        if (playerSpawn)
        {
            SpawnCharacter();
        }
        else if (contactsSpawn && spawnedCharacter)
        {
            return;
        }
        else
        {
            CheckQuestCharacter();

            MessageCenter.AddListener("SpawnPointChanged", SpawnChanged);
        }
    }

    /// <summary>
    /// Names are upper-cased, and any containing "RIVAL" become RIVAL_M or RIVAL_F by player
    /// gender, e.g. "rival_f" becomes "RIVAL_M" for a male player. An empty assignment removes the
    /// current character.
    /// </summary>
    private void CheckQuestCharacter()
    {
        string character = CharacterSpawnPoints.GetCharacter(m_spawnID);
        if (!String.IsNullOrEmpty(character))
        {
            character = character.ToUpperInvariant();
            if(character.Contains("RIVAL"))
            {
                bool genderSelection = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
                character = "RIVAL" + (genderSelection ? "_M" : "_F");
            }

            SpawnCharacterInternal(character);
        }
        else if (spawnedCharacter != null)
        {
            DespawnCharacter();
        }
    }

    private void OnDisable()
    {
        MessageCenter.RemoveListener("SpawnPointChanged", SpawnChanged);
    }

    /// <summary>
    /// A character with CharacterBase is removed through ForceDespawn, which fades first and may
    /// refuse; the fields here are cleared either way, so didSpawn is false at once.
    /// </summary>
    public void DespawnCharacter()
    {
        if(spawnedCharacter != null)
        {
            if(spawnedCharacter.GetComponent<CharacterBase>())
            {
                spawnedCharacter.GetComponent<CharacterBase>().ForceDespawn();
            }
            else
            {
				Destroy(spawnedCharacter);	
				Debug.LogWarning("Spawned character does not have a CharacterBase component.", gameObject);
            }
        }

		spawnedNPC = String.Empty;
        spawnedCharacter = null;
        m_didSpawn = false;
    }

    /// <summary>
    /// Only player spawns act here, and only when nothing is spawned, so Respawn on another spawn
    /// only despawns.
    /// </summary>
    public void SpawnCharacter()
    {
        if(didSpawn)
        {
            return;
        }

        if(playerSpawn)
        {
            SpawnCharacterInternal();
            return;
        }
    }

    /// <summary>
    /// The SpawnID is matched case-insensitively; the fade and repopulate run only when the
    /// upper-cased assignment differs from spawnedNPC, the loaded data's name.
    /// </summary>
    private void SpawnChanged(Message m)
    {
        String spawnID = m.GetParameter<string>("SpawnID");
        if (String.Equals(spawnID, m_spawnID, StringComparison.InvariantCultureIgnoreCase))
        {
            string character = CharacterSpawnPoints.GetCharacter(m_spawnID);
            character = String.IsNullOrEmpty(character) ? String.Empty : character.ToUpperInvariant();
            if (character != spawnedNPC)
            {
                ScreenFader.FadeScreen(Color.clear, kFadeTime, OnRepopulate);
            }
        }
    }

    private void OnRepopulate()
    {
        DespawnCharacter();
        CheckQuestCharacter();        
        ScreenFader.FadeScreen(Color.black, kFadeTime, null);
    }

    public void SpawnCharacterInternal()
    {
        if(didSpawn)
        {
            return;
        }

        if(playerSpawn)
        {
            // We don't listen to gender changed events because we don't actually
            // want the guy to change 'til he goes home.
            if(!fixedGender)
            {
                isMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
            }
            if(isMale)
            {
                SpawnCharacterInternal("Player_Male");
            }
            else
            {
                SpawnCharacterInternal("Player_Female");
            }
        }
        else
        {
            if(validNPCs.Length > 0)
            {
                // Random.Range with int arguments excludes the maximum, so three entries give
                // index 0, 1 or 2.
                int spawnIndex = UnityEngine.Random.Range(0, validNPCs.Length);
                SpawnCharacterInternal( validNPCs[spawnIndex] );
            }
            else
            {
                Debug.LogWarning("No valid npc to spawn at spawn point.", gameObject);
            }
        }
    }

    public void ForceSpawnSpecificCharacter(String NPCData, OutfitData overrideData = null)
    {
        DespawnCharacter();
        SpawnCharacterInternal(NPCData, overrideData);
    }

	public void RespawnMale()
	{
		DespawnCharacter();
	    isMale = true;

        loadDefault = true;

		SpawnCharacterInternal("Player_Male");
	}

	public void RespawnFemale()
	{
		DespawnCharacter();
		isMale = false;

        loadDefault = true;

		SpawnCharacterInternal("Player_Female");
	}

	/// <summary>
	/// Loads from the SpecialNPCData database when it lists the name, else as NPCData; UnloadAsset
	/// makes the same choice so the release matches the load. Each callback keeps its own request
	/// number: spawning A then B before A arrives gives A 1 and B 2, so only B is used.
	/// </summary>
	private void SpawnCharacterInternal(String npcData, OutfitData overrideOutfit = null)
	{
	    UnloadAsset();
	    loadedAsset = npcData;
	    outfitOverride = overrideOutfit;

	    EntityDatabase database = AssetManager.GetDatabase<SpecialNPCData>();
	    int request = ++m_spawnRequest;
	    Action<NPCData> loaded = d => { if (request == m_spawnRequest) CharacterDataLoaded(d); };

        if (database.Contains(npcData))
        {
            AssetManager.GetObjectAsync<SpecialNPCData>(npcData, loaded);
        }
        else
        {
            AssetManager.GetObjectAsync<NPCData>(npcData, loaded); 
        }
        
	}

	public void Respawn()
	{
		DespawnCharacter();
		SpawnCharacter();
	}

	/// <summary>
	/// Results are dropped while a character is spawned, so callers despawn first. The this == null
	/// test uses Unity's overloaded comparison to catch a spawn point destroyed while loading.
	/// </summary>
	private void CharacterDataLoaded(NPCData data)
	{
		if(didSpawn)
			return;
		
        if(this == null)
        {
            Debug.LogError("CharacterSpawner::CharacterDataLoaded - I don't exist!  We're getting out of here.");
            return;
        }

        if (data == null)
        {
			Debug.LogWarning("CharacterSpawner::CharacterDataLoaded - NPCData not loaded!");
			return;
        }

        if (data.prefab == null)
        {
            Debug.LogError("CharacterSpawner::CharacterDataLoaded - NPCData " + data.name + " has a NULL prefab!");
            return;
        }

        Debug.Log("Character Data Loaded");
        GameObject prefab = Instantiate(data.prefab, transform.position, Quaternion.identity) as GameObject;
        prefab.transform.parent = transform;
        CharacterObject co = prefab.GetComponent<CharacterObject>();
        if (co != null && co.characterBase != null)
        {
            prefab.transform.position += co.characterBase.spawnOffset;
			co.characterBase.SetSpawnID(m_spawnID);
        }
        else if (prefab.GetComponent<CharacterBase>())
        {
            prefab.transform.position += prefab.GetComponent<CharacterBase>().spawnOffset;
			prefab.GetComponent<CharacterBase>().SetSpawnID(m_spawnID);
        }

		// A spawn point with negative x scale mirrors the character by flipping the prefab's own x
		// scale.
		if(transform.localScale.x < 0)
		{
			Vector3 scale = prefab.transform.localScale;
			scale.x *= -1;
			prefab.transform.localScale = scale;
		}

        // Generic characters take the data name as characterID and NPCID. Only the exact name
        // "RIVAL" gains a gender suffix in objectID, e.g. "RIVAL_M" for a male player, which also
        // keys the saved feeling.
        if (data.genericCharacter)
        {
            if (co != null && co.characterComposite != null)
            {
                if (outfitOverride == null)
                {
                    co.characterComposite.Load(data, loadDefault);
                }
                else
                {
                    co.characterComposite.LoadFromOutfit(outfitOverride, loadDefault);
                }
            }
            else if (prefab.GetComponent<CharacterComposite>())
            {
                if (outfitOverride == null)
                {
                    prefab.GetComponent<CharacterComposite>().Load(data, loadDefault);
                }
                else
                {
                    prefab.GetComponent<CharacterComposite>().LoadFromOutfit(outfitOverride, loadDefault);
                }
            }
            loadDefault = false;

            if (co != null && co.characterBase != null)
            {
                co.characterBase.characterID = co.characterBase.NPCID = data.name;
                string str = co.characterBase.characterID;
                if(str == "RIVAL")
                {
                    bool genderSelection = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
                    str += genderSelection ? "_M" : "_F";
                }
                
                co.characterBase.objectID = str;
            }
        }

		// Make sure spawned characters are on the same layer as the spawn zone so they don't try to hit stuff they shouldn't.
		prefab.layer = gameObject.layer;

        m_didSpawn = true;
        spawnedNPC = data.name;
        spawnedCharacter = prefab;

        // Invoked once and then cleared, so each subscription covers one spawn.
        if(onSpawn != null)
        {
            onSpawn(prefab);
            onSpawn = null;
        }
		
		// Dialog is refreshed last, after the spawn ID and character ID are set, since the lookup
		// uses both.
		if (co != null && co.characterBase != null)
		{
			co.characterBase.UpdateDialog();
		}
		else if (prefab.GetComponent<CharacterBase>())
		{
			prefab.GetComponent<CharacterBase>().UpdateDialog();
		}
	}

    private void OnDestroy()
    {
        UnloadAsset();
    }

    private void UnloadAsset()
    {
        if (!String.IsNullOrEmpty(loadedAsset))
        {
            EntityDatabase database = AssetManager.GetDatabase<SpecialNPCData>();

            if (database.Contains(loadedAsset))
            {
                AssetManager.ReleaseAsset<SpecialNPCData>(loadedAsset);
            }
            else
            {
                AssetManager.ReleaseAsset<NPCData>(loadedAsset); 
            }
        }
    }

    public Action<GameObject> onSpawn { get; set; }

    #region IRoomStateListener implementation

    /// <summary>
    /// Only player spawns create a character here, because SpawnCharacter ignores the others.
    /// </summary>
    public void OnPreLoad (Room room)
    {
        if (gameObject.activeInHierarchy)
        {
            SpawnCharacter();
        }
    }

    public void OnEnter (Room room)
    {
    }

    public void OnExit (Room room)
    {
    }

    public void OnCleanup (Room room)
    {
    }

    #endregion
}
