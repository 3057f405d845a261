/*
 * A UI Text whose content is a localization key. It looks up the string for that key, sets its
 * font from the current language's font list, and redoes both when a LanguageChanged message
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class LocalizedText : Text 
	{
		public int fontIndex = 0;
		
        protected string key;

		public virtual void SetText(string textKey)
		{
			key = textKey;
			text = Localizer.GetLocalizedString(key);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			SwitchFont(Application.systemLanguage);

			// On first enable, the text typed in the inspector is taken as the key.
			if (string.IsNullOrEmpty(key))
                key = text;

			// The text is replaced only in play mode, so the key stays visible in the editor.
			if(Application.isPlaying)
			{
				SetText(key);
			}

			MessageCenter.AddListener("LanguageChanged", LanguageChanged);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			
            MessageCenter.RemoveListener("LanguageChanged", LanguageChanged);
		}

		private void LanguageChanged(Message m)
		{
			SystemLanguage lang = m.GetParameter<SystemLanguage>("NewLanguage");
			SwitchFont(lang);
			if(Application.isPlaying)
			{
				SetText(key);
			}
		}

		private void SwitchFont(SystemLanguage newLanguage)
		{
			LanguageData lang = Localizer.GetLanguage(newLanguage.ToString());
			if(lang != null)
			{
				Font[] fonts = lang.fonts.ToArray();
				// An index past the language's fonts falls back to the first font; no fonts or no
				// language data leaves the font unchanged.
				if( fontIndex >= fonts.Length)
				{
					if( fonts.Length > 0 )
					{
						font = fonts[0];
					}
				}
				else
				{
					font = fonts[fontIndex];
				}
			}
		}
	}
}
