/*
 * Removes this component from its GameObject as soon as it awakes.
 */
using UnityEngine;


public class KochavaForWindows : MonoBehaviour
{
	void Awake(){
		Destroy (this);
	}
}
