/*
 * Tracks which clothing items and colors are locked, indexed by each asset's uniqueID, and saves
 * both lock arrays in the save file. It also keeps per-item "attention" flags that live only in
 * memory. Initialize first loads the saved locks, or starts with everything locked. It then starts
 * the item and color-set asset databases and asynchronously fetches a default outfit chosen by the
 * player's gender. The public per-ID accessors initialize lazily on first use, and the per-ID lock
 * setters save the whole state after every change. Wallet level and spirit events flag matching
 * items for attention, and the combined attention flag is pushed to registered listeners when set
 * and on each enable.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class ClothingManager : MonoBehaviour
{
	//---------------------------
	// CONSTANTS
	//---------------------------
	public const string kSaveKey		= "Player Clothing";
	public const string kColorSaveKey	= "Player Colors";
	private const string kSaveFile		= "savefile";

	public const string kDefaultFemaleOutfit = "Default_Female";
	public const string kDefaultMaleOutfit = "Default_Male";

	/// <summary>
	/// Minimum length of the item lock array. A shorter saved array is padded up to this length,
	/// and the padded entries are false (unlocked), because new bool arrays start false.
	/// </summary>
	public const int kMaxClothing		= 1500;
	public const int kMaxColors			= 50;

	//---------------------------
	// MEMBERS
	//---------------------------
	private bool						m_Initialized		= false;

	/// <summary>
	/// Indexed by ItemData.uniqueID; true means locked. Saved under kSaveKey.
	/// </summary>
	private bool[]						m_IsLocked			= null;
	private bool[]						m_IsColorLocked		= null;
	/// <summary>
	/// Same length as m_IsLocked so one uniqueID indexes both. Never saved: every Load resets it to
	/// all false.
	/// </summary>
	private bool[]						m_ItemAttention		= null;

	/// <summary>
	/// Set by SetAttention(bool); a call for one item works it out from m_ItemAttention.
	/// </summary>
	private bool						m_AnyAttention		= false;
	/// <summary>
	/// Multicast delegate built by RegisterForAttentionChange and DeregisterForAttentionChange. It
	/// is invoked with the current m_AnyAttention.
	/// </summary>
	private Action<bool>				onAttentionChange	= null;

	private string[]					m_SlotNames			= null;
	/// <summary>
	/// Assigned only inside the AssetManager callback, so GetDefaultItem depends on that load
	/// having finished.
	/// </summary>
	private OutfitData					m_DefaultOutfit;	// not saved

	//---------------------------
	// IO HANDLERS
	//---------------------------
	private AssetDBHandler<ItemData>	m_Items					= new AssetDBHandler<ItemData>();
	private AssetDBHandler<ItemColorSet>m_ColorSets				= new AssetDBHandler<ItemColorSet>();

	public List<ItemData>				Items
	{
		get { return (m_Items.Assets); }
	}

	public List<ItemColorSet> ColorSets
	{
		get { return (m_ColorSets.Assets); }
	}

	public bool IsReady
	{
		get { return (m_Items.IsReady && m_ColorSets.IsReady); }
	}

	public string[] SlotNames
	{
		get
		{
			if (m_SlotNames != null)
			{
				return (m_SlotNames);
			}

			// Built once and cached. Each CustomizationSlot name is lowercased, in the order
			// Enum.GetNames returns them; for example Pants becomes "pants".
			string[]	enumNames	= Enum.GetNames(typeof(ItemData.CustomizationSlot));
			m_SlotNames		= new string[enumNames.Length];

			for (int i = 0; i < enumNames.Length; ++i)
			{
				m_SlotNames[i]	= enumNames[i].ToLower();
			}

			return (m_SlotNames);
		}
	}

	//---------------------------
	// OnEnable / OnDisable
	//---------------------------
	private void Awake()
	{
		if (!m_Initialized)
		{
			Initialize();
		}
	}

	private void OnEnable()
	{
		// Re-sends the current combined flag, so listeners see the state each time the component
		// is enabled.
		if (onAttentionChange != null)
		{
			onAttentionChange(m_AnyAttention);
		}

		if (Wallet.instance != null)
		{
			// Mirrored in OnDisable. If Wallet.instance is null at enable time, no level or spirit
			// unlocks are flagged until a later enable finds it.
			Wallet.instance.OnLevelUpdate += OnLevelUpListener;
			Wallet.instance.OnSpiritUpdate += OnSpiritUpListener;
		}
	}

	private void OnDisable()
	{
		if (Wallet.instance != null)
		{
			Wallet.instance.OnLevelUpdate -= OnLevelUpListener;
			Wallet.instance.OnSpiritUpdate -= OnSpiritUpListener;
		}
	}

	//---------------------------
	// INITIALIZERS
	//---------------------------
	private void Initialize()
	{
		// load save profile
		Load();

		// Set right after Load, so the lock and attention arrays already exist when any accessor
		// checks this flag.
		m_Initialized	= true;

		// load item DB
		m_Items.Initialize			(null);
		m_ColorSets.Initialize		(null);

		InitializeDefaults();
	}

	/// <summary>
	/// The gender is read at call time. Calling again replaces m_DefaultOutfit once the new asset
	/// arrives.
	/// </summary>
	public void InitializeDefaults()
	{
		if (TELNELIN.TELNELINGateway.instance.IsPlayerMale())
		{
			AssetManager.GetObjectAsync<OutfitData>(kDefaultMaleOutfit, 
				delegate(OutfitData _outfit) 
				{
					m_DefaultOutfit	= _outfit;
				});
		}
		else 
		{
			AssetManager.GetObjectAsync<OutfitData>(kDefaultFemaleOutfit, 
				delegate(OutfitData _outfit) 
				{
					m_DefaultOutfit	= _outfit;
				});
		}
	}

	//---------------------------
	// ATTENTION
	//---------------------------
	private bool DetermineAnyAttention()
	{
		// Linear scan that stops at the first flagged item; all false gives false.
		for (int i = 0; i < m_ItemAttention.Length; ++i)
		{
			if (m_ItemAttention[i] == true)
			{
				return (true);
			}
		}

		return (false);
	}

	//---------------------------
	// SAVING / LOADING
	//---------------------------
	public void Load()
	{
		//--
		if (SaveManager.HasData(kSaveKey, kSaveFile))
		{
			m_IsLocked	= SaveManager.Load<bool[]>(kSaveKey, kSaveFile);

			// Grows an old, shorter save to kMaxClothing. For example, a saved length of 1200 is
			// copied into 1500 entries, with 1200..1499 false. Longer saved arrays are kept at
			// their length.
			if (m_IsLocked.Length < kMaxClothing)
			{
				bool[] newLocked	= new bool[kMaxClothing];
				m_IsLocked.CopyTo(newLocked, 0);
				m_IsLocked			= newLocked;
			}

			// Sized from the lock array, not from kMaxClothing, so it matches even when a saved
			// array is longer than 1500.
			m_ItemAttention			= new bool[m_IsLocked.Length];
			for(int i = 0; i < m_ItemAttention.Length; ++i)
			{
				m_ItemAttention[i]	= false;
			}
		}
		else 
		{
			// default locks
			m_IsLocked		= new bool[kMaxClothing];
			// A new profile starts with every item locked.
			for(int i = 0; i < m_IsLocked.Length; ++i)
			{
				m_IsLocked[i]	= true;
			}


			m_ItemAttention	= new bool[kMaxClothing];
			for(int i = 0; i < m_ItemAttention.Length; ++i)
			{
				m_ItemAttention[i]	= false;
			}
		}

		if (SaveManager.HasData(kColorSaveKey, kSaveFile))
		{
			// Same padding rule as the item locks, with a minimum of kMaxColors (50) entries.
			m_IsColorLocked	= SaveManager.Load<bool[]>(kColorSaveKey, kSaveFile);

			if (m_IsColorLocked.Length < kMaxColors)
			{
				bool[] newLocked	= new bool[kMaxColors];
				m_IsColorLocked.CopyTo(newLocked, 0);
				m_IsColorLocked		= newLocked;
			}
		}
		else 
		{
			// default locks
			m_IsColorLocked	= new bool[kMaxColors];
			for(int i = 0; i < m_IsColorLocked.Length; ++i)
			{
				m_IsColorLocked[i]	= true;
			}
		}
	}

	public void Save()
	{
		// Writes both arrays each time, under separate keys in the same save file.
		SaveManager.Save(kSaveKey, m_IsLocked, kSaveFile);
		SaveManager.Save(kColorSaveKey, m_IsColorLocked, kSaveFile);
	}

	//---------------------------
	// PUBLIC INTERACTION
	//---------------------------
	public bool IsLocked(int _uniqueID)
	{
		// A negative ID is only logged before the array read. Valid IDs run from 0 to the array
		// length minus one.
		if (_uniqueID < 0) {
			Debug.LogError("You appear to have forgotten to rebuild item index numbers.");
		}

		if (!m_Initialized)
		{
			Initialize();
		}

		return (m_IsLocked[_uniqueID]);
	}

	public bool IsColorLocked(int _uniqueID)
	{
		if (_uniqueID < 0) {
			Debug.LogError("You appear to have forgotten to rebuild color index numbers.");
		}

		if (!m_Initialized)
		{
			Initialize();
		}

		return (m_IsColorLocked[_uniqueID]);
	}

	public bool HasAttention(int _uniqueID)
	{
		if (_uniqueID < 0) {
			Debug.LogError("You appear to have forgotten to rebuild item index numbers.");
		}
		
		if (!m_Initialized)
		{
			Initialize();
		}

		return (m_ItemAttention[_uniqueID]);
	}

	public void SetLocked(int _uniqueID, bool _locked)
	{
		if (!m_Initialized)
		{
			Initialize();
		}

		// The gateway is told about the change first; then the local array is updated and
		// everything is saved.
		TELNELIN.TELNELINGateway.instance.SetItemLock(_uniqueID, _locked);
		
		m_IsLocked[_uniqueID]	= _locked;
		Save();
	}

	public void SetColorLocked(int _uniqueID, bool _locked)
	{
		if (!m_Initialized)
		{
			Initialize();
		}

		m_IsColorLocked[_uniqueID]	= _locked;
		Save();
	}

	public void SetLocked(string _itemName, bool _isLocked)
	{
		// get that ItemData!
		ItemData	data	= Items.Find(o => o != null && o.name == _itemName);

		if (data != null)
		{
			// If the state is unchanged, the method returns early and the attention flag is left
			// alone.
			if (IsLocked(data.uniqueID).Equals(_isLocked))
			{
				return;
			}

			SetLocked(data.uniqueID, _isLocked);
			// Unlocking flags the item for attention, and locking clears the flag; the combined
			// flag is then recomputed.
			SetAttention(data.uniqueID, (_isLocked == false));
		}
	}

	/// <summary>
	/// Changes only the in-memory arrays. It does not call the gateway, does not touch attention
	/// flags, and is written out on the next Save.
	/// </summary>
	public void SetLockStateAll(bool _isLocked)
	{
		for(int i = 0; i < m_IsLocked.Length; ++i)
		{
			m_IsLocked[i]	= _isLocked;
		}
		
		for(int i = 0; i < m_IsColorLocked.Length; ++i)
		{
			m_IsColorLocked[i]	= _isLocked;
		}
	}

	public void SetAttention(bool _attention)
	{
		if (!m_Initialized)
		{
			Initialize();
		}

		// Overwrites the combined flag directly and notifies listeners even when the value is
		// unchanged.
		m_AnyAttention	= _attention;

		if (onAttentionChange != null)
		{
			onAttentionChange(m_AnyAttention);
		}

	}

	public void SetAttention(int _uniqueID, bool _attention)
	{
		if (!m_Initialized)
		{
			Initialize();
		}

		m_ItemAttention[_uniqueID]	= _attention;
		// The global flag stays set while any item is still flagged.
		SetAttention(DetermineAnyAttention());
	}

	public void SetAttention(string _itemName, bool _attention)
	{
		// get that ItemData!
		ItemData	data	= Items.Find(o => o != null && o.name == _itemName);

		if (data != null)
		{
			SetAttention(data.uniqueID, _attention);
		}
	}

	// wallet listener, for level unlocks
	public void OnLevelUpListener(int _newLevel)
	{
		foreach(ItemData itemData in Items)
		{
			if (itemData == null)
			{
				continue;
			}

			// Only an exact level match for the player's gender is flagged. For example, reaching
			// level 5 flags items with levelRequirement 5, not those below it.
			if (itemData.levelRequirement == _newLevel && itemData.maleItem == TELNELIN.TELNELINGateway.instance.IsPlayerMale())
			{
				SetAttention(itemData.uniqueID, true);
			}
		}
	}

	// wallet listener, for spirit unlocks
	public void OnSpiritUpListener(int _newSpirit)
	{
		if (m_Items == null)
		{
			return;
		}

		foreach(ItemData itemData in Items)
		{
			if (itemData == null)
			{
				continue;
			}

			// Unlike the level listener, there is no gender filter here.
			if (itemData.spiritRequirement == _newSpirit)
			{
				SetAttention(itemData.uniqueID, true);
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first non-null item with this name, or null.
	/// </summary>
	public ItemData GetItem(string _itemName)
	{
		foreach(ItemData itemData in Items)
		{
			if (itemData == null)
			{
				continue;
			}

			if (itemData.name == _itemName)
			{
				return (itemData);
			}
		}

		return (null);
	}

	public ItemData GetItem(int _uniqueID)
	{
		foreach(ItemData itemData in Items)
		{
			if (itemData == null)
			{
				continue;
			}

			if (itemData.uniqueID == _uniqueID)
			{
				return (itemData);
			}
		}
		
		return (null);
	}

	public string GetDefaultItem(ItemData.CustomizationSlot _slot)
	{
		// this is an exception case because pants and skirts are the same thing, essentially
		if (_slot == ItemData.CustomizationSlot.Skirt || _slot == ItemData.CustomizationSlot.Pants)
		{
			// Pants and skirt resolve to one item. If the default outfit's pants slot is empty or
			// null, the skirt item is returned for either slot.
			string pants = m_DefaultOutfit.GetItemInSlot(ItemData.CustomizationSlot.Pants);
			string skirt = m_DefaultOutfit.GetItemInSlot(ItemData.CustomizationSlot.Skirt);

			return string.IsNullOrEmpty(pants) ? skirt : pants;
		}

		return m_DefaultOutfit.GetItemInSlot(_slot);
	}

	//---------------------------
	// EVENTS
	//---------------------------
	public void RegisterForAttentionChange(Action<bool> _onAttentionChange)
	{
		// Multicast add: registering the same delegate twice makes it fire twice, and each
		// Deregister call removes one copy.
		onAttentionChange	+= _onAttentionChange;
	}

	public void DeregisterForAttentionChange(Action<bool> _onAttentionChange)
	{
		onAttentionChange	-= _onAttentionChange;
	}
}
