using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Name entry panel; a name must pass the local language filter and then a second check reported
/// through a name-filtered message before the panel closes.
/// </summary>
public class NamingPanel : MonoBehaviour {
	private const float kFadeTime = 0.5f;

	public GameObject title;
	public GameObject inputField;
	public GameObject confirmButton;
		
	public Action onNameConfirmed;
	
	private LanguageFilter filter;
	private bool showingInterstitial = false;
	private bool confirming = false;
	
	private DeviceOrientation currentOrientation;

	/// <summary>
	/// Displays the panel in a no name state
	/// </summary>
	public void ShowNamingPanel(){		
		//Start off completely invisible
		title.SetActive(false);
		inputField.SetActive(false);
		confirmButton.SetActive(false);

		Message panelMessage = new Message("Disable_Scroll_Panel");
		panelMessage.AddParameter("Disable", true);
		MessageCenter.PushMessage(panelMessage);

		ShowNameInput();

		// Kept on while naming so audio focus changes do not mute music; cleared again when the
		// input hides.
		MusicPlayer.overrideAudioFocusMute = true;
	}
		
	/// <summary>
	/// Displays the panel in a name state
	/// </summary>
	void ShowNameInput(){
		title.SetActive(true);
		inputField.SetActive(true);
		confirmButton.SetActive(true);
		
		filter = GetComponent<LanguageFilter>();
		LoadName();
		inputField.GetComponent<InputField>().ActivateInputField();
		
		currentOrientation = Input.deviceOrientation;
	}

	/// <summary>
	/// Hides the panel
	/// </summary>
	public void HideNamingPanel(){
		HideNameInput();
	}	
		
	/// <summary>
	/// Hides the panel in a name state
	/// </summary>
	void HideNameInput(){		
		// Scrolling is re-enabled before the panel deactivates, undoing ShowNamingPanel.
		Message panelMessage = new Message("Disable_Scroll_Panel");
		panelMessage.AddParameter("Disable", false);
		MessageCenter.PushMessage(panelMessage);
		
		gameObject.SetActive(false);

		if(onNameConfirmed != null) {
			onNameConfirmed();
		}
		
		MusicPlayer.overrideAudioFocusMute = false;
	}
	
	void Update() {
		if(inputField.GetComponent<InputField>().isFocused) {
			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
				// On a turn between landscape sides the focused field is reactivated so the
				// on-screen keyboard follows the new orientation.
				if(currentOrientation != Input.deviceOrientation) {
					inputField.GetComponent<InputField>().DeactivateInputField();
					inputField.GetComponent<InputField>().ActivateInputField();
					currentOrientation = Input.deviceOrientation;
				}
			}
		}
	}

	/// <summary>
	/// Verify that the name is a clean string.
	/// </summary>
	/// <returns>true if the string is clean, false if it's dirty</returns>
	public bool VerifyInput(){
		bool isValid = true;

		isValid = filter.IsTextStringClean(inputField.GetComponent<InputField>().text);

		if(!isValid) {
			ShowDirtyNamePrompt();
		}

		return isValid;
	}

	private static void ShowDirtyNamePrompt(Action acceptCallback = null) {
		GenericMessagePopup.instance.DisplayLocalizedMessage("$naming_invalid", null, acceptCallback);
	}

	public void Confirm() {
		// Blocks a second confirm while a save waits for its filter reply; the flag is cleared on
		// local rejection or when the reply arrives.
		if(!confirming) {
			confirming = true;
			
			if(!VerifyInput()) {
				Debug.LogWarning("NamingPanel::Confirm - Not a valid name!");
				confirming = false;
			}else {
				// Input is disabled until the reply, and only re-enabled when the name is rejected
				// and the prompt accepted.
				inputField.GetComponent<InputField>().enabled = false;
				// The listener is added before saving so a reply sent during SaveName is not
				// missed.
				MessageCenter.AddListener(MessageList.kNameFiltered, NameSaveCallback);
				SaveName();
			}
		}
	}
	
	private void NameSaveCallback(Message m) {
		bool clean = false;
		
		clean = m.GetParameter<bool>("Clean");
		
		// Removed on the first reply so later name-filtered messages do not reach this panel.
		MessageCenter.RemoveListener(MessageList.kNameFiltered, NameSaveCallback);
		
		confirming = false;
		if(clean) {
			HideNamingPanel();
		} else {
			ShowDirtyNamePrompt(() => {
				inputField.GetComponent<InputField>().enabled = true;
			});
		}
	}


	/// <summary>
	/// Load the name from playerdata
	/// </summary>
	public void LoadName(){
		inputField.GetComponent<InputField>().text = TELNELIN.TELNELINGateway.instance.PlayerName;
	}
	
	/// <summary>
	/// Save the name to playerdata
	/// </summary>
	public void SaveName(){
		string inputString = inputField.GetComponent<InputField>().text;
		TELNELIN.TELNELINGateway.instance.PlayerName = inputString;
	}
}
