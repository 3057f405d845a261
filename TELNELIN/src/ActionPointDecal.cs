using UnityEngine;

/// <summary>
/// Scenery that changes when its action point is finished: a Change decal cross-fades from its
/// decal to its alternate, an Entering decal fades in. Subclasses apply the fade in
/// ChangeDecalInternal from m_fadeTimer / m_fadeTime.
/// </summary>
public class ActionPointDecal : MonoBehaviour
{
    public enum Type
    {
        Change,
        Entering
    }

    public enum Persistence
    {
        None
    }

    public GameObject m_decalObject;
    public GameObject m_altDecalObject;
    public Type m_type = Type.Change;
    public Persistence m_persistence = Persistence.None;
    public float m_fadeTime = 1f;

    protected float m_fadeTimer;
    protected bool hasChanged;

    private bool m_fading;
    private bool m_showUnchanged;

    protected virtual void Start()
    {
        // The unchanged look (timer at 0) is applied on the first update, once subclasses have
        // gathered their renderers.
        m_fadeTimer = 0f;
        m_showUnchanged = !hasChanged;
    }

    private void Update()
    {
        if (m_fading)
        {
            m_fadeTimer = Mathf.Min(m_fadeTimer + Time.deltaTime, m_fadeTime);
        }

        if (m_fading || m_showUnchanged)
        {
            m_showUnchanged = false;
            ChangeDecalInternal();
        }
    }

    public void ChangeDecal()
    {
        if (hasChanged)
        {
            return;
        }

        hasChanged = true;
        m_showUnchanged = false;
        m_fadeTimer = 0f;
        m_fading = true;
    }

    protected virtual void ChangeDecalInternal()
    {
        if (m_fading && m_fadeTimer >= m_fadeTime)
        {
            m_fading = false;
        }
    }
}
