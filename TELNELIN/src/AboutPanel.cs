/*
 * Fills the about screen's version label and three-line legal text from localized strings on
 * Start, and handles its buttons. Each link button sends its URL through OpenExitGamePrompt. That
 * method asks the Android activity whether the account is restricted. A restricted account gets a
 * notice. Otherwise the URL is parked in a field and an OK/Cancel confirmation is shown, whose OK
 * callback opens it. The version button shows a popup with device model, OS, game version and
 * asset version.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AboutPanel : MonoBehaviour
{
	/// <summary>
	/// Optional: Start skips the version text when this is unassigned.
	/// </summary>
	[SerializeField]
	private Text m_VersionNumber;
	/// <summary>
	/// Start writes to this without a null check, so it must be assigned in the scene.
	/// </summary>
	[SerializeField]
	private Text m_LegalInfo;

	/// <summary>
	/// Set by OpenExitGamePrompt just before the confirmation appears and read later by OpenURL, so
	/// only the most recently prompted link is opened.
	/// </summary>
	private string m_UrlToOpen;
	private string m_CyteraWebsiteURL = "http://www.studio.example/";
	private string m_CustomerSupportURL = "http://help.studio.example/Games/Descendants";
	private string m_PrivacyPolicyURL = "http://privacy.studio.example/";
	private string m_TermsOfUseURL = "http://terms.studio.example/";
	private string kCyteraWebsiteKey = "$url_cytera_website";
	private string kCustomerSupportKey = "$url_customer_support";
	private string kPrivacyPolicyKey = "$url_privacy_policy";
	private string kTermsOfUseKey = "$url_terms_of_use";

	[SerializeField]
	private string m_SelectSound = "menu_select";

	private void Start()
	{
		if (m_VersionNumber != null)
		{
			// The localized format string receives the version text as its {0} argument.
			m_VersionNumber.text = string.Format(Localizer.GetLocalizedString("$options_version_number"), GetVersionNumber());
		}

        // Cleared first so that repeated Start runs don't accumulate text; the first two lines end
        // in a newline, the last does not.
        m_LegalInfo.text = string.Empty;
		m_LegalInfo.text += Localizer.GetLocalizedString("$about_screen_legal_line00") + "\n";
        m_LegalInfo.text += Localizer.GetLocalizedString("$about_screen_legal_line01") + "\n";
        m_LegalInfo.text += Localizer.GetLocalizedString("$about_screen_legal_line02");
	}

	private string GetVersionNumber()
	{
		// Reads a TextAsset named versionInfo from a Resources folder; if none exists the label
		// shows a placeholder instead.
		var ver = Resources.Load<TextAsset>("versionInfo");
		return ver != null ? ver.text : "<invalid_version>";
	}

	private void OpenExitGamePrompt(string _urlToOpen)
	{
		bool isRestrictedAccount = false;
		// Calls IsRestrictedAccount on the current Android activity through JNI; the using blocks
		// release the Java references afterwards.
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				isRestrictedAccount = activity.Call<bool>("IsRestrictedAccount");   
			}
		}
		
		if (isRestrictedAccount)
		{
			GenericMessagePopup.instance.DisplayMessage("Cannot open links on restricted account.", Localizer.GetLocalizedString("$generic_popup_ok"), null, string.Empty, string.Empty, null, string.Empty, null, true, false);
		}
		else
		{
			// Stored before the popup opens because OpenURL runs later as the OK callback and
			// takes no argument.
			m_UrlToOpen = _urlToOpen;
			GenericMessagePopup.instance.DisplayMessageImmediate(false, Localizer.GetLocalizedString("$options_openlink_description"), 
			                                                     Localizer.GetLocalizedString("$generic_popup_ok"), new Action(OpenURL), Localizer.GetLocalizedString("$options_openlink_title"), 
			                                                     Localizer.GetLocalizedString("$generic_popup_cancel"), null, string.Empty, null, true);
		}
	}

	private void OpenURL()
	{
		// Hands the stored URL to the platform, which takes the player out of the game.
		Application.OpenURL(m_UrlToOpen);
	}
	private string GenerateVersionInfoText()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("Model: " + SystemInfo.deviceModel);
		sb.AppendLine("OS: " + SystemInfo.operatingSystem);
		sb.AppendLine("Version: " + TELNELIN.TELNELINGateway.GameVersion);
		sb.AppendLine("Asset Version: " + TELNELIN.TELNELINGateway.AssetVersion);
		return sb.ToString();
	}

	public void OnVersionNumberPressed()
	{
		if (GenericMessagePopup.instance == null)
			return;
		
		// Shows a single OK button with no callback, so closing the popup has no further effect.
		GenericMessagePopup.instance.DisplayMessageImmediate(false, GenerateVersionInfoText(), "Ok", null, string.Empty, string.Empty, null, string.Empty, null, true);
	}

	public void OnCyteraWebsitePressed()
	{
		// This Should Pop To Ask User's Permission. Opening Web Address Takes User Out Of Game.
		OpenExitGamePrompt(m_CyteraWebsiteURL);
		// The select sound plays whether the prompt showed the restricted notice or the
		// confirmation.
		SoundPlayer.instance.PlayModalSound(m_SelectSound, 1f, 1f);
	}

	public void OnCustomerSupportPressed()
	{
		// This Should Pop To Ask User's Permission. Opening Web Address Takes User Out Of Game.
		OpenExitGamePrompt(m_CustomerSupportURL);
		SoundPlayer.instance.PlayModalSound(m_SelectSound, 1f, 1f);
	}

	public void OnPrivacyPolicyPressed()
	{
		// This Should Pop To Ask User's Permission. Opening Web Address Takes User Out Of Game.
        OpenExitGamePrompt(m_PrivacyPolicyURL);
        SoundPlayer.instance.PlayModalSound(m_SelectSound, 1f, 1f);
	}

	public void OnTermsOfUsePressed()
	{
		// This Should Pop To Ask User's Permission. Opening Web Address Takes User Out Of Game.
        OpenExitGamePrompt(m_TermsOfUseURL);
        SoundPlayer.instance.PlayModalSound(m_SelectSound, 1f, 1f);
	}
}
