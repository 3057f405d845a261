/*
 * Sets the attached Text to the localized credits string once, at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsTextManager : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		GetComponent<Text>().text = Localizer.GetLocalizedString("$credits_text");

	}
	

}
