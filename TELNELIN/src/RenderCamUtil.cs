/*
 * A MonoBehaviour whose empty Start adds no behaviour to its object.
 */
using UnityEngine;

public class RenderCamUtil : MonoBehaviour {
	
	void Start(){
		
	}

}
