/*
 * Hands out GameObjects by key and reuses returned ones first. GetObject takes the oldest parked
 * object for the key and skips destroyed ones. Otherwise it instantiates the configured prefab and
 * records the key it belongs to. ReturnObject uses that record to deactivate the object and park
 * it under the spawner, and destroys objects this spawner never made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps reusable copies of prefabs by key (for example "smallCash" or "EventCredit"); returned
/// objects are deactivated and parked under the spawner until asked for again.
/// </summary>
public class PoolSpawner : MonoBehaviour
{
    [Serializable]
    public class Pool
    {
        public string key;
        public GameObject prefab;
    }

    public Pool[] pools = new Pool[0];

    /// <summary>
    /// A queue exists only for keys that have had an object returned.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> m_free = new Dictionary<string, Queue<GameObject>>();
    /// <summary>
    /// Records the key of every object made here; entries stay after a return, so an object can be
    /// handed out and returned again.
    /// </summary>
    private Dictionary<GameObject, string> m_keys = new Dictionary<GameObject, string>();

    public GameObject GetObject(string key)
    {
        Queue<GameObject> free;
        if (m_free.TryGetValue(key, out free))
        {
            while (free.Count > 0)
            {
                GameObject pooled = free.Dequeue();
                // Unity's bool test is false for destroyed objects, which are discarded here.
                if (pooled)
                {
                    // A reused object is still parented under the spawner, so callers must move it
                    // where they need it.
                    pooled.SetActive(true);
                    return pooled;
                }
            }
        }

        // Exact, case-sensitive key match; the first pool with that key is used.
        Pool pool = Array.Find(pools, p => p.key == key);
        if (pool == null || pool.prefab == null)
        {
            Debug.LogError("[PoolSpawner] No prefab pooled under \"" + key + "\"");
            return null;
        }

        // Created without a parent, so it starts at the scene root.
        GameObject created = (GameObject)Instantiate(pool.prefab);
        created.SetActive(true);
        m_keys[created] = key;
        return created;
    }

    public bool IsObjectDeactivated(GameObject obj)
    {
        // Uses activeSelf, so an active object under an inactive parent still counts as active.
        return !obj.activeSelf;
    }

    public void ReturnObject(GameObject obj)
    {
        string key;
        // Objects not made by this spawner are destroyed instead of pooled.
        if (!m_keys.TryGetValue(obj, out key))
        {
            Destroy(obj);
            return;
        }

        obj.SetActive(false);
        obj.transform.SetParent(transform);

        if (!m_free.ContainsKey(key))
        {
            m_free.Add(key, new Queue<GameObject>());
        }
        // Queued in return order, so the object returned first is handed out first.
        m_free[key].Enqueue(obj);
    }
}
