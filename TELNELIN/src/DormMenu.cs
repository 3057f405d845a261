/*
 * Drives the dorm customization panel: it fills a grid of buttons with either furniture assets or
 * overlay sets, previews a pressed item on the dorm right away, and pans the parallax view toward
 * changed furniture. A pressed locked item opens a purchase prompt and hides the panel. The
 * prompt's result either commits the selection and saves, or restores the furniture or overlay
 * that was showing before. Panel visibility is a four-value state whose changes fire animator
 * triggers of the same name, while a message-center message and a MainUI close action move it into
 * and out of the close-and-hide state. Initialize must run first because most other paths read the
 * dorm handle it stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DormMenu : UIPanel
{
    /// <summary>
    /// Prefix of the save key that records a bought overlay; the full key is this plus the overlay
    /// set's name, stored in the "savefile" slot and read back in OnOverlaySetLoaded.
    /// </summary>
    public const string kSaveOverlayPurchased = "kOverlay_";

    //Enum to be used by the CreateList function to know what category we want to fill our list with
    private enum Category
    {
        Furniture,
        Overlay,
    }
    
    //Menu States
    private enum MenuState
    {
        /// <summary>
        /// Each name is passed as a string to the animator through ToString, so every value needs
        /// an animator trigger with the same name.
        /// </summary>
        Closed,    //0
        Opened,    //1
        Hidden,    //2
        CloseAndHide    //3
    };

    /// <summary>
    /// Animator bool set while the buy button shine is shut down and cleared when it is reset.
    /// </summary>
    public const string k_BuyButtonBooleanName = "IsPressed";
    private Dorm m_DormHandle;
    private GameObject m_SelectionObject = null;
    /// <summary>
    /// Asset that was in the slot before an uncommitted preview; non-null means a locked furniture
    /// preview is still showing and can be reverted.
    /// </summary>
    private FurnitureAsset m_OldFurnitureAsset = null;
    private FurnitureAsset m_FurnitureSelection = null;
    private string m_OldOverlay;
    /// <summary>
    /// A non-null value marks the pending selection as an overlay, and OnPurchaseExit branches on
    /// it; furniture presses set it to null.
    /// </summary>
    private string m_CurrentOverlay;
    /// <summary>
    /// Seconds a pan across the whole parallax range would take, with shorter pans scaled down
    /// linearly; kFocusBounds is the fraction of that range below which no pan happens.
    /// </summary>
    private const float kFocusDuration = 0.5f;
    private const float kFocusBounds = .1f;
    private Category m_CurrentCategory = Category.Furniture;
    /// <summary>
    /// Color template copied from the overlay button in Awake and rewritten to clear or white for
    /// the category buttons.
    /// </summary>
    private ColorBlock m_SelectedButtonColors;
    
    [SerializeField]
    private GameObject m_LayoutGroup;
    [SerializeField]
    private GameObject m_LayoutItemPrefab;
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private Animator m_BuyButtonAnimator;
    [SerializeField]
    private GameObject m_ComingSoonPrefab;
    [SerializeField]
    private DormPurchasePrompt m_PurchasePrompt;
    [SerializeField]
    private Button m_FurnitureButton;
    [SerializeField]
    private Button m_OverlayButton;
    /// <summary>
    /// Pan state shared between Focus, which sets it up, and FocusTranslation, which Update calls
    /// each frame while isFocusing is true.
    /// </summary>
    private float focusOffsetStart;
    private float focusOffsetEnd;
    private float focusDuration;
    private float focusTimer;
    private bool isFocusing;

    [SerializeField]
    private int m_PrioritizedActionPriority = 4;

    private MenuState State
    {
        get { return m_State; }
        // Assigning a different value stores it and fires the matching animator trigger; assigning
        // the current value does nothing, so a trigger is never re-fired for the same state.
        set
        {
            //return if new state is the same as previous.
            if (m_State == value) return;
            m_State = value;
            ProcessState();
        }
    }
    public bool IsMenuClosedAndHidden
    {
        get { return State == MenuState.CloseAndHide; }
    }

    private MenuState m_State;

    void ProcessState()
    {
        m_Animator.SetTrigger(State.ToString());
    }

    /// <summary>
    /// Call to close and hide the UI
    /// </summary>
    private void QueueCloseAndHideUI(Message m)
    {
        // Setting the property records the state and fires the trigger; CallPrioritizedActions sets m_State
        // directly.
        if (State != MenuState.CloseAndHide)
            State = MenuState.CloseAndHide;
    }

    /// <summary>
    /// Call to open the UI
    /// </summary>
    private void OpenAndDisplayUI()
    {
        // Reopening is refused while any text, conversation block, dialog, newsfeed, full-screen
        // panel, popup or pending message is active, and the panel then stays in CloseAndHide.
        if (VALNEBEXText.instance.isDisplayingText
            || !World.instance.conversation.canStartConversation
            || MainUI.instance.IsDialogShowingXUP
            || MainUI.instance.IsDialogQueuedXUP
            || NewsfeedWindow.instance.IsVisible
            || MainUI.instance.IsAFullScreenPanelActive
            || GenericMessagePopup.instance.isDisplayingMessage
            || VALNEBEXManager.instance.hasCurrentMessage)
            return;

        // Only a panel hidden by the close message is restored, and it returns to Closed, not
        // Opened.
        if (State == MenuState.CloseAndHide)
            State = MenuState.Closed;
    }

    /// <summary>
    /// QA cleanup code to query and call UI state changes immediately.
    /// </summary>
    private void CallPrioritizedActions()
    {
        // No animator trigger fires from this assignment, so the recorded state can differ from
        // what the animator shows until the next property change.
        m_State = MenuState.CloseAndHide;
        MessageCenter.PushMessage("Update Window Layering");
    }

    // PRIVATE METHODS ------------------------------------------------------ //
    private GameObject CreateLayoutItem()
    {
        // SetParent keeps world scale by default, so the local scale is set back to one after
        // parenting.
        GameObject newLayoutItem = Instantiate(m_LayoutItemPrefab) as GameObject;
        newLayoutItem.transform.SetParent(m_LayoutGroup.transform);
        newLayoutItem.transform.localScale = Vector3.one;
        newLayoutItem.SetActive(true);
        return (newLayoutItem);
    }

    private void OnFurnitureItemPressed(FurnitureAsset _asset, GameObject _obj)
    {
        // Pressing the asset already in its slot does nothing, so no pan, preview or prompt
        // happens.
        FurnitureObject furnitureInstance = m_DormHandle.GetFurniture(_asset.FurnitureType);
        if (furnitureInstance.Asset == _asset)
        {
            return;
        }

        m_FurnitureSelection = _asset;
        m_SelectionObject = _obj;
        // Clearing the overlay name routes a later purchase result to the furniture branch of
        // OnPurchaseExit.
        m_CurrentOverlay = null;
        Focus(GetChild(m_DormHandle.GetFurniture(_asset.FurnitureType).gameObject));
        // The previous asset must be read before SetFurniture replaces it; it is kept only while
        // the preview is locked.
        m_OldFurnitureAsset = m_DormHandle.GetFurniture(_asset.FurnitureType).Asset;
        m_DormHandle.SetFurniture(m_FurnitureSelection.FurnitureType, m_FurnitureSelection);
        // When locked, the preview stays on screen and the prompt decides whether it is kept; when
        // unlocked, the change is committed at once and the old asset is dropped so nothing
        // reverts it.
        if (m_DormHandle.IsFurnitureLocked(m_FurnitureSelection))
        {
            _asset.PurchaseInfo.SetAssetData(_asset);
            DisplayPurchasePrompt(_asset.PurchaseInfo, m_FurnitureSelection.name, "Dorm_Furniture");
        }
        else
        {
            m_OldFurnitureAsset = null;
            m_DormHandle.Save();
        }
    }

    private GameObject GetChild(GameObject _parent)
    {
        // GetComponentsInChildren includes the parent's own Transform at index 0, so index 1 is
        // its first descendant; the parent needs at least one child or this index throws.
        Transform[] childTransforms = _parent.GetComponentsInChildren<Transform>();
        return childTransforms[1].gameObject;
    }

    private void OnOverlayItemPressed(OverlaySet _set, GameObject _obj)
    {
        m_CurrentOverlay = _set.name;
        m_SelectionObject = _obj;
        Room room = m_DormHandle.gameObject.GetComponent<Room>();
        // The overlay showing before the press is captured before ApplyOverlay so a declined
        // purchase can restore it.
        m_OldOverlay = room.GetCurrentOverlay();
        room.ApplyOverlay(_set);

        if (_set.m_PurchaseInfo.IsLocked())
        {
            _set.m_PurchaseInfo.SetAssetData(_set);
            DisplayPurchasePrompt(_set.m_PurchaseInfo, m_CurrentOverlay, "Dorm_Overlay");
        }
        else
        {
            // When the pressed set was already the applied one, it was just reapplied and is now
            // removed, so pressing an owned, active overlay toggles it off.
            if (m_OldOverlay == m_CurrentOverlay)
            {
                room.RemoveCurrentOverlay();
            }

            m_DormHandle.Save();
        }
    }
    
    /// <summary>
    /// Iterate through list of available assets and create layout items
    /// </summary>
    private void FillGrid(Category _category)
    {
        //If we are currently on a furniture category, we fill our list with the furniture available.
        if (_category == Category.Furniture)
        {
            // Only assets whose purchase info is available get a button; when none qualify, a
            // single coming-soon placeholder is added instead.
            bool itemsExist = false;
            foreach (FurnitureAsset item in m_DormHandle.FurnitureAssets)
            {
                if (!item.PurchaseInfo.isAvailable) continue;

                itemsExist = true;
                GameObject layoutItem = CreateLayoutItem();
                DormGridItem di = layoutItem.GetComponent<DormGridItem>();
                // Locked state comes from the dorm, not from the asset's purchase info.
                di.Initialize(item.PurchaseInfo, m_DormHandle.IsFurnitureLocked(item));
                Button b = layoutItem.GetComponent<Button>();

                // A per-iteration local captured by the listener so each button reports its own
                // asset.
                FurnitureAsset uniqueInstance = item;
                b.onClick.AddListener(() => OnFurnitureItemPressed(uniqueInstance, layoutItem));
            }
            if (!itemsExist)
            {
                GameObject comingSoonObject = Instantiate(m_ComingSoonPrefab) as GameObject;
                comingSoonObject.transform.parent = m_LayoutGroup.transform;
                comingSoonObject.transform.localScale = Vector3.one;
                comingSoonObject.SetActive(true);
            }
        }
        //else if we are on an overlay category, we fill our list with all the available overlays
        else if (_category == Category.Overlay)
        {
            Room room = m_DormHandle.gameObject.GetComponent<Room>();
            // Overlay sets are loaded by name asynchronously; their buttons are added in
            // OnOverlaySetLoaded as each one arrives, not here.
            foreach (string set in room.overlaySets)
            {
                AssetManager.GetObjectAsync<OverlaySet>(set, OnOverlaySetLoaded);
            }
        }
    }

    private void OnOverlaySetLoaded(OverlaySet _set)
    {
        // A saved purchase flag marks the set purchased before the checks below run.
        if (SaveManager.HasData(kSaveOverlayPurchased + _set.name, "savefile"))
        {
            _set.m_PurchaseInfo.purchased = true;
        }

        // Sets that are neither available nor purchased get no button; a purchased set is listed
        // even when no longer available, and it is shown unlocked.
        if (!_set.m_PurchaseInfo.isAvailable && !_set.m_PurchaseInfo.purchased)
        {
            return;
        }

        GameObject layoutItem = CreateLayoutItem();
        DormGridItem di = layoutItem.GetComponent<DormGridItem>();
        di.Initialize(_set.m_PurchaseInfo, !_set.m_PurchaseInfo.purchased);
        Button b = layoutItem.GetComponent<Button>();
        b.onClick.AddListener(() => OnOverlayItemPressed(_set, layoutItem));
    }

    /// <summary>
    /// Destroys all items except for the layout item prefab
    /// </summary>
    private void ClearList()
    {
        if (m_LayoutGroup == null)
            return;

        // The array includes the group's own Transform; IsChildOf is true only for the group
        // itself, so everything under it is destroyed and the group is kept.
        Transform[] transforms = m_LayoutGroup.GetComponentsInChildren<Transform>();

        foreach (Transform transform in transforms)
        {
            if (!(m_LayoutGroup.transform.IsChildOf(transform)))
                GameObject.Destroy(transform.gameObject);
        }
    }

    // UNITY CALLBACKS ------------------------------------------------------ //
    private void OnEnable()
    {
        // The field is set directly so no trigger fires, and pending triggers are cleared so one
        // left from before disabling does not play on re-enable.
        m_State = MenuState.Closed;
        m_Animator.ResetTrigger(MenuState.Closed.ToString());
        m_Animator.ResetTrigger(MenuState.Opened.ToString());
        m_Animator.ResetTrigger(MenuState.Hidden.ToString());
    }

    private void OnDisable()
    {
        // An uncommitted locked furniture preview is undone when the panel is disabled.
        ClearList();
        if (m_OldFurnitureAsset != null)
        {
            RevertFurniture();
        }
    }

    void Awake()
    {
        //This condition is here because some instances use Dorm Overlay as a prefab and others use Dorm as a prefab.
        if (m_FurnitureButton)
        {
            // The overlay button's color block becomes the template that the category handlers
            // later rewrite for both buttons.
            m_SelectedButtonColors = m_OverlayButton.colors;
            m_SelectedButtonColors.normalColor = Color.clear;
            m_SelectedButtonColors.highlightedColor = Color.clear;
            m_OverlayButton.colors = m_SelectedButtonColors;
        }
        // Paired with the RemoveListener call in OnDestroy.
        MessageCenter.AddListener("Close Dorm Menu UI", QueueCloseAndHideUI);
    }

    void Start()
    {
        // MainUI calls OpenAndDisplayUI at this priority when its UI closes.
        MainUI.instance.RegisterOnUIClosePrioritizedAction(new MainUI.PrioritizedAction(m_PrioritizedActionPriority, OpenAndDisplayUI));
    }

    void Update()
    {
        if (isFocusing)
        {
            FocusTranslation();
            // Any left click cancels a pan midway and leaves the parallax where it reached.
            if (Input.GetMouseButtonDown(0))
            {
                isFocusing = false;
            }
        }
    }

    private void OnDestroy()
    {
        MessageCenter.RemoveListener("Close Dorm Menu UI", QueueCloseAndHideUI);
    }

    private void Focus(GameObject _target)
    {
        isFocusing = true;
        focusOffsetStart = ParallaxManager.Instance.Offset;
        focusOffsetEnd = ParallaxManager.Instance.PositionToOffset(_target.transform);
        // OffsetMin cancels out in the difference, so the ratio is the pan length over OffsetMax.
        // Example: offsets 2 and 7 with OffsetMax 10 give 0.5, so the pan lasts 0.25 seconds;
        // offsets 2 and 2.5 give 0.05, below 0.1, so no pan happens.
        float startOffset = focusOffsetStart - ParallaxManager.Instance.OffsetMin;
        float endOffset = focusOffsetEnd - ParallaxManager.Instance.OffsetMin;
        float ratio = Mathf.Abs(startOffset - endOffset) / (ParallaxManager.Instance.OffsetMax);
        if (ratio < kFocusBounds)
        {
            isFocusing = false;
            return;
        }
        focusDuration = ratio * kFocusDuration;
        focusTimer = 0.0f;
    }

    private void FocusTranslation()
    {
        // The timer is clamped to the duration so the last frame lands exactly on the target
        // offset and the equality test below ends the pan.
        focusTimer = Mathf.Clamp(focusTimer + Time.deltaTime, 0.0f, focusDuration);

        ParallaxManager.Instance.Offset = Mathf.Lerp(focusOffsetStart, focusOffsetEnd, focusTimer / focusDuration);
        isFocusing = !(focusTimer == focusDuration);
    }

    public void Initialize(Dorm _dormHandle)
    {
        // Stores the dorm handle used by the furniture and overlay paths, then rebuilds the grid
        // with furniture.
        m_DormHandle = _dormHandle;
        ClearList();
        FillGrid(Category.Furniture);
    }

    public void Open()
    {
        State = MenuState.Opened;
        SoundPlayer.instance.PlaySound("menu_select");
        SoundPlayer.instance.PlaySound("window_fly_up");
        OnOpened();
    }

    public void Hide()
    {
        // Hiding also hides the dorm's exit object, which Unhide shows again.
        State = MenuState.Hidden;
        SoundPlayer.instance.PlaySound("menu_select");
        SoundPlayer.instance.PlaySound("window_fly_up");
        m_DormHandle.Exit.gameObject.SetActive(false);
    }

    public void Unhide()
    {
        State = MenuState.Opened;
        SoundPlayer.instance.PlaySound("menu_button_forward");
        SoundPlayer.instance.PlaySound("window_fly_down");
        m_DormHandle.Exit.gameObject.SetActive(true);
    }

    public void Close()
    {
        State = MenuState.Closed;
        SoundPlayer.instance.PlaySound("menu_select");
        SoundPlayer.instance.PlaySound("window_fly_down");
        OnClosed();
    }

    public void OnArrowPressed()
    {
        // Toggles only between Opened and Closed; in Hidden or CloseAndHide the arrow does
        // nothing.
        if (State == MenuState.Opened)
        {
            Close();
        }
        else if (State == MenuState.Closed)
        {
            Open();
        }
    }

    public void OnCategoryFurniturePressed()
    {
        // Repeat presses on the active category are ignored, so the grid is rebuilt only on a
        // switch.
        if (m_CurrentCategory == Category.Furniture) return;

        // The active category's button gets clear normal and highlighted colors and the other gets
        // white; both buttons must be assigned.
        if (m_FurnitureButton && m_OverlayButton)
        {
            m_SelectedButtonColors.normalColor = Color.clear;
            m_SelectedButtonColors.highlightedColor = Color.clear;
            m_FurnitureButton.colors = m_SelectedButtonColors;

            m_SelectedButtonColors.normalColor = Color.white;
            m_SelectedButtonColors.highlightedColor = Color.white;
            m_OverlayButton.colors = m_SelectedButtonColors;
        }

        m_CurrentCategory = Category.Furniture;
        ClearList();
        FillGrid(m_CurrentCategory);
    }

    public void OnCategoryOverlayPressed()
    {
        if (m_CurrentCategory == Category.Overlay) return;

        if (m_FurnitureButton && m_OverlayButton)
        {
            m_SelectedButtonColors.normalColor = Color.white;
            m_SelectedButtonColors.highlightedColor = Color.white;
            m_FurnitureButton.colors = m_SelectedButtonColors;

            m_SelectedButtonColors.normalColor = Color.clear;
            m_SelectedButtonColors.highlightedColor = Color.clear;
            m_OverlayButton.colors = m_SelectedButtonColors;
        }

        m_CurrentCategory = Category.Overlay;
        ClearList();
        FillGrid(m_CurrentCategory);
    }

    public void DisplayPurchasePrompt(ShopItemInfo _itemInfo, string _itemID, string _itemType)
    {
        // OnPurchaseExit is handed to the prompt as its callback, and the panel stays hidden until
        // that callback unhides it.
        m_PurchasePrompt.Initialize(_itemInfo, OnPurchaseExit, _itemID, _itemType);
        Hide();
    }

    public void OnPurchaseExit(bool _purchased)
    {
        // The branch depends on whether the last press was an overlay, with m_CurrentOverlay set,
        // or furniture.
        if (_purchased)
        {
            m_SelectionObject.GetComponent<DormGridItem>().Unlock();

            if (m_CurrentOverlay != null)
            {
                PurchaseOverlay();
            }
            else
            {
                PurchaseFurniture();
            }

            m_SelectionObject = null;
        }
        else
        {
            if (m_CurrentOverlay != null)
            {
                RevertOverlay();
            }
            else
            {
                RevertFurniture();
            }
        }

        // The panel is unhidden whatever the outcome.
        Unhide();
    }

    private void PurchaseFurniture()
    {
        m_DormHandle.UnlockFurniture(m_FurnitureSelection);
        m_DormHandle.Save();
        // Clearing the old asset commits the preview, so OnDisable will not revert it.
        m_OldFurnitureAsset = null;
    }

    private void PurchaseOverlay()
    {
        m_DormHandle.Save();
        // Saves the flag that OnOverlaySetLoaded later reads to list the set as purchased and
        // unlocked.
        SaveManager.Save(kSaveOverlayPurchased + m_CurrentOverlay, true, "savefile");
    }

    private void RevertFurniture()
    {
        // Puts the asset recorded before the preview back into its slot and clears the record.
        m_DormHandle.SetFurniture(m_OldFurnitureAsset.FurnitureType, m_OldFurnitureAsset);
        m_OldFurnitureAsset = null;
    }

    private void RevertOverlay()
    {
        //If this overlay was not locked prior to browsing, return to that overlay.
        Room room = m_DormHandle.gameObject.GetComponent<Room>();
        // Reapplies the previous overlay by name; both names are then cleared so the next press
        // starts fresh.
        room.ApplyOverlay(m_OldOverlay);
        m_CurrentOverlay = null;
        m_OldOverlay = null; 
    }

    private void ShutDownBuyButtonShine()
    {
        // Sets the pressed flag and fires the Reset trigger; ResetBuyButtonShine clears only the
        // flag.
        m_BuyButtonAnimator.SetBool(k_BuyButtonBooleanName, true);
        m_BuyButtonAnimator.SetTrigger("Reset");
    }

    private void ResetBuyButtonShine()
    {
        m_BuyButtonAnimator.SetBool(k_BuyButtonBooleanName, false);
    }
}
