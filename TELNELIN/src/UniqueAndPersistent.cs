using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component kept across room loads, one per concrete type: a later copy destroys its own object.
/// </summary>
public class UniqueAndPersistent : MonoBehaviour
{
    private static readonly Dictionary<Type, UniqueAndPersistent> m_instances = new Dictionary<Type, UniqueAndPersistent>();

    protected virtual void Awake()
    {
        UniqueAndPersistent existing;
        if (m_instances.TryGetValue(GetType(), out existing) && existing && existing != this)
        {
            Destroy(gameObject);
            return;
        }
        m_instances[GetType()] = this;
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        UniqueAndPersistent existing;
        if (m_instances.TryGetValue(GetType(), out existing) && ReferenceEquals(existing, this))
            m_instances.Remove(GetType());
    }
}
