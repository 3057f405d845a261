/*
 * Keeps a list UI of newsfeed entries in step with NewsfeedManager. Initialize must be called to
 * subscribe; after that, OnNewsfeedReady adds an item built from the prefab and OnNewsfeedDeleted
 * removes and destroys the matching one. Both handlers only set m_AnyChanges, so Update re-sorts
 * the grid at most once per frame, newest ready time first. A new entry also raises an attention
 * message and plays a sound.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class NewsfeedPanel : UIPanel {
    #region Added Controls
    //Template for Create
    public GameObject m_newsFeedItemReference;

    //Parent Object that contains all the InventoryItems
    public GameObject m_gridPanelRoot;
    #endregion

    //List Handle to Item List
    private List<NewsfeedItem> m_NewsfeedItems = new List<NewsfeedItem>();
	
    /// <summary>
    /// Set on add or delete, so several events in one frame share a single sort.
    /// </summary>
    private bool m_AnyChanges;

    void Update()
    {
        if(m_AnyChanges)
        {
            SortPanel();
            m_AnyChanges = false;
        }
    }

    void OnDestroy()
    {
        NewsfeedManager.instance.DeregisterForOnNewsfeedReady(OnNewsfeedReady);
        NewsfeedManager.instance.DeregisterForOnNewsfeedDeleted(OnNewsfeedDeleted);
    }

    void OnEnable()
    {
        OnOpened();
    }

    #region Internal Methods
    private void SortPanel()
    {
        // Takes every NewsfeedItem under the grid, inactive ones included, rather than only the
        // ones in m_NewsfeedItems.
        List<NewsfeedItem> feedList = new List<NewsfeedItem>(m_gridPanelRoot.GetComponentsInChildren<NewsfeedItem>(true));

        foreach (NewsfeedItem item in feedList)
        {
            // Detaching and then reattaching in sorted order appends each child at the end, so the
            // sibling order ends up matching the sort.
            item.transform.SetParent(null);
        }

        // Comparing y to x sorts in descending order; ready times 10, 30, 20 come out as 30, 20,
        // 10.
        feedList.Sort((NewsfeedItem x, NewsfeedItem y) => {
            return y.AssetHandle.m_ReadyTime.CompareTo(x.AssetHandle.m_ReadyTime);
        });

        foreach (NewsfeedItem item in feedList)
        {
            item.transform.SetParent(m_gridPanelRoot.transform);
        }

        //Force a Redraw
        m_gridPanelRoot.SetActive(false);
        m_gridPanelRoot.SetActive(true);
    }

    /// <summary>
    /// Callback for when a newsfeed is ready.
    /// </summary>
    /// <param name="_feed">The newsfeed that is ready</param>
    private void OnNewsfeedReady(Newsfeed _feed)
    {
        // The new item keeps this NewsfeedData reference, which OnNewsfeedDeleted later matches
        // with ==.
        NewsfeedData data = NewsfeedManager.instance.GetData(_feed.m_ID);

        NewsfeedItem item = CreateItem(data, _feed);
        if (item == null)
        {
            return;
        }

        if(_feed.IsNew) {
            SendAttentionChangeMessage(true); //Send a message to the main mail to say the newsfeed has an attention-worthy newsfeed

            SoundPlayer.instance.PlaySound("newsfeed_update");
        }

        m_AnyChanges = true;
    }

    private void OnNewsfeedDeleted(Newsfeed _feed)
    {
        NewsfeedItem item = null;
        NewsfeedData data = NewsfeedManager.instance.GetData(_feed.m_ID);

        // A feed with no matching item is ignored.
        if (!TryFindItem(data, out item))
        {
            return;
        }

        // The list entry is removed and the item's object is destroyed.
        m_NewsfeedItems.Remove(item);
        Destroy(item.gameObject);
        m_AnyChanges = true;
    }
    #endregion

    #region Item Methods
    private NewsfeedItem CreateItem(NewsfeedData _data, Newsfeed _asset)
    {
        //Create Item as Child of gridPanel
        GameObject item = Instantiate(m_newsFeedItemReference) as GameObject;
        // Assigning the parent keeps the world scale, so the local scale is reset to one
        // afterward.
        item.transform.parent = m_gridPanelRoot.transform;
        item.transform.localScale = Vector3.one;
        item.SetActive(true);

        //Get Item Component
        NewsfeedItem comp = item.GetComponent<NewsfeedItem>();
        if (comp == null)
        {
            return null;
        }

        //Initialize Item
        comp.Initialize(this, _data, _asset);
        m_NewsfeedItems.Add(comp);
        return comp;
    }

    private NewsfeedItem FindItem(NewsfeedData _data)
    {
        for (int i = 0; i < m_NewsfeedItems.Count; ++i)
        {
            NewsfeedItem item = m_NewsfeedItems[i];
            // Linear scan that returns the first item whose data compares equal with ==, or null
            // when none does.
            if (item.DataHandle == _data)
            {
                return item;
            }
        }

        return null;
    }

    private bool TryFindItem(NewsfeedData _data, out NewsfeedItem _item)
    {
        _item = FindItem(_data);
        return _item != null;
    }
    #endregion

    public void OpenUpdateMotDPanel()
    {
		MainUI.instance.LoadUpdateMotDPanelsWithoutTimeSave();
		
		SoundPlayer.instance.PlaySound("menu_button_forward");

        // Hides this panel after the update panels are loaded.
        this.gameObject.SetActive(false);
		
		SoundPlayer.instance.PlaySound("window_fly_down");
    }

    #region Public API
    /// <summary>
    /// Must run before any events can arrive; OnDestroy deregisters the same two handlers.
    /// </summary>
    public void Initialize() {
        NewsfeedManager.instance.RegisterForOnNewsfeedReady(OnNewsfeedReady);
        NewsfeedManager.instance.RegisterForOnNewsfeedDeleted(OnNewsfeedDeleted);
    }

    public void SendAttentionChangeMessage(bool _hasAttention) {
        Message _message = new Message("Newsfeed Panel Attention Change");
        _message.AddParameter("attention", _hasAttention);
        MessageCenter.PushMessage(_message);
    }
    #endregion
}
