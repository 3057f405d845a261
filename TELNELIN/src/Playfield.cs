/*
 * Reports the playfield width from its parallax set, or zero when none is assigned.
 */
using UnityEngine;


public class Playfield : MonoBehaviour
{
	// Prefab with parallax scrolling
	public ParallaxSet playfield;

	private float offset;

	public float GetWidth()
	{

		return playfield != null ?
			playfield.GetWidth()
			: 0;
	}
}
