/*
 * Lays out 300 item slots in a scrolling UI grid and keeps live item objects only in the rows near
 * a focus line, drawing them from a fixed pool. Awake measures how many slots fit across, builds
 * one ShopGridItemSpawner per slot, groups them into Row objects linked above and below, and fills
 * the pool. Each FixedUpdate finds the row nearest the focus line; when that row changes, rows
 * that left the window around it are despawned back to the pool before rows that entered it are
 * spawned. Resize hands item data to the first slots and sets the grid height, and Clear empties
 * every slot and forces the next check to rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(RectTransform))]
public class DressupGrid : MonoBehaviour
{
    // Enforce a constant of 300 spawners for clothing and accessories.
    private const int m_MaxSpawners = 300;
    /// <summary>
    /// Step between slot positions, x positive and y negative so rows run downward; set in Awake
    /// from the grid width and the padding.
    /// </summary>
    private Vector2 m_ItemPosition = Vector2.zero;
    private RectTransform m_GridItemRectHandle = null;
    private RectTransform m_RectHandle = null;
    /// <summary>
    /// Created once in Awake; each Row holds references to these same spawner objects, not copies.
    /// </summary>
    private ShopGridItemSpawner[] m_ItemSpawners = new ShopGridItemSpawner[m_MaxSpawners];
    private Row[] m_Rows = null;

    private int m_NumPerRow = 0;
    private int m_NumPerColumn = 0;
    /// <summary>
    /// Count of slots given data by Resize; the play-mode gizmos draw only these.
    /// </summary>
    private int m_NumSpawnersInUse = 0;

    public System.Action<GameObject> onGridItemSpawned;
    private float m_SpawnDelay = 0f;

    [SerializeField]
    private GameObject m_GridItemPrefab = null;

    /// <summary>
    /// Rows spawned or queued to spawn; a row is added when it is queued, which keeps it from being
    /// queued twice.
    /// </summary>
    private List<Row> m_ActiveRows = new List<Row>();
    private Queue<Row> m_ToSpawn = new Queue<Row>();
    private Queue<Row> m_ToDespawn = new Queue<Row>();
    private Queue<GameObject> m_ItemPool = new Queue<GameObject>();
    /// <summary>
    /// Row nearest the focus line at the last check; null until the first FixedUpdate and again
    /// after Clear.
    /// </summary>
    private Row m_CurrentFocus = null;
    private Vector3 m_FocusCenter = Vector3.zero;

    [SerializeField]
    private int m_MaxSpawnRows = 7;

    [SerializeField]
    private Vector2 m_Padding = Vector2.zero;

    private void Awake()
    {
        m_RectHandle = GetComponent<RectTransform>();
        m_GridItemRectHandle = m_GridItemPrefab.GetComponent<RectTransform>();

        RectTransform t_RootPanel = transform.parent as RectTransform;
        // The parent panel's world position moved down by half its scaled height, e.g. a panel at
        // y 500, height 400, scale 1 gives a focus y of 300.
        m_FocusCenter = t_RootPanel.position;
        m_FocusCenter.y -= t_RootPanel.rect.height * 0.5f * t_RootPanel.lossyScale.y;

        // Whole slots that fit across, e.g. width 820, padding 20 and item width 200 give 800 /
        // 200 = 4.
        m_NumPerRow = (int)((m_RectHandle.rect.width - m_Padding.x) / m_GridItemRectHandle.rect.width);
        // Rows needed for all 300 slots, rounding up: with 7 per row, 300 / 7 is 42 remainder 6,
        // so 43 rows.
        m_NumPerColumn = m_MaxSpawners / m_NumPerRow + ((m_MaxSpawners % m_NumPerRow) > 0 ? 1 : 0);
        m_ItemPosition.x = (m_RectHandle.rect.width / m_NumPerRow) - m_Padding.x;
        // The row step is also taken from the width, so rows are spaced the same as columns,
        // adjusted by padding.
        m_ItemPosition.y = -(m_RectHandle.rect.width / m_NumPerRow) + m_Padding.y;

        for (int t_Spawner = 0; t_Spawner < m_ItemSpawners.Length; t_Spawner++)
            m_ItemSpawners[t_Spawner] = new ShopGridItemSpawner();

        m_Rows = new Row[m_NumPerColumn];

        // Rows must exist before SetupSpawners hands each spawner its row.
        SetupRows();
        SetupSpawners();
        SetupPool();
    }

    private void SetupRows()
    {
        for (int t_Row = 0; t_Row < m_NumPerColumn; t_Row++)
            m_Rows[t_Row] = new Row();

        for (int t_Row = 0; t_Row < m_NumPerColumn; t_Row++)
        {
            // The last row can be short: with 7 per row, row 42 gets Min(7, 300 − 294) = 6
            // spawners.
            int t_NumInRow = Mathf.Min(m_NumPerRow, m_MaxSpawners - t_Row * m_NumPerRow);
            m_Rows[t_Row].m_SpawnerHandles = new ShopGridItemSpawner[t_NumInRow];
            for (int t_Spawn = 0; t_Spawn < t_NumInRow; t_Spawn++)
            {
                int t_ItemIdx = t_Row * m_NumPerRow + t_Spawn;
                m_Rows[t_Row].m_SpawnerHandles[t_Spawn] = m_ItemSpawners[t_ItemIdx];
            }

            // Neighbour links let GetValidRows walk up and down; the first row has no Above and
            // the last no Below.
            if (t_Row > 0)
                m_Rows[t_Row].m_Edges[(int)Row.Edge.Above] = m_Rows[t_Row - 1];
            if ((t_Row + 1) < m_NumPerColumn)
                m_Rows[t_Row].m_Edges[(int)Row.Edge.Below] = m_Rows[t_Row + 1];
        }
    }

    private void SetupSpawners()
    {
        for(int t_Spawner = 0; t_Spawner < m_ItemSpawners.Length; t_Spawner++)
        {
            // Here t_Row is the slot's place across its row and t_Column is the row number, e.g.
            // slot 5 at 4 per row is place 1 in row 1.
            int t_Row = t_Spawner % m_NumPerRow;
            int t_Column = t_Spawner / m_NumPerRow;

            m_ItemSpawners[t_Spawner].m_ParentGrid = this;

            m_ItemSpawners[t_Spawner].Position = new Vector2(m_ItemPosition.x * (t_Row + 1), m_ItemPosition.y * (t_Column + 1));
            // With a 200 step and a 200×200 item, slot 5 gets (400, −400) + (−100, 100) = (300,
            // −300): its cell's lower-right corner moved back by half an item.
            m_ItemSpawners[t_Spawner].Position += new Vector2(-m_GridItemRectHandle.rect.width / 2, m_GridItemRectHandle.rect.height / 2);
            m_ItemSpawners[t_Spawner].Row = m_Rows[t_Column];
        }
    }

    private void SetupPool()
    {
        // Start the pool size at the size of the max rows.
        int t_TotalPoolSize = m_NumPerRow * m_MaxSpawnRows;
        for ( int t_PoolItem = 0; t_PoolItem < t_TotalPoolSize; t_PoolItem++ )
        {
            GameObject t_GridItem = GameObject.Instantiate( m_GridItemPrefab ) as GameObject;
            // Parented to the grid so a spawner's local position lands inside it; scale is reset
            // because SetParent keeps the world scale by default.
            t_GridItem.transform.SetParent( transform );
            t_GridItem.transform.localScale = Vector3.one;
            t_GridItem.SetActive( false );
            m_ItemPool.Enqueue( t_GridItem );
        }
    }

    public GameObject AllocPooledObject()
    {
        // Returns null once every pooled object is out.
        if (m_ItemPool.Count == 0)
            return null;

        return m_ItemPool.Dequeue();
    }

    public void FreePooledObject(GameObject _swimmer)
    {
        // Queue.Contains is a linear scan; a second free of the same object is refused so it
        // cannot be handed out twice.
        if (m_ItemPool.Contains(_swimmer))
        {
            Debug.LogWarning("[DressupGrid::FreePooledObject] - Pool already contains item! Be careful.");
            return;
        }

        _swimmer.SetActive(false);
        m_ItemPool.Enqueue(_swimmer);
    }

    private void OnDisable()
    {
    }

    private void FixedUpdate()
    {
        Row t_ValidGridPanel = FindCurrentFocus();
        // Spawning and despawning only happen when the nearest row changes, not on every physics
        // step.
        if (t_ValidGridPanel != m_CurrentFocus)
        {
            m_CurrentFocus = t_ValidGridPanel;
            List<Row> t_ValidRows = GetValidRows();
            UpdateRows(t_ValidRows);
            // Despawning first returns objects to the pool, so a pool sized for one window can
            // cover the incoming rows.
            DespawnQueuedRows();
            SpawnQueuedRows();
        }
    }

    private Row FindCurrentFocus()
    {
        float t_ClosestY = m_FocusCenter.y;
        Row t_CurrentFocus = null;
        float t_LowestDifference = float.MaxValue;

        foreach (Row t_Row in m_Rows)
        {
            Vector3 t_RowPosition = t_Row.GetCenter();
            // Row centers are local to the grid, so only y is scaled and offset into world space
            // before it is compared with the focus y.
            t_RowPosition.y *= m_RectHandle.lossyScale.y;
            t_RowPosition += m_RectHandle.position;

            float t_Difference = Mathf.Abs(t_ClosestY - t_RowPosition.y);
            // The strict comparison keeps the earlier row when two are equally close.
            if (t_Difference < t_LowestDifference)
            {
                t_CurrentFocus = t_Row;
                t_LowestDifference = t_Difference;
            }
        }

        return t_CurrentFocus;
    }

    private List<Row> GetValidRows()
    {
        List<Row> t_ValidRows = new List<Row>();
        t_ValidRows.Add(m_CurrentFocus);

        // The window is split evenly: 7 gives 3 above and 3 below, while an even size like 6 gives
        // 2 and 2, so only 5 rows.
        int t_NumAbove = (m_MaxSpawnRows - 1) / 2;
        int t_NumBelow = (m_MaxSpawnRows - 1) / 2;

        // Both walks stop at the grid's first or last row, so near an edge the window holds fewer
        // rows.
        for (Row t_Above = m_CurrentFocus.Above;
             t_Above != null && t_NumAbove != 0;
             t_Above = t_Above.Above, t_NumAbove--)
            t_ValidRows.Add(t_Above);

        for (Row t_Below = m_CurrentFocus.Below;
             t_Below != null && t_NumBelow != 0;
             t_Below = t_Below.Below, t_NumBelow--)
            t_ValidRows.Add(t_Below);

        return t_ValidRows;
    }

    private void SpawnQueuedRows()
    {
        if (m_ToSpawn.Count == 0)
            return;

        while(m_ToSpawn.Count > 0)
        {
            Row t_Row = m_ToSpawn.Dequeue();
            t_Row.Spawn(onGridItemSpawned);
        }
    }

    private void DespawnQueuedRows()
    {
        if (m_ToDespawn.Count == 0)
            return;

        while(m_ToDespawn.Count > 0)
        {
            Row t_Row = m_ToDespawn.Dequeue();
            t_Row.Despawn();
        }
    }

    private void UpdateRows(List<Row> _validRows)
    {
        // Spawn bookkeeping runs first, so rows just queued are already active and, being valid,
        // are not despawned.
        ProcessSpawnRows(_validRows);
        ProcessDespawnRows(_validRows);
    }

    private void ProcessSpawnRows(List<Row> _validRows)
    {
        List<Row> t_ToSpawn = new List<Row>();
        foreach (Row t_Row in _validRows)
        {
            if (!m_ActiveRows.Contains(t_Row) && !m_ToSpawn.Contains(t_Row))
                t_ToSpawn.Add(t_Row);
        }

        foreach (Row t_Row in t_ToSpawn)
        {
            m_ToSpawn.Enqueue(t_Row);
            m_ActiveRows.Add(t_Row);
        }
    }

    private void ProcessDespawnRows(List<Row> _validRows)
    {
        // Collected first because removing from m_ActiveRows inside its own foreach would throw.
        List<Row> t_ToDespawn = new List<Row>();
        foreach (Row t_Row in m_ActiveRows)
        {
            if (!_validRows.Contains(t_Row) && !m_ToDespawn.Contains(t_Row))
                t_ToDespawn.Add(t_Row);
        }

        foreach (Row t_Row in t_ToDespawn)
        {
            m_ToDespawn.Enqueue(t_Row);
            m_ActiveRows.Remove(t_Row);
        }
    }

    public void Clear()
    {
        // Every slot is despawned and emptied, not only those in use, so all live objects go back
        // to the pool.
        for (int t_Spawner = 0; t_Spawner < m_MaxSpawners; t_Spawner++)
        {
            ShopGridItemSpawner t_ItemSpawner = m_ItemSpawners[t_Spawner];
            t_ItemSpawner.Despawn();
            t_ItemSpawner.Data = null;
        }

        m_ActiveRows.Clear();
        m_ToSpawn.Clear();
        m_ToDespawn.Clear();
        // A null focus makes the next FixedUpdate treat the nearest row as new and spawn its
        // window with the fresh data.
        m_CurrentFocus = null;
        m_NumSpawnersInUse = 0;

    }

    public void Resize(ItemData[] _gridItems)
    {
        // The item count must not exceed the 300 spawners; slots past it keep the Data they had,
        // which only Clear sets to null.
        m_NumSpawnersInUse = _gridItems.Length;
        
        // Rows used, rounding up: 10 items at 4 per row gives 2 + 1 = 3.
        m_NumPerColumn = m_NumSpawnersInUse / m_NumPerRow + (m_NumSpawnersInUse % m_NumPerRow == 0 ? 0 : 1);
        m_RectHandle.position = new Vector3(m_RectHandle.position.x, 0.0f, m_RectHandle.position.z);
        // Height fits the used rows, e.g. 3 rows with a row step of −200 gives 600; m_Rows itself
        // is not rebuilt, and its unused rows spawn nothing while their Data is null.
        m_RectHandle.sizeDelta = new Vector2(m_RectHandle.rect.width, Mathf.Abs(m_NumPerColumn * m_ItemPosition.y));

        for(int t_Spawner = 0; t_Spawner < m_NumSpawnersInUse; t_Spawner++)
        {
            ShopGridItemSpawner t_ItemSpawner = m_ItemSpawners[t_Spawner];
            t_ItemSpawner.Data = _gridItems[t_Spawner];
        }
    }
    
    private void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            float t_Scale = 16.0f;
            for (int t_Spawner = 0; t_Spawner < m_NumSpawnersInUse; t_Spawner++)
            {
                if (m_ItemSpawners[t_Spawner] == null)
                    continue;

                Vector3 t_Position = m_ItemSpawners[t_Spawner].Position;
                t_Position.x *= m_RectHandle.lossyScale.x;
                t_Position.y *= m_RectHandle.lossyScale.y;
                t_Position += m_RectHandle.position;

                // Blue when a slot holds an item, red when it is empty; slots in the focus row are
                // drawn yellow either way.
                Gizmos.color = m_ItemSpawners[t_Spawner].Spawned ? Color.blue : Color.red;
                if (m_ItemSpawners[t_Spawner].Row == m_CurrentFocus)
                    Gizmos.color = Color.yellow;
                Gizmos.DrawWireCube(t_Position, new Vector3(t_Scale, t_Scale, t_Scale));
            }

            float t_FocusCenter = m_FocusCenter.y;
            float t_LeftX = m_RectHandle.position.x - 100.0f;
            float t_RightX = m_RectHandle.position.x + 100.0f;
            Vector3 t_LeftDot = new Vector3(t_LeftX, t_FocusCenter, 0.0f);
            Vector3 t_RightDot = new Vector3(t_RightX, t_FocusCenter, 0.0f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(t_LeftDot, t_RightDot);
            Gizmos.DrawSphere(m_FocusCenter, 16.0f);
        }
        else
        {
            // Outside play mode Awake has not run, so the focus point is worked out here the same
            // way.
            RectTransform t_RootPanel = transform.parent as RectTransform;
            Vector3 t_FocusCenter = t_RootPanel.position;
            t_FocusCenter.y -= t_RootPanel.rect.height * 0.5f * t_RootPanel.lossyScale.y;

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(t_FocusCenter, 16.0f);

        }
    }

    /// <summary>
    /// A horizontal run of spawners, linked to the neighbouring rows through m_Edges, indexed by
    /// Edge.
    /// </summary>
    public class Row
    {
        public enum Edge
        {
            Above,
            Below,
        }

        public ShopGridItemSpawner[] m_SpawnerHandles = null;

        public Row[] m_Edges = null;

        public Row()
        {
            m_SpawnerHandles = null;
            m_Edges = new Row[2];
        }

        public Row Above
        {
            get { return m_Edges[(int)Edge.Above]; }
            set { m_Edges[(int)Edge.Above] = value; }
        }

        public Row Below
        {
            get { return m_Edges[(int)Edge.Below]; }
            set { m_Edges[(int)Edge.Below] = value; }
        }

        public void Spawn(System.Action<GameObject> _onSpawn) 
        {
            foreach (ShopGridItemSpawner t_Spawner in m_SpawnerHandles)
            {
                GameObject t_Spawns = t_Spawner.Spawn();
                // Spawners already spawned or without data return null, and those are not passed
                // to the callback.
                if(_onSpawn != null && t_Spawns != null)
                    _onSpawn(t_Spawns);
            }
        }

        public void Despawn()
        {
            foreach (ShopGridItemSpawner t_Spawner in m_SpawnerHandles)
                t_Spawner.Despawn();
        }

        public Vector2 GetCenter()
        {
            // The middle slot's position is used as the row's center, e.g. index 2 of 4 or index 3
            // of 6.
            return m_SpawnerHandles[m_SpawnerHandles.Length/2].Position;
        }
    }
}
