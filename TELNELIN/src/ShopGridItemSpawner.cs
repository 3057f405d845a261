/// <summary>
/// One grid slot: holds the item data and its position, and takes a pooled tile only while its row
/// is shown.
/// </summary>
public class ShopGridItemSpawner 
{
    private ShopGridItem m_GridItem = null;
    private UnityEngine.Vector2 m_Position = UnityEngine.Vector2.zero;
    private ItemData m_Data = null;
    private DressupGrid.Row m_Row = new DressupGrid.Row();
    public DressupGrid m_ParentGrid = null;

    public ShopGridItemSpawner()
    {

    }

    public ItemData Data
    {
        get { return m_Data; }
        set { m_Data = value; }
    }

    public UnityEngine.Vector2 Position
    {
        get { return m_Position; }
        set { m_Position = value; }
    }

    public bool Spawned
    {
        get { return m_GridItem != null; }
    }

    public DressupGrid.Row Row
    {
        get { return m_Row; }
        set { m_Row = value; }
    }

    public UnityEngine.GameObject Spawn()
    {
        if (Spawned)
            return null;

        if (Data == null)
            return null;

        // The pool holds tiles for all spawned rows, so an empty pool returns null and the next
        // line would throw.
        UnityEngine.GameObject t_SpawnedObject = m_ParentGrid.AllocPooledObject();
        t_SpawnedObject.transform.localPosition = new UnityEngine.Vector3(m_Position.x, m_Position.y);
        t_SpawnedObject.SetActive(true);
        m_GridItem = t_SpawnedObject.GetComponent<ShopGridItem>();
        m_GridItem.Initialize(m_Data);

        return t_SpawnedObject;
    }

    public void Despawn()
    {
        if (!Spawned)
            return;

        // Click listeners are removed so a reused tile doesn't fire the previous item's handlers.
        m_GridItem.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        m_ParentGrid.FreePooledObject(m_GridItem.gameObject);
        m_GridItem = null;
    }

}
