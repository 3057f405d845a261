/*
 * Holds one shared scroll offset and turns it into a parallax factor for each layer of the
 * ParallaxSet objects it lists. Awake registers the single instance and builds a factor for each
 * distinct render order. It then limits the offset by the background set's width so the view does
 * not pass its edges. Each ParallaxSet reads its factor during Setup and reads Offset every
 * LateUpdate to place itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ParallaxManager : MonoBehaviour 
{
	[Serializable]
	public class ParallaxMember
	{
		public ParallaxSet m_parallaxSet;
		public int 		m_offset;
		public int 		m_parallax;
		public int 		m_sortOrder;
		public int 		m_sortLayer;
	};

	/// <summary>
	/// Both ratios are percentages, because CreateLayers divides the interpolated value by 100.
	/// </summary>
	public float EndRatio;
	public float StartRatio = 40f;

	public List<ParallaxMember>	m_parallaxMembers;
	
	public ParallaxSet	m_BackgroundSet;
	public ParallaxSet	m_PlayfieldSet;


	public float Offset
	{
		get
		{
			return m_Offset;
		}
		set
		{
			// During play the value is clamped to the bounds and HasMoved is left untouched. In
			// the editor it is stored unclamped, and HasMoved records whether it changed.
			if (Application.isPlaying)
			{
				m_Offset = Mathf.Clamp(value, m_OffsetMin, m_OffsetMax);
			}
			else
			{
				m_HasMoved = (m_Offset != value);
				m_Offset = value;
			}
		}
	}

	public float OffsetMin
	{
		get
		{
			return m_OffsetMin;
		}
	}

	public float OffsetMax
	{
		get
		{
			return m_OffsetMax;
		}
	}

	public static ParallaxManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public bool HasMoved
	{
		get
		{
			return m_HasMoved;
		}
	}
	
	
	
	
	private static ParallaxManager m_instance = null;
	
	private bool m_HasMoved = false;
	private int m_NumLayers = 0;
	
	[SerializeField]
	private float m_Offset	= 0;
	private Dictionary<int, float> m_LayerOffsets = new Dictionary<int, float>();
	private float m_OffsetMin = -200;
	private float m_OffsetMax = 200;
	
	void Awake()
	{
		// This is set first because the Initialize calls below read ParallaxManager.Instance
		// through ParallaxSet.Setup.
		m_instance = this;
		
		// Layers are built before InitializeOffsetBounds because the background set's Initialize
		// may ask GetOffsetValue for its factor.
		CreateLayers();
		InitializeOffsetBounds();
		// Reassigning runs the setter, so a serialized offset is clamped to the new bounds.
		Offset = m_Offset;
	}
	
	
	private void CreateLayers()
	{
		m_LayerOffsets.Clear();
		foreach (ParallaxMember member in m_parallaxMembers)
		{
			if (member == null || member.m_parallaxSet == null) continue;
			
			// Sets that share a render order share one key, so the layer count is the number of
			// distinct render orders.
			int key = member.m_parallaxSet.m_renderOrder;
			m_LayerOffsets[key] = 0;
		}
		
		m_NumLayers = m_LayerOffsets.Count;
		
		List<int> keys = m_LayerOffsets.Keys.ToList();
		keys.Sort();
		
		for (int i = 0; i < keys.Count; ++i)
		{
			int key = keys[i];
			
			// Ascending keys get ratios from N/N down to 1/N. With four layers, StartRatio 40 and
			// EndRatio 0, the lowest render order gets 0 and the highest gets Lerp(40, 0, 0.25) =
			// 30, stored as 0.30.
			float ratio = (float)(m_NumLayers - i) / m_NumLayers; 
			float offsetVal = Mathf.Lerp(StartRatio, EndRatio, ratio) / 100.0f;
			m_LayerOffsets[key] = offsetVal;
		}
	}
	
	public void InitializeOffsetBounds()
	{
		if (m_BackgroundSet != null)
		{
			m_BackgroundSet.Initialize();
		}
		
		// Base our X off the background set, since the bg layer should be the outer most layer (by far)
		ParallaxSet set = m_BackgroundSet;
		if (set == null) return;
		
		// We want the offset to be bounded to the same threshold as we placed our array elements
		// To do this, we need to translate the offset value by the parallax component to pixels,
		// that way we are always certain we will not see the edges of the background (regardless of the offset)
		m_OffsetMax = (set.GetWidth() * 0.5f - GameCamera.instance.halfWidth) / set.m_ParallaxOffset;
		m_OffsetMin = -m_OffsetMax;
	}
	
	public void InitializeAll ()
	{
		m_NumLayers = 0;
		CreateLayers();
		foreach (ParallaxMember member in m_parallaxMembers)
		{
			if (member == null || member.m_parallaxSet == null) continue;
			
			member.m_parallaxSet.Initialize();
		}		
	}
	
	public float GetOffsetValue(ParallaxSet _set)
	{
		int key = _set.m_renderOrder;
		// A set whose render order no member uses gets a factor of 0.
		if (!m_LayerOffsets.ContainsKey(key))   return 0;
		
		return m_LayerOffsets[key];
	}
	
	public ParallaxSet FindSetFromTransform(Transform _trans)
	{
		if (_trans == null)     return null;
		
		GameObject gameObject = _trans.gameObject;
		ParallaxSet set = gameObject.GetComponent<ParallaxSet>();
		if (set != null)    return set;
		
		// Walks up the hierarchy until it finds a ParallaxSet, and returns null once past the
		// root.
		return FindSetFromTransform(_trans.parent);
	}
	
	public float PositionToOffset(Transform _trans, float _offset = 0f)
	{
		ParallaxSet set = FindSetFromTransform(_trans);
		if (set == null)    return 0;
		
		// Gives the manager offset that would bring this point (x plus _offset) to the camera's x.
		// Changing Offset by d moves the set by d times its factor, so the point's distance from
		// the camera is divided by that factor and subtracted.
		float x = _trans.position.x + _offset - GameCamera.instance.transform.position.x;
		x /= set.m_ParallaxOffset;
		
		return (m_Offset - x);
	}
	
	public float GetOffsetAsPosition()
	{
		if (m_BackgroundSet == null) return 0;
		
		// Scales the offset by the widest set under the background set's parent.
		return m_Offset * m_BackgroundSet.FindLargestBG();
	}
}
