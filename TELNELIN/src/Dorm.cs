/*
 * Keeps one furniture slot per furniture type in a dorm room and saves the chosen furniture, the
 * lock flags and the room overlay. Start gathers the child furniture into an array indexed by
 * type, then starts loading the asset database. The database callback restores the saved or
 * default furniture and the overlay, and only then initializes the dorm menu. Disabling the
 * component saves everything under the "savefile" file. Lock flags are indexed by each asset's
 * purchase uniqueID, so every such ID must be smaller than the lock array's length.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Dorm : MonoBehaviour
{
	private const string kFurnitureSaveKey = "Current Furniture State";
	private const string kFurnitureLockSaveKey = "Furniture Lock info";
	private const string kOverlaySaveKey = "Current Overlay";

    private FurnitureObject[] m_Furniture;
    /// <summary>
    /// Indexed by PurchaseInfo.uniqueID rather than by type; true means locked.
    /// </summary>
    private bool[] m_IsFurnitureLocked;

    private AssetDBHandler<FurnitureAsset> m_Assets = new AssetDBHandler<FurnitureAsset>();
    [SerializeField]
    private ExitPoint m_ExitPoint;

    public List<FurnitureAsset> FurnitureAssets
    {
        get { return m_Assets.Assets; }
    }

    public ExitPoint Exit
    {
        get { return m_ExitPoint; }
    }


	void Start ()
	{
		FindAllFurniture();
        // The loading callback needs m_Furniture already filled, so FindAllFurniture has to run
        // first.
        m_Assets.Initialize(OnFurnitureDBRead);
	}	


	void OnEnable()
	{
		MainUI.instance.dormMenuRoot.gameObject.SetActive(true);
	}


	// Disactive all the menuroot because if they don't and you disactive this gameobject,
	// all buttons stop being active and we stop receiving callbacks
	void OnDisable()
	{
		// Saving happens before the menu is hidden, so leaving the dorm keeps the latest layout.
		Save();

		MainUI.instance.dormMenuRoot.gameObject.SetActive(false);
	}


    void OnFurnitureDBRead()
    {
        if (!LoadFurniture())
        {
            // Loop all assets and check for the once that are default and should be the first ones to show
            for (int i = 0; i < m_Assets.Assets.Count; ++i)
            {
                FurnitureAsset asset = m_Assets.Assets[i];
                if (asset.IsDefault)
                {
                    SetFurniture(asset.FurnitureType, asset);
                }
            }


        }
        LoadOverlay();

        // The menu is initialized only after the assets have loaded, so it can read
        // FurnitureAssets.
        MainUI.instance.dormMenuRoot.Initialize(this);
    }


	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Space)) 
		{
			int furnitureTypeCount = System.Enum.GetNames (typeof(FurnitureAsset.Type)).Length;
			int randomFurnitureType = UnityEngine.Random.Range(0, furnitureTypeCount);
			// The random pick can be type 0, and any type without a slot only logs an error; a
			// null asset is passed to that slot.
			SetFurniture((FurnitureAsset.Type)randomFurnitureType, null);
		}
	}


	void FindAllFurniture()
	{
		FurnitureObject[] foundFurniture = gameObject.GetComponentsInChildren<FurnitureObject> ();

		if (foundFurniture.Length == 0) {
			Debug.LogError ("[Dorm::FindAllFurniture] - Found no furniture in the object!");
			return;
		}

		int furnitureTypeCount = System.Enum.GetNames (typeof(FurnitureAsset.Type)).Length;
		// Sized by the number of enum names, so a type's int value is its index; with 5 names,
		// valid indices are 0 to 4.
		m_Furniture = new FurnitureObject[furnitureTypeCount];

		for (int i = 0; i < foundFurniture.Length; ++i) 
        {
			int index = (int)foundFurniture[i].Type;
			if (index >= furnitureTypeCount) {
				Debug.LogError("[Dorm::FindAllFurniture] - Type set for <" + foundFurniture[i].name + "> is incorrect. Please update the type!");
				continue;
			}

			if (m_Furniture[index] != null)
			{
				Debug.LogWarning("[Dorm::FindAllFurniture] - Found 2 furniture objects of type <" + foundFurniture[i].Type.ToString() + ">!");
			}

			// For duplicate types the later object found replaces the earlier one.
			m_Furniture[index] = foundFurniture[i];
		}
	}

    bool LoadOverlay()
    {
		if (!SaveManager.HasData(kOverlaySaveKey, "savefile"))
			return false;

		string overlay = SaveManager.Load<string>(kOverlaySaveKey, "savefile");

        Room currentRoom = gameObject.GetComponent<Room>();
        currentRoom.ApplyOverlay(overlay);

        return true;
    }

	bool LoadFurniture()
	{
		// With no saved lock data, this is a first run: every flag starts locked, and then the
		// default assets are placed and unlocked.
		if (!SaveManager.HasData(kFurnitureLockSaveKey, "savefile"))
        {
            m_IsFurnitureLocked = new bool[200];
            for (int i = 0; i < 200; ++i)
            {
                m_IsFurnitureLocked[i] = true;
            }

			// Loop all assets and check for the once that are default and should be the first ones to show
            for (int i = 0; i < m_Assets.Assets.Count; ++i)
			{
                FurnitureAsset asset = m_Assets.Assets[i];
                if (asset.IsDefault)
				{
                    SetFurniture(asset.FurnitureType, asset);
                    m_IsFurnitureLocked[asset.PurchaseInfo.uniqueID] = false;
				}
			}
		}
        else
        {

            m_IsFurnitureLocked = SaveManager.Load<bool[]>(kFurnitureLockSaveKey, "savefile");
            // Entry i holds the uniqueID of the furniture for type i, as written by Save.
            int[] furnitureIDs = SaveManager.Load<int[]>(kFurnitureSaveKey, "savefile");

            int furnitureTypeCount = System.Enum.GetNames(typeof(FurnitureAsset.Type)).Length;
            // Start i at 1 because type 0 is unused and i would rather contiue to skip index 0 when iterating
			for (int i = 1; i < furnitureIDs.Length; ++i)
			{
				// IDs with no matching asset are skipped, so that slot keeps its current
				// furniture.
				FurnitureAsset asset = m_Assets.Assets.Find(o => o.PurchaseInfo.uniqueID == furnitureIDs[i]);
				if (asset != null)
				{
					SetFurniture(asset.FurnitureType, asset);
				}
			}
		}
		
		return true;
	}

	public void Save() 
	{
		// Nothing is written if Start found no furniture.
		if (m_Furniture == null || m_Furniture.Length == 0) {
			// If we haven't saved, then we haven't set up the dorm either, so we wont have to load it in at all.
			return;
		}
            
		int furnitureTypeCount = System.Enum.GetNames(typeof(FurnitureAsset.Type)).Length;
		int[] IDs = new int[furnitureTypeCount];
		// Index 0 is left as 0, which matches LoadFurniture starting at 1.
		for (int i = 1; i < furnitureTypeCount; ++i)
		{
			// Every type from 1 upward needs a slot holding an asset.
			IDs[i] = m_Furniture[i].Asset.PurchaseInfo.uniqueID;
		}

		SaveManager.Save(kFurnitureSaveKey, (ICollection)IDs, "savefile");
        SaveManager.Save(kFurnitureLockSaveKey, (ICollection)m_IsFurnitureLocked, "savefile");

        Room currentRoom = gameObject.GetComponent<Room>();
        string currentOverlay = currentRoom.GetCurrentOverlay();
        if (currentOverlay != null)
        {
			SaveManager.Save(kOverlaySaveKey, currentOverlay, "savefile");
        }
        else
        {
			// A placeholder is written so the overlay key is present after every save.
			SaveManager.Save(kOverlaySaveKey, "<none>", "savefile");
        }
	}


    public FurnitureObject GetFurniture(FurnitureAsset.Type _type)
    {
		return m_Furniture [(int)_type];
	}

	public void SetFurniture(FurnitureAsset.Type _type, FurnitureAsset _asset)
	{
		// The slot array is indexed directly by the type's int value, so the type must be within
		// the enum's range.
		if (m_Furniture [(int)_type] == null) 
		{
			Debug.LogError("[Dorm::SetFurniture] - Found no furniture at type <" + _type.ToString() + ">!");
			return;
		} 

		m_Furniture[(int)_type].SetFurniture(_asset);
	}

    public bool IsFurnitureLocked(FurnitureAsset _asset)
    {
        return m_IsFurnitureLocked[_asset.PurchaseInfo.uniqueID];
    }

    public void UnlockFurniture(FurnitureAsset _asset)
    {
        m_IsFurnitureLocked[_asset.PurchaseInfo.uniqueID] = false;
    }
}
