/*
 * A dorm furniture slot that holds one asset and keeps a single spawned instance of that asset's
 * prefab as its child.
 */
using UnityEngine;

public class FurnitureObject : MonoBehaviour 
{
    FurnitureAsset m_Asset;
    public FurnitureAsset Asset
    {
        get { return m_Asset; }
    }

    [SerializeField]
    FurnitureAsset.Type m_Type;
    public FurnitureAsset.Type Type
    {
        get { return m_Type; }
    }

    [SerializeField]
    GameObject m_SpawnedFurniture;

    public void SetFurniture(FurnitureAsset _asset)
    {
        // Reassigning the same asset is a no-op; otherwise the old instance is destroyed, and a
        // null asset leaves the slot empty.
        if (m_Asset == _asset)
        {
            return;
        }

        if (m_SpawnedFurniture != null)
        {
            Destroy(m_SpawnedFurniture);
        }
        m_Asset = _asset;
        if (m_Asset != null)
        {
            m_SpawnedFurniture = Instantiate(m_Asset.prefab) as GameObject;
            // Assigning the parent keeps world position, so the prefab's own local position,
            // rotation and scale are saved and restored to place it relative to this slot.
            Vector3 localPosition = m_SpawnedFurniture.transform.localPosition;
            Quaternion localRotation = m_SpawnedFurniture.transform.localRotation;
            Vector3 localScale = m_SpawnedFurniture.transform.localScale;
            m_SpawnedFurniture.transform.parent = transform;
            m_SpawnedFurniture.transform.localPosition = localPosition;
            m_SpawnedFurniture.transform.localRotation = localRotation;
            m_SpawnedFurniture.transform.localScale = localScale;
        }
    }
}
