/*
 * Builds one character's clothing texture by drawing each equipped item's textures into a render
 * texture, then assigns that texture to the avatar materials of the Spine skeleton renderer. Load
 * picks an outfit from the cached player outfit, the save file or the outfit asset. UpdateTexture
 * compares that outfit with oldOutfitData to find changed slots, and PullClothingTextures loads
 * their textures into entryData. Once the expected count is reached, DoComposite sorts and draws
 * the entries. The skirt and pant coroutines show or hide the matching skeleton attachments
 * depending on whether those slots are in use, and Save writes the same keys Load reads.
 */
using TELNELIN;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// The attribute makes Unity add a SkeletonRenderer whenever this component is added; Awake looks
/// it up along with the MeshRenderer and the CharacterAnimator.
/// </summary>
[RequireComponent(typeof(SkeletonRenderer))]
/// <summary>
/// Character composite.  Handles the compositing of the different clothes to give a final texture for the face's material.
/// </summary>
public class CharacterComposite : MonoBehaviour, ILoadableEntity
{	
	#region Static var and property
	/// <summary>
	/// These data names mark the player: Load sets isPlayer only when the loaded data's name
	/// matches one of them, and a save loaded for the male name sets outfitData.isMale to true.
	/// </summary>
	public const string genericFemaleData = "Player_Female";
    public const string genericMaleData = "Player_Male";

    /// <summary>
    /// Save keys are built with string.Format; for charID "Player_Female" the count key becomes
    /// "ClothingCount_Player_Female", and kSaveKey for slot 3 becomes "Clothing_Player_Female_3".
    /// </summary>
    public const string kSaveNumKey = "ClothingCount_{0}";
    public const string kSaveNumColorKey = "ClothingColorCount_{0}";
    public const string kSaveKey = "Clothing_{0}_{1}";
    /// <summary>
    /// Colour keys take the component letter as the third argument, so index 2's red tint for
    /// "Player_Male" is stored under "Clothing_Player_Male_2_TintColor_r"; Save and Load both use
    /// "r", "g", "b" and "a".
    /// </summary>
    public const string kTintColorKey = "Clothing_{0}_{1}_TintColor_{2}";
    public const string kAddColorKey = "Clothing_{0}_{1}_AddColor_{2}";
    /// <summary>
    /// This is the size of the render target. It is static and not const because Awake drops it to
    /// 1024 on low-memory devices, which changes it for every instance created afterwards.
    /// </summary>
    public static int kTexSize = 2048;
    /// <summary>
    /// Marks an empty slot: UpdateTexture skips slots holding it, and writing it into oldOutfitData
    /// makes the next UpdateTexture request that slot again.
    /// </summary>
    public const string kNoItem = "NONE";
    public const string kEquipedItem = "EQUIPED";
    /// <summary>
    /// Sets the coordinate range of the pixel matrix used while drawing, so targetRect values are
    /// in a 2048 by 2048 space even when the render texture is only 1024 pixels wide.
    /// </summary>
    public const int kRenderSize = 2048;

    /// <summary>
    /// EntryData class used to hold the texture and color for a certain item to be in the given slot.
    /// 
    /// The ENUM "CustomizationSlot" in the ItemData.cs class, defines what slot it is.
    /// </summary>
    public class EntryData
    {
        public CustomizationTexture texture;
        /// <summary>
        /// Holds ItemColor.NONE for untinted textures, otherwise the outfit's colour for the
        /// texture's tint type; UpdateEntryColor may replace it later.
        /// </summary>
        public ItemColor color;
        /// <summary>
        /// The slot the entry came from; DoComposite uses it for draw order and RemoveEntryData
        /// uses it to drop an item's entries.
        /// </summary>
        public ItemData.CustomizationSlot slot;

        public EntryData()
        {
            texture = null;
        }

        /// <summary>
        /// Gets the Primary texture.
        /// </summary>
        /// <returns>The main primary Texture2D used in the main material of that clothing textures.</returns>
        public Texture2D Main()
        {
            return texture.GetPrimaryTexture();
        }
        /// <summary>
        /// Gets the highlight texture.
        /// </summary>
        /// <returns>The seconday Texture2D used in the highlight material of that clothing texture.</returns>
        public Texture2D Highlight()
        {
            return texture.GetHighlightTexture();
        }
        /// <summary>
        /// Gets the tint color.
        /// </summary>
        /// <returns>The tint color that gets added to the final composited values of this clothing texture,
        ///          used along with the AdditiveColor() to help "color grade" the picture.</returns>
        public Color TintColor()
        {
            return color.Tint;
        }
        /// <summary>
        /// Gets the additive color.
        /// </summary>
        /// <returns>The additive color that gets added to the final composited values of this clothing texture,
        ///          used along with the TintColor() to help "color grade" the picture.</returns>
        public Color AdditiveColor()
        {
            return color.Additive;
        }

    };


    /// <summary>
    /// Property to determine whether or not the "Actual composite" should be run.
    /// </summary>
    /// <value>If <c>true</c>, the actual composite will NOT run.</value>
    public static bool SuppressActualComposite
    {
        // When this is set, RunActualComposite returns before drawing, but DoComposite still
        // assigns the output texture, marks the composite complete and sets IsReady.
        get
        {
            return m_suppressActualComposite;
        }
        set
        {
            m_suppressActualComposite = value;
        }
    } static bool m_suppressActualComposite;

	/// <summary>
	/// When this is true, DoComposite leaves the character hidden after compositing; OnEnable and
	/// OnRoomEnter can still show it.
	/// </summary>
	public static bool IsWelcomeCompositeMode
	{
		get
		{
			return m_isWelcomeCompositeMode;
		}
		set
		{
			m_isWelcomeCompositeMode = value;
		}
	} static bool m_isWelcomeCompositeMode;

    /// <summary>
    /// DoComposite sets this true at its start and RunActualComposite sets it false at its end, so
    /// it stays true across the one-frame delay when drawing is deferred.
    /// </summary>
    public static bool ActualCompositeInProgress
    {
        get
        {
            return m_actualCompositeInProgress;
        }
        set
        {
            m_actualCompositeInProgress = value;
        }
    } static bool m_actualCompositeInProgress;
    #endregion

    #region Properties
    /// <summary>
    /// The render target the clothing is drawn into; Awake creates it at kTexSize, and it is
    /// destroyed three seconds after this component is destroyed.
    /// </summary>
    public RenderTexture OutputTexture
    {
        get
        {
            return outputTexture;
        }
    }

    public bool IsVisible
    {
        get
        {
            return m_IsVisible;
        }
        // Keeps the flag and both renderers in step; either renderer may be missing, so each one
        // is checked first.
        set
        {
            m_IsVisible = value;
            if (meshRenderer)
            {
                meshRenderer.enabled = m_IsVisible;
            }
            if (skeletonRenderer)
            {
                skeletonRenderer.enabled = m_IsVisible;
            }
        }

    } bool m_IsVisible;


	/// <summary>
	/// UpdateTexture clears this at its start and DoComposite sets it at its end, so it is false
	/// while textures are loading.
	/// </summary>
	public bool IsReady { get; private set;}

	/// <summary>
	/// Only OnLoaded sets this, and DoComposite schedules OnLoaded after a short delay; nothing
	/// here resets it.
	/// </summary>
	public bool loaded { get; private set; }
    #endregion




	/// <summary>
	/// Shared across instances: UpdateTexture stores the player's outfitData here, and Load reuses
	/// it instead of reading the save when its gender matches the gateway's player gender.
	/// </summary>
	public static OutfitData PlayerOutfit { get; set;}

	/// <summary>
	/// In UpdateListener this decides whether the clothing, reset, room and wallet events are
	/// subscribed; in Load and LoadFromOutfit it decides whether player-only sources are used.
	/// </summary>
	bool isPlayer;

    /// <summary>
    /// Skeleton slot names that FindSkirtAttachment and FindPantAttachment search for.
    /// </summary>
    string skirtMeshFrontID = "bottom_skirt_front";
    string skirtMeshBackID = "bottom_skirt_back";

    string pantMeshFrontID = "bottom_nonSkirt_front";
    string pantMeshBackID = "bottom_nonSkirt_back";

    /// <summary>
    /// Lets OnEnable show the character again only after a composite has run; Load clears it.
    /// </summary>
    bool m_CompositeComplete = false;

    RenderTexture outputTexture;	//Output texture (on its own render target)
    [System.NonSerialized]
    public OutfitData outfitData;
    /// <summary>
    /// Records the outfit last applied; UpdateTexture compares against it slot by slot and copies
    /// each new ID and colour in, so only changed slots trigger texture loads.
    /// </summary>
    OutfitData oldOutfitData = ScriptableObject.CreateInstance<OutfitData>();
    EntityDatabase specialDB;   //Database for special NPC data.

    /// <summary>
    /// Holds one entry per loaded texture and is kept between composites; unchanged slots keep
    /// their entries, while changed or emptied slots have theirs removed before new ones are added.
    /// </summary>
    List<EntryData> entryData = new List<EntryData>();

    /// <summary>
    /// Bundles of male and female clothing textures, filled by the GetUnmanagedBundle callbacks;
    /// PullClothingTextures waits until both are set.
    /// </summary>
    AssetContainer femaleClothing;
    AssetContainer maleClothing;


    /// <summary>
    /// The slots found in the skeleton and the attachments they held when found; the attachments
    /// are kept so that a hidden slot can be given its attachment back.
    /// </summary>
    Spine.Slot skirtFrontSlot = null;
    Spine.Slot skirtBackSlot = null;
    Spine.Attachment skirtFrontAttachment = null;
    Spine.Attachment skirtBackAttachment = null;
    /// <summary>
    /// Set once the search loop ends, so later runs of UpdateSkirtMesh skip the per-frame search.
    /// </summary>
    bool skirtMeshFound = false;

    Spine.Slot pantFrontSlot = null;
    Spine.Slot pantBackSlot = null;
    Spine.Attachment pantFrontAttachment = null;
    Spine.Attachment pantBackAttachment = null;
    bool pantMeshFound = false;

    /// <summary>
    /// Particle prefabs loaded from Resources on the first level up and reused afterwards.
    /// </summary>
    GameObject levelFanfareParticles = null;
    GameObject levelCharacterParticles = null;

    SkeletonRenderer skeletonRenderer;	//Easy access to the skeleton renderer attached to this object.
    MeshRenderer meshRenderer;			//Easy access to the mesh renderer attached to this object.
    CharacterAnimator characterAnimator;//Easy access to the character's animator.

    /// <summary>
    /// Name of the loaded data; it is used to build save keys and to reload the character from the
    /// special or the normal NPC database.
    /// </summary>
    [DBValue(typeof(NPCData))]
    public string charID;							//locally saved charID for updating listeners

    public Material blitMat;							//Material to use for the BlitShader (Shader that takes a texture in 2D and renders it in 3D).

    /// <summary>
    /// Target size of entryData for the current load: the entries kept from earlier, plus one per
    /// texture name, minus one for each texture that fails to load.
    /// </summary>
    int numEntryDataToLoad = 0;

    void Awake(){
        //	Change the render texture size if it seems like the memory size will be low
        int totalMemory = SystemInfo.systemMemorySize;
        // systemMemorySize is in megabytes, so devices reporting under 800 MB get a 1024 render
        // texture instead of a 2048 one.
        if (totalMemory < 800)
        {
            kTexSize = 1024;
        }

        skeletonRenderer = GetComponent<SkeletonRenderer>();
        meshRenderer = GetComponent<MeshRenderer>();
        characterAnimator = GetComponent<CharacterAnimator>();
		// The character stays hidden until a composite finishes; DoComposite or OnRoomEnter make
		// it visible.
		IsVisible = false;

		// The texture has no depth buffer and uses ARGB32, so it carries an alpha channel and
		// areas with no clothing stay transparent after clearing.
		outputTexture = new RenderTexture(CharacterComposite.kTexSize, CharacterComposite.kTexSize, 0, RenderTextureFormat.ARGB32);
		outputTexture.Create();

        specialDB = AssetManager.GetDatabase<SpecialNPCData>();

        // The callbacks store the bundles; code that needs them checks for null and then either
        // waits or requests them again.
        AssetManager.GetUnmanagedBundle("MaleClothing_unmanaged", SetMaleClothing);
        AssetManager.GetUnmanagedBundle("FemaleClothing_unmanaged", SetFemaleClothing);
    }

    void SetMaleClothing(AssetContainer container)
    {
        maleClothing = container;
    }

    void SetFemaleClothing(AssetContainer container)
    {
        femaleClothing = container;
    }

    void OnDestroy()
    {
        // The isPlaying guard means nothing is unsubscribed or destroyed when the object is
        // destroyed outside play mode, for example in the editor.
        if (Application.isPlaying)
        {
            MessageCenter.RemoveListener("Descendants_ClothingUpdated", OnClothingUpdate);

            if (Wallet.instance)
            {
                Wallet.instance.OnLevelUpdate -= OnLevelUp;
            }

            IsVisible = false;
			Destroy(outputTexture, 3.0f);
		}
    }

    void OnEnable()
    {
        UpdateListener();
        // Coroutines can only be started on an active object, so the attachment update is skipped
        // while the object isn't active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateSkirtMesh());
            StartCoroutine(UpdatePantMesh());
        }

        if (m_CompositeComplete)
        {
            IsVisible = true;
        }
    }
    void OnDisable()
    { 
        IsVisible = false;
        UpdateListener();
    }

    /// <summary>
    /// Every subscription is removed first and added back only while the object is active, so
    /// repeated calls from OnEnable, OnDisable and Load don't register a handler twice. The
    /// clothing, reset, room and wallet events are for the player only, while the animation
    /// callback applies to any character.
    /// </summary>
    void UpdateListener()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a call
        // on a destroyed instance does nothing.
        if (this == null)
        {
            return;
        }
        MessageCenter.RemoveListener("Descendants_ClothingUpdated", OnClothingUpdate);
        MessageCenter.RemoveListener("Descendants_Reset", OnGameResetMessage);
        MessageCenter.RemoveListener("Room Enter", OnRoomEnter);
        if (Wallet.instance)
        {
            Wallet.instance.OnLevelUpdate -= OnLevelUp;
            Wallet.instance.OnSpiritUpdate -= OnRankUp;
        }
        characterAnimator.DeregisterOnPlayAnimation(UpdateMeshes);
        if (gameObject && gameObject.activeInHierarchy)
        {
            if (isPlayer)
            {
                MessageCenter.AddListener("Descendants_ClothingUpdated", OnClothingUpdate);
                MessageCenter.AddListener("Descendants_Reset", OnGameResetMessage);
                MessageCenter.AddListener("Room Enter", OnRoomEnter);

                if (Wallet.instance)
                {
                    Wallet.instance.OnLevelUpdate += OnLevelUp;
                    Wallet.instance.OnSpiritUpdate += OnRankUp;
                }
            }

            characterAnimator.RegisterOnPlayAnimation(UpdateMeshes);
        }
    }

    void OnRoomEnter(Message _msg)
    {
        IsVisible = true;
    }

    void OnGameResetMessage(Message _msg)
    {
        entryData.Clear();
    }

    void OnClothingUpdate(Message _msg)
    {
        // Marking every previous ID as NONE makes the following UpdateTexture treat each
        // renderable slot as changed and load its textures again.
        if (oldOutfitData!=null && oldOutfitData.clothingIDs != null)
        {
            for (int i = 0; i < oldOutfitData.clothingIDs.Length; ++i)
            {
                oldOutfitData.clothingIDs[i] = kNoItem;
            }
        }

        Debug.Log("[CC]::Clothing has been updated.");
        // Characters listed in the special database load as SpecialNPCData and the rest as
        // NPCData; both overloads end in Load(NPCData, false).
        if(specialDB.Contains(charID))
        { 
            AssetManager.GetObjectAsync<SpecialNPCData>(charID, Load);
		}
		else
		{
			AssetManager.GetObjectAsync<NPCData>(charID, Load); 
		}
	}

    void OnLevelUp(int _level)
    {
        CharacterAnimator.SendAnimationMessage("PLAYER", "celebration_2", CharacterAnimator.PlayFlag.Play_Once);

        // Both prefabs are loaded together on the first call and cached in the fields.
        if (levelFanfareParticles == null && levelCharacterParticles == null)
        {
            levelFanfareParticles = (GameObject)Resources.Load("Fx_Level_Up_Screen_Fanfare");
            levelCharacterParticles = (GameObject)Resources.Load("Fx_Level_Up_Character_Attach");           
        }

        GameObject levelFanfareGO = (GameObject)Instantiate(levelFanfareParticles, transform.position, transform.rotation);
        GameObject levelCharacterGO = (GameObject)Instantiate(levelCharacterParticles, transform.position, transform.rotation);
        // Both spawned instances are destroyed two seconds after they appear.
        Destroy(levelFanfareGO, 2.0f);
        Destroy(levelCharacterGO, 2.0f);
    }

    void OnRankUp(int _rank)
    {
        CharacterAnimator.SendAnimationMessage("PLAYER", "idle_dancing", CharacterAnimator.PlayFlag.Play_Once);
    }

    void DoComposite()
    {
        ActualCompositeInProgress = true;
        // Sorting by slot sets the draw order: entries with lower slot values are drawn first and
        // later slots cover them. List.Sort is not stable, so the order of entries within one slot
        // isn't fixed by this.
        entryData.Sort((EntryData entry1, EntryData entry2) => { return entry1.slot.CompareTo(entry2.slot); });
        Composite(entryData.ToArray());

        string[] materialNames = { "male_avatar_Material", "female_avatar_Material" };
        // The output texture is assigned to the avatar materials right away, even when Composite
        // defers the drawing by a frame.
        skeletonRenderer.SetOverrideMaterialTex(materialNames, outputTexture);
        if (!IsWelcomeCompositeMode)
        {
            IsVisible = true;
        }

        m_CompositeComplete = true;
        // Invoke runs OnLoaded by method name after a short delay.
        Invoke("OnLoaded", 0.5166666F);

        IsReady = true;
    }

    #region AssetLoading

    void PullClothingTextures(ItemData[] _data)
    {
        // Both bundles must be present before any texture can be looked up; otherwise the
        // coroutine polls each frame and calls this method again.
        if (maleClothing == null || femaleClothing == null)
        {
            StartCoroutine(PullClothingTexturesWhenReady(_data));
            return;
        }

        // The count starts from the entries already in entryData, which are kept for unchanged
        // slots. For example, two kept entries plus items with 3 and 1 texture names give a target
        // of 6; if one name fails to load, the target drops to 5.
        numEntryDataToLoad = entryData.Count;

        foreach (ItemData iData in _data)
        {
            if (iData == null)
            {
                Debug.LogWarning("CharacterComposite::PullClothingTextures - Item is null!  This item belongs to \"" + charID + "\"!");
                continue;
            }

            if (iData.clothingTextures == null)
            {
                Debug.LogWarning("CharacterComposite::PullClothingTextures - Item's Clothing Textures in null!  Item name = \"" + iData.name + "\"!  This item belongs to \"" + charID + "\"!");
                continue;
            }

            // Adds one per texture name; a name that fails to load is skipped later and taken
            // off the count again there.
            numEntryDataToLoad += iData.clothingTextures.Count;
        }

        foreach (ItemData iData in _data)
        {
            if (iData == null)
            {
                Debug.LogWarning("[CharacterComposite::PullClothingTextures] - Item is null!  This item belongs to \"" + charID + "\"!");
                continue;
            }

            // Items whose slot enum prints as an empty string are skipped here.
            if (iData.itemSlot.ToString().Length == 0)
            {
                Debug.LogWarning("[CharacterComposite::PullClothingTextures] - Item's Item Slot in null!  Item name = \"" + iData.name + "\"!  This item belongs to \"" + charID + "\"!");
                continue;
            }

            ItemData.CustomizationSlot slot = iData.itemSlot;
            // The item's maleItem flag chooses which bundle its textures come from.
            CustomizationTexture[] customizationTextures = LoadAllCustomizationTextures(iData.clothingTextures, iData.maleItem);
            OnEntryInfoLoaded(customizationTextures, slot);
        }
    }

    IEnumerator PullClothingTexturesWhenReady(ItemData[] _data)
    {
        while (maleClothing == null || femaleClothing == null)
        {
            yield return null;
        }
        PullClothingTextures(_data);
    }

    CustomizationTexture[] LoadAllCustomizationTextures(List<string> items, bool isMale)
    {
        if(maleClothing == null)
        {
            AssetManager.GetUnmanagedBundle("MaleClothing_unmanaged", SetMaleClothing);
        }
        if(femaleClothing == null)
        {
            AssetManager.GetUnmanagedBundle("FemaleClothing_unmanaged", SetFemaleClothing);
        }

        AssetContainer container = (isMale) ? maleClothing : femaleClothing;
        // The result keeps the same order and length as the names; OnEntryInfoLoaded counts off
        // any element the container returns as null.
        CustomizationTexture[] result = new CustomizationTexture[items.Count];

        for (int i = 0; i != items.Count; ++i)
        {
            result[i] = container.GetAsset<CustomizationTexture>(items[i]);
        }
        return result;
    }


    void OnEntryInfoLoaded(CustomizationTexture[] _textures, ItemData.CustomizationSlot _slot)
    {
        // The asynchronous load can finish after this component is destroyed; the check stops it
        // from touching the lists then.
        if (this == null)
        {
            return;
        }

        foreach (var texture in _textures)
        {
            if (texture == null)
            {
                numEntryDataToLoad--;
                continue;
            }

            EntryData newData = new EntryData();
            newData.texture = texture;
            newData.slot = _slot;
            if (texture.tintType == CustomizationTexture.TintType.NONE)
            {
                newData.color = ItemColor.NONE;
            }
            else
            {
                // The tint type's integer value indexes outfitData.clothingColors, so the colour
                // array needs an element for each tint type in use.
                newData.color = outfitData.clothingColors[(int)texture.tintType];
            }

            entryData.Add(newData);
        }

        // Compositing starts once entryData reaches the target set in PullClothingTextures.
        if (entryData.Count == numEntryDataToLoad)
        {
            DoComposite();
        }
    }

    #endregion

    void UpdateEntryColor(CustomizationTexture.TintType _type, ItemColor _color)
    {
        // Matching on the texture's tint type rather than the slot means one colour change reaches
        // every entry that shares that tint type, across slots.
        List<EntryData> toChange = entryData.FindAll(data => data.texture.tintType == _type);

        foreach (EntryData entry in toChange)
        {
            entry.color = _color;
        }
    }

    /// <summary>
    /// Removes an EntryData Class instance from the "entryData" list/array based on
    /// the enum "CustomizationSlot" in the ItemData.cs class, Used to remove new data
    /// if necessary.
    /// </summary>
    /// <param name="_slot">The enum "CustomizationSlot" in the ItemData.cs class.</param>
    void RemoveEntryData(ItemData.CustomizationSlot _slot)
    {
        // Every entry of the slot is removed, since one item can add several textures to it.
        List<EntryData> toRemove = entryData.FindAll(data => data.slot == _slot);

        foreach (EntryData entry in toRemove)
        {
            entryData.Remove(entry);
        }
    }

    IEnumerator UpdateSkirtMesh()
    {
        // Polls once per frame until all four skirt references are found; once skirtMeshFound is
        // set, later runs skip the loop even if the references are still incomplete.
        while (!SkirtMeshValid() && !skirtMeshFound)
        {
            yield return null;
            FindSkirtAttachment();
        }
        skirtMeshFound = true;

        // Acts only when outfitData exists and has an element at the Skirt slot index.
        if (outfitData && outfitData.clothingIDs.Length > (int)ItemData.CustomizationSlot.Skirt)
        {
            bool skirtMeshEnabled = AnySkirt();
            if (SkirtMeshValid())
			{
                // Hiding sets the slot's attachment to null but keeps the stored attachment, so a
                // later call can restore it.
                skirtFrontSlot.attachment = skirtMeshEnabled? skirtFrontAttachment : null;
                skirtBackSlot.attachment = skirtMeshEnabled ? skirtBackAttachment : null;
			}
            else
            {
                Debug.Log("[CC]::Update Skirt Mesh failed...");
            }
        }
    }

    bool AnySkirt()
    {
        return outfitData.IsSlotInUse(ItemData.CustomizationSlot.Skirt);
    }

    bool SkirtMeshValid()
    {
        return skirtBackAttachment != null && skirtBackSlot != null && skirtFrontAttachment != null && skirtFrontSlot != null;
    }

    void FindSkirtAttachment()
    {
        SkeletonAnimation sAni = gameObject.GetComponent<SkeletonAnimation>();
        if (sAni != null && sAni.skeleton != null)
        {
            foreach (var slot in sAni.skeleton.slots)
            {
                if (slot.data.name == skirtMeshFrontID)
                {
                    skirtFrontSlot = slot;
                }
                else if (slot.data.name == skirtMeshBackID)
                {
                    skirtBackSlot = slot;
                }
            }

            // Only non-null attachments are stored, so a search made after the slot was hidden
            // keeps the attachment found earlier.
            if (skirtFrontSlot != null && skirtFrontSlot.attachment != null)
            {
                skirtFrontAttachment = skirtFrontSlot.attachment;
            }
            if(skirtBackSlot != null && skirtBackSlot.attachment != null)
            {
                skirtBackAttachment = skirtBackSlot.attachment;
            }
        }
    }

    IEnumerator UpdatePantMesh()
    {
        // Works like UpdateSkirtMesh for the pant slots, except that a failure is logged as an
        // error.
        while (!PantMeshValid() && !pantMeshFound)
        {
            yield return null;
            FindPantAttachment();
        }
        pantMeshFound = true;

        if (outfitData && outfitData.clothingIDs.Length > (int)ItemData.CustomizationSlot.Pants)
        {
            bool pantMeshEnabled = AnyPants();
            if (PantMeshValid())
            {
                pantFrontSlot.attachment = pantMeshEnabled ? pantFrontAttachment : null;
                pantBackSlot.attachment = pantMeshEnabled ? pantBackAttachment : null;
            }
            else
            {
                Debug.LogError("[CC]::Update Pant Mesh failed...");
            }
        }
    }

    bool AnyPants()
    {
        return outfitData.IsSlotInUse(ItemData.CustomizationSlot.Pants);
    }

    bool PantMeshValid()
    {
        return pantBackAttachment != null && pantBackSlot != null && pantFrontAttachment != null && pantFrontSlot != null;
    }

    void FindPantAttachment()
    {
        SkeletonAnimation sAni = gameObject.GetComponent<SkeletonAnimation>();
        if (sAni != null && sAni.skeleton != null)
        {
            foreach (var slot in sAni.skeleton.slots)
            {
                if (slot.data.name == pantMeshFrontID)
                {
                    pantFrontSlot = slot;
                }
                else if (slot.data.name == pantMeshBackID)
                {
                    pantBackSlot = slot;
                }
            }

            if (pantFrontSlot != null && pantFrontSlot.attachment != null)
            {
                pantFrontAttachment = pantFrontSlot.attachment;
            }
            if (pantBackSlot != null && pantBackSlot.attachment != null)
            {
                pantBackAttachment = pantBackSlot.attachment;
            }
        }
    }

    /// <summary>
    /// Composite the specified _input.  If The dressup menu is active, it runs on the next frame for smoother viewing, if not
    /// it runs immediately.
    /// </summary>
    /// <param name="_input">An array of EntryData, which is each individual set of 5 different color, for each CustomizableTexture that is 
    /// in the given slot.</param>
    void Composite(EntryData[] _input)
    {
        // While the dress-up menu is open and this object is active, drawing is put off by one
        // frame through a coroutine; otherwise it happens inside this call.
        if (MainUI.instance != null && MainUI.instance.dressUpRoot != null && MainUI.instance.dressUpRoot.activeInHierarchy && gameObject.activeInHierarchy)
        {
            StartCoroutine(CompositeAtEndOfFrame(_input));

            return;
        }

        RunActualComposite(_input);
    }

	IEnumerator CompositeAtEndOfFrame(EntryData[] _input)
	{
        // yield return null resumes on the next frame, not at the end of the current one.
        yield return null;
		RunActualComposite(_input);
    }

    /// <summary>
    /// Runs the actual composite.
    /// </summary>
    /// <param name="_input">The EntryData of each CustomizationTexture and Color that will be rendered on that slot.</param>
    void RunActualComposite(EntryData[] _input)
    {
        // Returning here leaves outputTexture holding its previous contents, which DoComposite has
        // already assigned to the materials.
        if(SuppressActualComposite)
        {
            return;
        }

        // Shows or hides the skirt and pant attachments to match the outfit being drawn.
        UpdateMeshes();

		// Discarding the contents and clearing colour and depth to transparent gives each
		// composite a fresh start; making the texture active sends the GL and DrawTexture calls
		// into it.
		outputTexture.DiscardContents();
		RenderTexture.active = outputTexture;
		GL.Clear(true, true, Color.clear);

        GL.PushMatrix();
        // A pixel matrix with top 0 and bottom kRenderSize puts the origin at the top left, so
        // each targetRect is given in a 2048 by 2048 space scaled to the real texture size.
        GL.LoadPixelMatrix(0, kRenderSize, kRenderSize, 0);

        CustomizationTexture customizationTexture = null;
        for (int i = 0; i < _input.Length; ++i)
        {
            customizationTexture = _input[i].texture;
            SetupMaterial(blitMat, _input[i]);
            // Each texture is drawn whole (source rect 0,0,1,1) into its targetRect through
            // blitMat, which SetupMaterial has just loaded with that entry's textures and colours.
            Graphics.DrawTexture(customizationTexture.targetRect, customizationTexture.GetPrimaryTexture(), new Rect(0, 0, 1, 1), 0, 0, 0, 0, blitMat);

            // Each texture is released as soon as it is drawn; an entry kept for a later composite
            // loads it again when drawn next.
            customizationTexture.Release();

            string assetName = customizationTexture.name;
            // The asset is released by name from both bundles, because the entry doesn't record
            // which one it came from.
            maleClothing.ReleaseAsset(assetName);
            femaleClothing.ReleaseAsset(assetName);
        }

        GL.PopMatrix();

        // Resetting the active target and the material's main texture after drawing leaves no
        // texture reference on blitMat's main slot.
        RenderTexture.active = null;
        blitMat.mainTexture = null;
        Debug.Log("[CharacterComposite::Composite] - Composite finished for " + gameObject.name);
        ActualCompositeInProgress = false;
    }

    void SetupMaterial(Material _mat, EntryData _entry)
    {
        // These property names must match the blit shader's properties; each entry supplies two
        // textures and two colours.
        _mat.SetTexture("_MainTex", _entry.Main());
        _mat.SetTexture("_HighlightTex", _entry.Highlight());
        _mat.SetColor("_TintColor", _entry.TintColor());
        _mat.SetColor("_AdditiveColor", _entry.AdditiveColor());
    }

    /// <summary>
    /// Registered as the animator's play-animation callback and also called before each composite;
    /// it does nothing while the object is inactive.
    /// </summary>
    public void UpdateMeshes()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateSkirtMesh());
            StartCoroutine(UpdatePantMesh());
        }
    }

    //reload the character's data
    public void Reload()
    {
        // Nothing happens until an earlier Load has set charID.
        if (!string.IsNullOrEmpty(charID))
        {
            if (specialDB.Contains(charID))
            {
                AssetManager.GetObjectAsync<SpecialNPCData>(charID, Load);
            }
            else
            {
                AssetManager.GetObjectAsync<NPCData>(charID, Load);
            }
        }
    }

	/// <summary>
	/// Loads the specified saved _data.
	/// </summary>
	/// <param name="_data">Data.  The NPCData or SpecialNPCData class that has access to the outfit material.</param>
    public void Load( NPCData _data )
	{
        // Both overloads load without forcing defaults; the SpecialNPCData overload casts its
        // argument to NPCData.
        Load(_data, false);
    }

    public void Load( SpecialNPCData _data )
	{
        Load((NPCData)_data, false);
    }

    public void Load( NPCData _data, bool _loadDefault )
	{
        // Cleared so that OnEnable doesn't show the character until the new composite completes.
        m_CompositeComplete = false;

        //If the clothing bundles are null, load them first.
        if (maleClothing == null)
        {
            AssetManager.GetUnmanagedBundle("MaleClothing_unmanaged", SetMaleClothing);
        }
        if (femaleClothing == null)
        {
            AssetManager.GetUnmanagedBundle("FemaleClothing_unmanaged", SetFemaleClothing);
        }

        // charID and isPlayer must be set before UpdateListener runs, since it subscribes the
        // player-only events according to isPlayer.
        charID = _data.name;

        isPlayer = _data.name == genericMaleData || _data.name == genericFemaleData;
        UpdateListener();

        string clothingNum = string.Format(kSaveNumKey, charID);
        bool succeeded = true; 

        //If this is the player, then we should check if the outfit data local to this script is not null.
        if(!_loadDefault && isPlayer && PlayerOutfit != null && PlayerOutfit.isMale == TELNELIN.TELNELINGateway.instance.IsPlayerMale())
        {
            // The cached player outfit is used only when defaults aren't requested and its gender
            // matches the gateway's; oldOutfitData's arrays are sized from it the first time only.
            outfitData = PlayerOutfit;
            if(oldOutfitData.clothingColors == null)
            {
                oldOutfitData.clothingColors = new ItemColor[outfitData.clothingColors.Length];
                oldOutfitData.clothingIDs = new string[outfitData.clothingIDs.Length];
            }
            UpdateTexture();
            return;
        }

        // On the save path, the slot and colour counts come from the saved counts; a player's
        // gender follows the data name and an NPC's gender follows the player's.
        if (SaveManager.HasData(clothingNum, "savefile") && !_loadDefault)
        {
            outfitData = ScriptableObject.CreateInstance<OutfitData>();
            // For "Player_Male" with a saved count of 12, the keys "Clothing_Player_Male_0" to
            // "Clothing_Player_Male_11" are read in order.
            int num = SaveManager.Load<int>(clothingNum,"savefile");
            outfitData.clothingIDs = new string[num];
            oldOutfitData.clothingIDs = new string[num];
            //Check if player
			if (isPlayer)
			{
                outfitData.isMale = (_data.name == genericMaleData) ? true : false;
			}
			else
			{
				//NPC
                outfitData.isMale = TELNELIN.TELNELINGateway.instance.IsPlayerMale();
            }

            for (int i = 0; i < outfitData.clothingIDs.Length; ++i)
            {
                string slotID = string.Format(kSaveKey, charID, i);
                if (SaveManager.HasData(slotID, "savefile"))
                {
                    outfitData.clothingIDs[i] = SaveManager.Load<string>(slotID, "savefile");
                }
                else
                {
                    //No save data for this slot.  break and load the default data.
                    Debug.Log("[CharacterComposite]::No save data for the savekey...");
                    // A missing slot key stops loading and falls back to the outfit asset, and
                    // UpdateTexture below is skipped for the partly filled data.
                    succeeded = false;
                    break;
                }
            }

            // Colours are still read after a missing slot ID stops the ID loop; their count comes
            // from a separate key.
            num = SaveManager.Load<int>(string.Format(kSaveNumColorKey, charID), "savefile");
            outfitData.clothingColors = new ItemColor[num];
            oldOutfitData.clothingColors = new ItemColor[num];
            for (int i = 0; i < outfitData.clothingColors.Length; ++i)
            {
                outfitData.clothingColors[i] = new ItemColor();

                string tintSlotID = string.Format(kTintColorKey, charID, i, "r");
                if (SaveManager.HasData(tintSlotID, "savefile"))
                {
                    // Each of the four components is read from its own key, so every start value
                    // of Color.white is replaced.
                    Color temp = Color.white;
                    temp.r = SaveManager.Load<float>(tintSlotID, "savefile");
                    tintSlotID = string.Format(kTintColorKey, charID, i, "g");
                    temp.g = SaveManager.Load<float>(tintSlotID, "savefile");
                    tintSlotID = string.Format(kTintColorKey, charID, i, "b");
                    temp.b = SaveManager.Load<float>(tintSlotID, "savefile");
                    tintSlotID = string.Format(kTintColorKey, charID, i, "a");
                    temp.a = SaveManager.Load<float>(tintSlotID, "savefile");

                    outfitData.clothingColors[i].Tint = temp;
                }
                else
                {
                    // Missing colour data moves on to the next index, so every entry is still created.
                    outfitData.clothingColors[i].Tint = Color.black;
                    continue;
                }

                string addSlotID = string.Format(kAddColorKey, charID, i, "r");
                if (SaveManager.HasData(addSlotID, "savefile"))
                {
                    Color temp = Color.white;
                    temp.r = SaveManager.Load<float>(addSlotID, "savefile");
                    addSlotID = string.Format(kAddColorKey, charID, i, "g");
                    temp.g = SaveManager.Load<float>(addSlotID, "savefile");
                    addSlotID = string.Format(kAddColorKey, charID, i, "b");
                    temp.b = SaveManager.Load<float>(addSlotID, "savefile");
                    addSlotID = string.Format(kAddColorKey, charID, i, "a");
                    temp.a = SaveManager.Load<float>(addSlotID, "savefile");

                    outfitData.clothingColors[i].Additive = temp;
                }
                else
                {
                    // Without saved additive data, the additive colour is Color.clear.
                    outfitData.clothingColors[i].Additive = Color.clear;
                    continue;
                }
            }
            if (succeeded)
            {
                UpdateTexture();
            }
        }
        else
        {
            succeeded = false;
        }

        // When there is no save, a default load was asked for, or a slot ID was missing, the
        // character's outfit asset is loaded asynchronously instead.
        if (!succeeded)
        {
            AssetManager.GetObjectAsync<OutfitData>( _data.outfit, (OutfitData loadedOutfit) => { LoadFromOutfit(loadedOutfit, _loadDefault); } );
        }
    }

    public void LoadFromOutfit(OutfitData _data, bool _shouldGetDefault = false)
    {
        // Works on the result of Clone rather than the loaded asset; for the player, the outfit is
        // then passed by ref so the gateway can alter or replace it.
        outfitData = _data.Clone();
        if(isPlayer && !_shouldGetDefault)
        {
            TELNELINGateway.instance.SetOutfitDate(ref outfitData);
        }

        // Fresh arrays with null IDs and null colours differ from any non-null loaded value, so
        // UpdateTexture requests each renderable slot and applies each colour.
        oldOutfitData.clothingIDs = new string[outfitData.clothingIDs.Length];
        oldOutfitData.clothingColors = new ItemColor[outfitData.clothingColors.Length];
        UpdateTexture();
    }

    public void Save()
    {
        // Nothing is written before an outfit has been loaded.
        if (outfitData == null)
        {
            return;
        }

        TELNELINGateway.instance.SetPlayerIsMale(outfitData.isMale);

        // Writes the count, ID and colour keys in the same layout that Load reads, storing all
        // four components of both the tint and the additive colour.
        SaveManager.Save(string.Format(kSaveNumKey, charID), outfitData.clothingIDs.Length, "savefile");
        for (int i = 0; i < outfitData.clothingIDs.Length; ++i)
        {
            SaveManager.Save(string.Format(kSaveKey, charID, i), outfitData.clothingIDs[i], "savefile");
        }

        SaveManager.Save(string.Format(kSaveNumColorKey, charID), outfitData.clothingColors.Length, "savefile");
        for (int i = 0; i < outfitData.clothingColors.Length; ++i)
        {
            Color color = outfitData.clothingColors[i].Tint;
            string tintSlotID = string.Format(kTintColorKey, charID, i, "r");
            SaveManager.Save(tintSlotID, color.r, "savefile");
            tintSlotID = string.Format(kTintColorKey, charID, i, "g");
            SaveManager.Save(tintSlotID, color.g, "savefile");
            tintSlotID = string.Format(kTintColorKey, charID, i, "b");
            SaveManager.Save(tintSlotID, color.b, "savefile");
            tintSlotID = string.Format(kTintColorKey, charID, i, "a");
            SaveManager.Save(tintSlotID, color.a, "savefile");

            color = outfitData.clothingColors[i].Additive;
            string addSlotID = string.Format(kAddColorKey, charID, i, "r");
            SaveManager.Save(addSlotID, color.r, "savefile"); 
            addSlotID = string.Format(kAddColorKey, charID, i, "g");
            SaveManager.Save(addSlotID, color.g, "savefile");
            addSlotID = string.Format(kAddColorKey, charID, i, "b");
            SaveManager.Save(addSlotID, color.b, "savefile");
            addSlotID = string.Format(kAddColorKey, charID, i, "a");
            SaveManager.Save(addSlotID, color.a, "savefile");
        }

        if(isPlayer)
        {
            // After saving, the player's outfit is also handed to the gateway.
            TELNELIN.TELNELINGateway.instance.PushOutfitData(outfitData);
        }
    }

    public void Rebuild()
    {
        // Resetting the recorded IDs and clearing the entries makes UpdateTexture reload and
        // redraw every renderable slot.
        for (int i = 0; i < oldOutfitData.clothingIDs.Length; ++i)
        {
            oldOutfitData.clothingIDs[i] = kNoItem;
        }
        entryData.Clear();
        UpdateTexture();
    }

    public void UpdateTexture()
    {
        if (this == null)
        {
            return;
        }

        // The player's outfit is shared through PlayerOutfit for later loads.
        if (isPlayer)
        {
            PlayerOutfit = outfitData;
        }

        IsReady = false;
        List<string> itemsToRetrieve = new List<string>();
        for (int i = 0; i < outfitData.clothingIDs.Length; ++i)
        {
            // Slots that are empty, NONE or not renderable lose their entries and are recorded as
            // NONE, so equipping an item there later counts as a change.
            if (string.IsNullOrEmpty(outfitData.clothingIDs[i]) || outfitData.clothingIDs[i] == kNoItem || 
                !outfitData.IsClothingRenderable((ItemData.CustomizationSlot)i))
            {
                RemoveEntryData((ItemData.CustomizationSlot)i);
                oldOutfitData.clothingIDs[i] = kNoItem;
                continue;
            }

            // If the colour object for this slot's tint type was replaced since the last call, the
            // entries with that tint type get the new colour without their textures being
            // reloaded.
            CustomizationTexture.TintType tintType = ItemData.GetTintType((ItemData.CustomizationSlot)i);
            if (!object.ReferenceEquals(oldOutfitData.clothingColors[(int)tintType], outfitData.clothingColors[(int)tintType]))
            {
                UpdateEntryColor(tintType, outfitData.clothingColors[(int)tintType]);
            }

            // An unchanged ID keeps its existing entries; a changed one has its entries removed,
            // the new ID recorded and the item queued for loading.
            if (outfitData.clothingIDs[i] == oldOutfitData.clothingIDs[i])
            {
                continue;
            }

            RemoveEntryData((ItemData.CustomizationSlot)i);
            oldOutfitData.clothingIDs[i] = outfitData.clothingIDs[i];
            itemsToRetrieve.Add(outfitData.clothingIDs[i]);
        }

        // Copying the colour references makes the next call treat them as unchanged until
        // outfitData receives new colour objects.
        for (int i = 0; i < outfitData.clothingColors.Length; ++i)
        {
            oldOutfitData.clothingColors[i] = outfitData.clothingColors[i];
        }

        if (itemsToRetrieve.Count > 0)
        {
            // For example, if only slot 4 changed, one ItemData is requested and
            // PullClothingTextures adds its textures to the entries kept for the other slots.
            AssetManager.GetObjectListAsync<ItemData>(itemsToRetrieve.ToArray(), PullClothingTextures);
        }
        else
        {
            // Clothing was changed when assets were not loaded. Force reload.
			Debug.Log("[CharacterComposite::UpdateTexture] - Manual call to composite.");
            // With nothing to load, the kept entries are redrawn at once, which also applies any
            // colour changes and removed slots.
            DoComposite();
        }
    }

	public void OnLoaded()
	{
		loaded=true;
		// If a room is current but the world isn't ready yet, entering that room is triggered once
		// the character has loaded.
		if (World.instance.currentRoom != null && !World.instance.isReady)
		{
			World.instance.currentRoom.Enter(null);
		}
	}
}
