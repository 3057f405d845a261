/*
 * Drives one shop grid cell. Initialize stores the item data, requests its icon, and shows either
 * a currency cost or a lock with the level requirement. Icons load asynchronously through
 * AssetManager as male or female icon textures, chosen by whether the name contains "shopicon_m".
 * m_PendingIcon records the latest request so a late callback can give back a texture the cell no
 * longer wants. Cull loads the icon while the cell overlaps a given area and unloads it otherwise;
 * disabling or destroying the cell also releases it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopGridItem : MonoBehaviour {

	// Public Members

	public RawImage itemIcon;
	public GameObject costPanel;
	public Text cashAmount;
	public Image softIcon, hardIcon, lockIcon;
	public GameObject equipIcon; // When the player already has the item unlocked
	public ItemData itemData;
	public GameObject attentionIcon; // The "!" icon for when clothing items are above level.
	public GameObject loadingIcon;

	// Private Members
	private enum IconState {
		Soft,
		Hard,
		Lock
	}

	// Cached Parameters
	private GameObject m_ChildArrow;
	private string m_PendingIcon; // Texture name the latest LoadIcon asked for, null once unloaded

	// Creatue Getters & Setters

	public bool Equipped {
		get {
			if (equipIcon) {
				return equipIcon.activeSelf;
			}
			return false;
		}

		set {
			if (equipIcon) {
				equipIcon.SetActive(value);
			}
		}
	}

	public bool Attention {
		get {
			if (attentionIcon == null) {
				return false;
			}

			return attentionIcon.activeSelf;
		}

		set {
			if (attentionIcon != null) {
				attentionIcon.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Reparents the arrow under this cell, 90 units to its left, and moves the cell to the last
	/// sibling so it draws above the other cells before the arrow is activated.
	/// </summary>
	public void SetArrowChild(TutorialArrowPopup arrow) {
		m_ChildArrow = arrow.gameObject;
		m_ChildArrow.transform.parent = this.transform;
		m_ChildArrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(-90.0f, 0.0f);
		this.transform.SetAsLastSibling();


		Message arrow_message = new Message("Show Arrow FTUE");
		arrow_message.AddParameter("Arrow_Name", arrow.name);
		arrow.ActivateArrow(arrow_message);
	}

    // Entity Callbacks

    void OnDestroy() {
        UnloadIcon();

        if (m_ChildArrow) {
            m_ChildArrow.transform.parent = null;
        }
    }

    /// <summary>
    /// Releases the icon and clears both flags, so the cell shows neither when it is next enabled.
    /// </summary>
    void OnDisable() {
        UnloadIcon();
        
        this.Equipped = false;

        this.Attention = false;
    }

    /// <summary>
    /// An empty texture name makes no request and leaves m_PendingIcon as it was. For example,
    /// "ShopIcon_M_Hat" lowercases to contain "shopicon_m" and loads as a MaleIconTexture.
    /// </summary>
    public void LoadIcon() {
        if(string.IsNullOrEmpty(itemData.iconTexture)) {
            return;
        }

        bool isMale = itemData.iconTexture.ToLower().Contains("shopicon_m");
        m_PendingIcon = itemData.iconTexture;
        if(isMale) {
            AssetManager.GetObjectAsync<MaleIconTexture>(itemData.iconTexture, OnIconLoadedCallback<MaleIconTexture>);
        } else {
            AssetManager.GetObjectAsync<FemaleIconTexture>(itemData.iconTexture, OnIconLoadedCallback<FemaleIconTexture>);
        }
    }

    /// <summary>
    /// The load is asynchronous, so this can run after the cell has been reused or destroyed. A
    /// null texture is ignored; a texture no longer wanted by this cell is released again.
    /// </summary>
    void OnIconLoadedCallback<T>(T tex) where T : IconTexture {
        if(tex == null) {
            return;
        }
        // Matching is by name. A load that finishes after UnloadIcon (pending is null), or after a
        // newer request for another texture, is handed back instead of shown.
        if(itemIcon == null || tex.name != m_PendingIcon) {
            AssetManager.ReleaseAsset<T>(tex.name);
            return;
        }
        itemIcon.texture = tex.icon;
    }

    /// <summary>
    /// Clears the pending name first, so loads still in flight are released when they arrive. The
    /// male or female type is picked by the same name test as LoadIcon, so the release matches the
    /// type that was loaded. A texture named icon_world_lock is neither released nor cleared.
    /// </summary>
    public void UnloadIcon() {
        m_PendingIcon = null;
        if(itemIcon && itemIcon.texture != null && itemIcon.texture.name != "icon_world_lock") {
            var isMale = itemIcon.texture.name.ToLower().Contains("shopicon_m");

            if (isMale) {
                AssetManager.ReleaseAsset<MaleIconTexture>(itemIcon.texture.name);
            } else {
                AssetManager.ReleaseAsset<FemaleIconTexture>(itemIcon.texture.name);
            }

            itemIcon.texture = null;
        }
    }

    public void Initialize(ItemData data) {
        itemData = data;

        LoadIcon();

        // Buyable or already unlocked: the cost panel shows only while the item is locked. A hard
        // cost wins over a soft one; with hard 5 and soft 100 the Hard icon shows with "5". If
        // both are 0, the icons and text keep their earlier state.
        if (itemData.CanBuy() || !itemData.IsLocked()) {

			costPanel.gameObject.SetActive(itemData.IsLocked());
			if (data.hardCurrencyCost > 0) {
				SetIcon(ShopGridItem.IconState.Hard);
				cashAmount.text = data.hardCurrencyCost.ToString();
			} else if (data.softCurrencyCost > 0) {
				SetIcon(ShopGridItem.IconState.Soft);
				cashAmount.text = data.softCurrencyCost.ToString();
			}

			// Items needing level 0 or 1 have their flag cleared before it is read, so they never
			// show the "!".
			if (itemData.levelRequirement <= 1) {
				World.instance.clothingManager.SetAttention(itemData.uniqueID, false);
			}

			Attention = World.instance.clothingManager.HasAttention(itemData.uniqueID);

		} else {

			// Locked and not buyable: the panel shows the lock icon and the level requirement
			// instead of a price.
			costPanel.gameObject.SetActive(true);
			SetIcon(ShopGridItem.IconState.Lock);
			cashAmount.text = itemData.levelRequirement.ToString();
		}

	}

	/// <summary>
	/// Exactly one of the three icons ends up active.
	/// </summary>
	private void SetIcon(ShopGridItem.IconState _state) {

		softIcon.gameObject.SetActive(_state == ShopGridItem.IconState.Soft);
		hardIcon.gameObject.SetActive(_state == ShopGridItem.IconState.Hard);
		lockIcon.gameObject.SetActive(_state == ShopGridItem.IconState.Lock);

	}


    // Culling Methods

    public void Cull(Rect _area) {
        // Builds world-space bounds: the rect size is scaled by lossyScale and centred on the
        // transform. A 100x100 rect at scale 0.5 becomes 50x50 around the position.
        var bounds = gameObject.GetComponent<RectTransform>().rect;
        bounds.width *= transform.lossyScale.x;
        bounds.height *= transform.lossyScale.y;
        bounds.center = transform.position;

        Vector2[] areaPts = new Vector2[4]
        {
            new Vector2(bounds.xMin, bounds.yMin),
            new Vector2(bounds.xMin, bounds.yMax),
            new Vector2(bounds.xMax, bounds.yMin),
            new Vector2(bounds.xMax, bounds.yMax)
        };

        // The cell counts as in view if any one of its four corners lies inside the area.
        bool inView = false;
        foreach(var pt in areaPts) {
            inView |= _area.Contains(pt);
        }

        if(inView) {
            // The icon is requested only when none is shown or the lock placeholder is, so
            // repeated culls do not reload a visible icon.
            if(itemIcon.texture == null || itemIcon.texture.name == "icon_world_lock") {
                LoadIcon();
            }
        } else {
            UnloadIcon();
        }

        // The loading spinner shows exactly while no texture is set.
        if (loadingIcon != null && itemIcon != null) {
            loadingIcon.SetActive(itemIcon.texture == null);
        }
    }

    /// <summary>
    /// Draws the same world bounds that Cull uses, red while no icon texture is set and blue once
    /// one is.
    /// </summary>
    void OnDrawGizmos() {
        var bounds = gameObject.GetComponent<RectTransform>().rect;
        bounds.width *= transform.lossyScale.x;
        bounds.height *= transform.lossyScale.y;
        bounds.center = transform.position;

        Vector2[] areaPts = new Vector2[4]
        {
            new Vector2(bounds.xMin, bounds.yMin),
            new Vector2(bounds.xMin, bounds.yMax),
            new Vector2(bounds.xMax, bounds.yMin),
            new Vector2(bounds.xMax, bounds.yMax)
        };

        if(itemIcon.texture == null) {
            Gizmos.color = Color.red;
        }
        else {
            Gizmos.color = Color.blue;
        }

        Gizmos.DrawWireCube(bounds.center, new Vector3(bounds.width, bounds.height, 1.0f));
    }
}
