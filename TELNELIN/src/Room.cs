using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a room prefab. World instantiates it and walks it through PreLoad, Enter, Exit and
/// Cleanup; the IRoomStateListener components under it follow each step. A room also holds its
/// event manager, its dropped rewards, its playfield and, for the dorm, a purchasable overlay.
/// </summary>
public class Room : MonoBehaviour
{
    public enum RoomState
    {
        Loading,
        Enter,
        Idle,
        Exit
    }

    public string RoomNameKey;
    public EventManager eventManager;
    public RewardTracker rewards;
    public Playfield playfield;
    // Overlay sets (asset names) offered for this room.
    public List<string> overlaySets = new List<string>();

    public RoomState roomState { get; private set; }

    public event Action onExit;

    private string m_currentOverlay;
    private List<GameObject> m_overlayObjects = new List<GameObject>();
    private List<GameObject> m_replacedObjects = new List<GameObject>();

    private void Awake()
    {
        if (eventManager == null) eventManager = GetComponent<EventManager>();
        if (rewards == null) rewards = GetComponentInChildren<RewardTracker>();
        if (playfield == null) playfield = GetComponentInChildren<Playfield>();
    }

    public string GetLocalizedName()
    {
        return string.IsNullOrEmpty(RoomNameKey) ? name : Localizer.GetLocalizedString(RoomNameKey);
    }

    public void PreLoad()
    {
        roomState = RoomState.Loading;
        foreach (IRoomStateListener listener in GetListeners())
        {
            listener.OnPreLoad(this);
        }
    }

    /// <summary>
    /// Enters the room once it has loaded; World calls it, and a character that finishes loading
    /// first may call it earlier. Later calls only run onEntered.
    /// </summary>
    public void Enter(Action onEntered)
    {
        if (roomState == RoomState.Loading)
        {
            roomState = RoomState.Enter;
            foreach (IRoomStateListener listener in GetListeners())
            {
                listener.OnEnter(this);
            }
            if (eventManager != null)
            {
                eventManager.StartActiveSequences();
            }

            Message m = new Message("Room Enter");
            m.AddParameter("name", GetLocalizedName());
            MessageCenter.PushMessage(m);

            roomState = RoomState.Idle;
            World.instance.OnRoomEntered(this);
        }

        if (onEntered != null)
        {
            onEntered();
        }
    }

    public void Exit()
    {
        roomState = RoomState.Exit;
        if (rewards != null)
        {
            rewards.Cleanup();
        }
        if (onExit != null)
        {
            onExit();
        }
        foreach (IRoomStateListener listener in GetListeners())
        {
            listener.OnExit(this);
        }
    }

    public void Cleanup()
    {
        foreach (IRoomStateListener listener in GetListeners())
        {
            listener.OnCleanup(this);
        }
    }

    public void DeregisterExitCallback(Action callback)
    {
        onExit -= callback;
    }

    private IRoomStateListener[] GetListeners()
    {
        return Array.ConvertAll(GetComponentsInChildren(typeof(IRoomStateListener), true), c => (IRoomStateListener)c);
    }

    #region Overlays

    /// <summary>
    /// Name of the overlay set shown, or null.
    /// </summary>
    public string GetCurrentOverlay()
    {
        return m_currentOverlay;
    }

    /// <summary>
    /// Applies a saved overlay set by name; "&lt;none&gt;" removes the overlay.
    /// </summary>
    public void ApplyOverlay(string overlaySetName)
    {
        if (string.IsNullOrEmpty(overlaySetName) || overlaySetName == "<none>")
        {
            RemoveCurrentOverlay();
            return;
        }
        AssetManager.GetObjectAsync<OverlaySet>(overlaySetName, set =>
        {
            if (set != null)
            {
                ApplyOverlay(set);
            }
        });
    }

    public void ApplyOverlay(OverlaySet overlay)
    {
        RemoveCurrentOverlay();
        string setName = overlay.name;
        m_currentOverlay = setName;
        foreach (string layerName in overlay.m_LayerAssetNames)
        {
            AssetManager.GetObjectAsync<OverlayLayer>(layerName, layer =>
            {
                // A layer arriving after the overlay changed again is dropped.
                if (layer != null && this && m_currentOverlay == setName)
                {
                    AddOverlayLayer(layer);
                }
            });
        }
    }

    public void RemoveCurrentOverlay()
    {
        foreach (GameObject obj in m_overlayObjects)
        {
            Destroy(obj);
        }
        foreach (GameObject obj in m_replacedObjects)
        {
            obj.SetActive(true);
        }
        m_overlayObjects.Clear();
        m_replacedObjects.Clear();
        m_currentOverlay = null;
    }

    /// <summary>
    /// The layer goes under the parallax set it names; a replacing layer hides what the set
    /// showed until the overlay is removed.
    /// </summary>
    private void AddOverlayLayer(OverlayLayer layer)
    {
        ParallaxSet parentSet = Array.Find(GetComponentsInChildren<ParallaxSet>(true), s => s.name == layer.m_ParallaxSetParentName);
        Transform parent = parentSet != null ? parentSet.transform : transform;

        if (layer.m_ReplaceAll)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                GameObject child = parent.GetChild(i).gameObject;
                if (child.activeSelf && !m_overlayObjects.Contains(child))
                {
                    child.SetActive(false);
                    m_replacedObjects.Add(child);
                }
            }
        }

        GameObject instance = (GameObject)Instantiate(layer.prefab);
        instance.transform.SetParent(parent, false);
        m_overlayObjects.Add(instance);
    }

    #endregion
}
