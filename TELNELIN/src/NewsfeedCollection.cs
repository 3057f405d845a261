/*
 * A data asset that carries a serialized list of newsfeed definitions.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewsfeedCollection : AssetData
{
    public List<NewsfeedData> m_Data;
}
