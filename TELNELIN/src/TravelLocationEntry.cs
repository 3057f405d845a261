/*
 * One travel list row. A null name hides it and any other name shows it; the lock icon is
 * optional, and clicks go to added listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class TravelLocationEntry : MonoBehaviour {

	public Text locationName;
	public Image lockIcon;

	public void SetText(string str) {

		if (str == null) {

			gameObject.SetActive(false);
			return;

		}

		gameObject.SetActive(true);

		locationName.text = str;
	}

	public void SetLockIcon(bool isActive) {

		if (lockIcon) {

			lockIcon.gameObject.SetActive(isActive);
		}

	}

	/// <summary>
	/// AddListener adds to the existing listeners, so each call stacks another callback.
	/// </summary>
	public void SetOnClick(UnityEngine.Events.UnityAction callback) {

		GetComponent<Button>().onClick.AddListener(callback);
	}


}
