/*
 * Pops up a list of travel destinations beside a room exit node and reports the picked entry
 * through a callback. ShowTravelUI grows a pool of entry widgets as needed, sorts destinations so
 * unlocked ones come first, fills the pool, parents the panel to the node and activates it. Update
 * then hides the panel once the node drifts too far on screen or enough clicks pile up. A pick, a
 * room-exit message or that loss of focus all go through HideWindow, which drops the callback and
 * detaches the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

public class TravelUI : UniqueAndPersistent
{
    public TravelLocationEntry locationPrefab;
    private List<TravelLocationEntry> locations = new List<TravelLocationEntry>();
    private TravelEntry[] currentEntries;
    public static TravelUI instance;

    public GameObject groupParent;

    public float distanceToLoseFocus = 100.0f;
    public Vector3 startingPosition = Vector3.zero;

    private Action<TravelEntry> callback;

    public bool trackFocus = false;

    public int touchOutsideThreshold = 3;
    private int touchesOutside;

    protected override void Awake()
    {
        base.Awake();

        // Only the first instance is kept as the static reference; OnDestroy clears it only if it
        // still points to this object.
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        MessageCenter.AddListener("Descendants_OnRoomExit", OnRoomExit);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Detaching from the exit node and clearing the callback mean a later pick cannot reach an old
    /// handler.
    /// </summary>
    private void HideWindow()
    {
        StopCoroutine("CloseInTwoFrames");
        callback = null;
        transform.SetParent(null);
        gameObject.SetActive(false);
    }

    private void OnRoomExit(Message m)
    {
        HideWindow();
    }

    protected override void OnDestroy()
    {
        MessageCenter.RemoveListener("Descendants_OnRoomExit", OnRoomExit);

        base.OnDestroy();

        if (instance == this)
        {
            instance = null;
        }
    }

    private void OnEnable()
    {
        // Records the node's screen position at activation; Update measures drift from this point.
        startingPosition = Camera.main.WorldToScreenPoint(transform.position);
        trackFocus = true;
        touchesOutside = 0;
    }

    private void Update()
    {
        if (trackFocus)
        {
            // Every left-button press is counted, wherever it lands; with the default threshold of
            // 3, the third press hides the panel.
            if (Input.GetMouseButtonDown(0))
            {
                touchesOutside++;
            }

            Vector3 currentScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
            if (Vector3.Magnitude(currentScreenPosition - startingPosition) > distanceToLoseFocus || touchesOutside >= touchOutsideThreshold)
            {
                touchesOutside = 0;
                trackFocus = false;
                HideWindow();
            }
        }
    }

    IEnumerator CloseInTwoFrames()
    {
        yield return null;
        HideWindow();
    }

    public void ShowTravelUI(Transform exitNode, bool positionToRight, TravelEntry[] destinations, Action<TravelEntry> callback)
    {
        if (destinations.Length > locations.Count)
        {
            AddLocations(destinations.Length - locations.Count);
        }

        // OrderBy on the bool puts unlocked (false) entries before locked ones and keeps the input
        // order within each group; the sorted array is stored so a pool index maps to the entry
        // shown in that slot.
        destinations = Enumerable.OrderBy(destinations, t => t.locked).ToArray();

        currentEntries = destinations;

        for (int i = 0; i < locations.Count; i++)
        {
            if (destinations.Length <= i)
            {
                locations[i].gameObject.SetActive(false);
            }
            else
            {
                locations[i].gameObject.SetActive(true);
                locations[i].SetText(i < destinations.Length ? destinations[i].name : null);

                locations[i].GetComponent<Button>().interactable = !destinations[i].locked;
                locations[i].SetLockIcon(destinations[i].locked);
            }
        }

        this.callback = callback;

        PositionAtNode(exitNode, positionToRight);

        // Already showing, so OnEnable will not run again; reset the focus tracking for the new node.
        if (isActiveAndEnabled)
        {
            OnEnable();
        }

        
        gameObject.SetActive(true);

    }

    private void AddLocations(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            TravelLocationEntry newEntry = Instantiate(locationPrefab) as TravelLocationEntry;
            locations.Add(newEntry);
            newEntry.transform.SetParent(groupParent.transform,false);
            // The index is copied into a fresh local on each iteration, so each entry's click
            // reports its own pool slot.
            int index = locations.Count - 1;
            newEntry.SetOnClick(() => HandleTravelAnswer(index));
        }
    }

    void PositionAtNode(Transform exitNode,bool positionToRight)
    {
        transform.SetParent(exitNode);

        if (positionToRight)
        {
            transform.localPosition = Vector3.zero;
        }
        else
        {
            // Placing the panel to the left shifts it by its scaled width; a width of 200 at scale
            // 0.5 gives x = -100.
            transform.localPosition = new Vector3(-GetComponent<RectTransform>().rect.width*transform.localScale.x,0);
        }
    }

    public void HandleTravelAnswer(int index)
    {
        if(callback != null)
            callback(currentEntries[index]);
        HideWindow();
    }
}

public class TravelEntry
{
    public bool locked = false;
    public string name = string.Empty;
    public int index;
    public string questID;

    public TravelEntry(string name, bool locked, int index,string questID)
    {
        this.name = name;
        this.locked = locked;
        this.index = index;
        this.questID = questID;
    }

    /// <summary>
    /// Comparison for sorting that places locked entries after unlocked ones; two entries with the
    /// same lock state compare equal.
    /// </summary>
    public static int Sort(TravelEntry a, TravelEntry b)
    {
        if (a.locked && !b.locked)
        {
            return 1;
        }
        else if (b.locked && !a.locked)
        {
            return -1;
        }

        return 0;
    }
}
