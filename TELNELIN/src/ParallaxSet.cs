/*
 * Places a group of sprites horizontally, using the manager's shared offset scaled by this set's
 * parallax factor. Initialize measures the sprites, centres the set on them and pulls its factor
 * from ParallaxManager. Awake then records the resulting x as the base position. LateUpdate
 * recomputes x every frame from the offset, the base, the local offset and the camera's x.
 */
using System.Collections.Generic;
using UnityEngine;


public class ParallaxSet : MonoBehaviour
{
	public enum ParallaxYOffsetType : byte 
	{
		bottom,
		top
	}
	
	public float m_ParallaxOffset = 0.0f;

	public float m_PosOffset;

	public float m_BasePosX = 0.0f;

	public int m_sortingLayerID = 0;
	
	public ParallaxYOffsetType offsetType;
	public float width = 0.0f;
	public int m_renderOrder;

	public float ParallaxOffset
	{
		get
		{
			return m_ParallaxOffset;
		}
		set
		{
			// Only this setter clamps to 0..1. The public field, and Setup, write the value
			// without clamping.
			m_ParallaxOffset = Mathf.Clamp(value, 0.0f, 1.0f);
		}
	}


	void Awake()
	{
		// Initialize may already have run through ParallaxManager, and it moves the transform, so
		// the base x is read only afterwards.
		if (!m_Initialized) Initialize();
		
		m_BasePosX = transform.position.x;
	}

	void LateUpdate()
	{
		if (ParallaxManager.Instance != null)
		{
			SetPosition(ParallaxManager.Instance.Offset);
		}
	}

	private void SetPosition(float _offset)
	{
		// Z is forced to 0 every frame.
		transform.position = new Vector3(CalculateNewX(_offset), transform.position.y, 0.0f);
	}
	
	private float FindSmallestBG()
	{
		float minWidth = Mathf.Infinity;
		Transform parent = transform.parent;
		if (parent)
		{
			ParallaxSet[] sets = parent.GetComponentsInChildren<ParallaxSet>();
			foreach (var set in sets)
			{
				float width = set.GetWidth();
				
				if (minWidth > width)
				{
					minWidth = width;
				}
			}
		}
		
		// Stays Infinity when there is no parent.
		return minWidth;
	} 



	public void Initialize()
	{	
		// Cached before the children are detached, so renderers on children still count toward the
		// bounds.
		backgrounds = gameObject.GetComponentsInChildren<SpriteRenderer>();

		Transform[] childArray = new Transform[transform.childCount];
		
		// Move away our children and set them to null,
		// that way our bounds is only affected by our sprite
		for (int i = 0; i != transform.childCount; ++i)
		{
			// Children are gathered into an array first, because detaching them changes childCount
			// and the child indices during the loop.
			childArray[i] = transform.GetChild(i);
		}
		
		for (int i = 0; i != childArray.Length; ++i)
		{
			// Setting parent keeps world positions. The children stay put while CalculateBounds
			// moves this transform, and they are reattached at the same world spots.
			childArray[i].parent = null;
		}
		
		Setup();
		CalculateBounds();
		
		// Move back our children
		foreach (Transform child in childArray)
		{
			child.parent = transform;
		}
		
		m_Initialized = true;
	}
	
	public void Setup()
	{
		if (ParallaxManager.Instance == null)   return;
	
		// We need at least one set in the manager
		if (ParallaxManager.Instance.m_BackgroundSet == null && ParallaxManager.Instance.m_PlayfieldSet == null)
		{
			Debug.LogError("[ParallaxManager]::Missing a Background||Playfield set, when one is required!!!");
			return;		
		}
		
		// If we have an offset, don't reset it to the array value
		if (m_ParallaxOffset == 0.0f)
		{
			// A factor that is already set, in the inspector or by an earlier Initialize, is kept.
			// Only 0 is replaced by the manager's value for this layer.
			m_ParallaxOffset = ParallaxManager.Instance.GetOffsetValue(this);
		}
	}

	public float CalculateNewX(float _offset)
	{
		// Multiply our current calculation by our offset
		float newX = _offset * m_ParallaxOffset;

		// calculate the new local pos
		newX += m_BasePosX;

		// Apply our local offset val
		newX += m_PosOffset;

		// Apply our offset to the cameras axis
		newX += cam.transform.position.x;
	
		// Example: offset 10, factor 0.3, base 2, local offset 0 and camera at 5 give 3 + 2 + 0 +
		// 5 = 10.
		return newX;
	}
		
	public void OnDrawGizmosSelected()
	{
		SpriteRenderer[] backgrounds = gameObject.GetComponentsInChildren<SpriteRenderer>();
	
		if (backgrounds.Length == 0 || cam == null)   return;
	}
	
	public void CalculateBounds()
	{
		Vector3 pos = new Vector3();
		
		if (backgrounds.Length > 0)
		{
			// Width is the x size of the union of all cached renderer bounds, and the set's x
			// moves to the union's centre. With no renderers the width falls back to 1 and x is
			// kept.
			Bounds bounds = backgrounds[0].bounds;
			
			for (int i = 0; i != backgrounds.Length; ++i)
				bounds.Encapsulate(backgrounds[i].bounds);
			
			width = bounds.size.x;
			
			pos.x = bounds.center.x;
		}
		else
		{
			pos.x = transform.position.x;
			width = 1.0f;
		}
		
		transform.position = new Vector3(pos.x, transform.position.y, 0.0f);
	}
	
	public float FindLargestBG()
	{
		float maxWidth = 0;
		Transform parent = transform.parent;
		if (parent)
		{
			// Searching from the parent includes this set, so the result is at least this set's
			// width. With no parent the result is 0.
			ParallaxSet[] sets = parent.GetComponentsInChildren<ParallaxSet>();
			foreach (var set in sets)
			{
				float width = set.GetWidth();
				
				if (maxWidth < width)
				{
					maxWidth = width;
				}
			}
		}
		
		return maxWidth;
	} 

	private GameCamera cam
	{
		get
		{
			return GameCamera.instance;
		}
	}

	public float GetWidth()
	{
		// A width of 0 counts as unmeasured, so a set with no sprites returns 0 and is scanned
		// again on every call.
		if (width > 0.0f)   return width;

		SpriteRenderer[] backgrounds = gameObject.GetComponentsInChildren<SpriteRenderer>();
		
		if (backgrounds.Length == 0)   return 0.0f;

		Bounds bounds = backgrounds[0].bounds;
		
		for (int i = 0; i < backgrounds.Length; ++i)
			bounds.Encapsulate(backgrounds[i].bounds);
		
		width = bounds.size.x;
			
		return width;
	}

	public void ApplyRendererProperties()
	{
		List<Renderer> renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
		for (int i = 0; i < renderers.Count; ++i)
		{
			// Renderers that carry Descendents_RenderLayer keep their own sorting.
			if (renderers[i].GetComponent<Descendents_RenderLayer>() != null) continue;
			
			if (renderers[i].GetComponent<TextMesh>() != null)
			{
				renderers[i].sortingLayerID = 5;
			}
			renderers[i].sortingLayerID = m_sortingLayerID;
			// The render order that keys the manager's layers also becomes each renderer's
			// sortingOrder.
			renderers[i].sortingOrder = m_renderOrder;
		}
	}


	private bool m_Initialized;

	private SpriteRenderer[] backgrounds;
}
