using UnityEngine;

/// <summary>
/// A full-screen room (title, story, welcome...) that moves on to nextScene when continued.
/// </summary>
public class BasicScreen : MonoBehaviour
{
    public string nextScene;
    public AudioClip continueSound;

    protected bool continuing;

    // Shared by every screen and kept across rooms, so a sound goes on playing while the room changes.
    private static AudioSource m_persistentPlayer;

    protected AudioSource persistentPlayer
    {
        get { return m_persistentPlayer; }
    }

    public virtual void Awake()
    {
        if (m_persistentPlayer == null)
        {
            GameObject player = new GameObject("PersistentAudio");
            DontDestroyOnLoad(player);
            m_persistentPlayer = player.AddComponent<AudioSource>();
        }
    }

    public virtual void Continue()
    {
        continuing = true;
        if (persistentPlayer && continueSound)
            persistentPlayer.PlayOneShot(continueSound);
        World.instance.TransitionRooms(nextScene);
    }

    public void SetVisible(bool visible)
    {
        foreach (Renderer item in GetComponentsInChildren<Renderer>(true))
            item.enabled = visible;
        foreach (Canvas canvas in GetComponentsInChildren<Canvas>(true))
            canvas.enabled = visible;
    }
}
