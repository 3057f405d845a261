/*
 * Holds loading and percent Text references set in the inspector and exposes only the percent one.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomLoadingScreen : MonoBehaviour {
	[SerializeField]
	private Text m_LoadingText = null;
	[SerializeField]
	private Text m_PercentText = null;

	public Text GetPercentText(){
		return m_PercentText;
	}
}
