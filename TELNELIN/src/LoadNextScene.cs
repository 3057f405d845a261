/*
 * After the delay set in the inspector from Start, loads the scene with the next build index.
 */
using UnityEngine;

public class LoadNextScene : MonoBehaviour {

	public float delay;

	void Start () {
	
		Invoke ("LoadNexScene", delay);
	
	}
	
	void LoadNexScene () {
	
		Application.LoadLevel (Application.loadedLevel+1);
	}
}
