/*
 * Serialized asset, named by AssetName, whose only job is to return the main update panel prefab
 * assigned to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdatePanelsAsset : AssetData 
{
	public const string AssetName = "UpdatePanelsAsset";
	[SerializeField] private GameObject m_MainUpdatePanel;

    private Dictionary<string, GameObject> m_panelLookup;

    public void OnEnable()
    {
    }

    public GameObject GetMainUpdatePanelPrefab()
    {
		return m_MainUpdatePanel;
    }
}
