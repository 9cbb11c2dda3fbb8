/*
 * Language picker. On enable it highlights the button for the stored preferred language. Clicking
 * a button whose name starts with LanguageButton takes the two letters after that prefix as the
 * new language, stores and saves it, and makes the localizer reload its texts. When opened through
 * OptionsMenuScreen.ShowLanguagePanel it then notifies MainMenuController once.
 */
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class LanguagePanel : MonoBehaviour
	{
		/// <summary>
		/// Button object names must contain this prefix followed by a two-letter code, for example
		/// LanguageButtonDE.
		/// </summary>
		public const string buttonPrefix = "LanguageButton";
		
		[SerializeField]
		private LanguageButton LangUS;
		[SerializeField]
		private LanguageButton LangIT;
		[SerializeField]
		private LanguageButton LangDE;
		[SerializeField]
		private LanguageButton LangFR;
		[SerializeField]
		private LanguageButton LangES;
		[SerializeField]
		private LanguageButton LangRU;

		/// <summary>
		/// Set by OptionsMenuScreen.ShowLanguagePanel and cleared after the first language pick, so
		/// the main menu is notified only once per call.
		/// </summary>
		private bool mainMenuCallback = false;

		#region Unity Engine Methods
		private void OnEnable () {
			SetActiveLanguageButton(SystemSettings.Instance.PreferredLanguage);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Highlights the button whose code equals the locale. A code outside these six leaves
		/// every button unhighlighted.
		/// </summary>
		private void SetActiveLanguageButton(string locale) {
			LangUS.IsActiveLanguage = locale == "US";
			LangIT.IsActiveLanguage = locale == "IT";
			LangDE.IsActiveLanguage = locale == "DE";
			LangFR.IsActiveLanguage = locale == "FR";
			LangES.IsActiveLanguage = locale == "ES";
			LangRU.IsActiveLanguage = locale == "RU";
		}
		#endregion

		#region Private Methods
		private string GetLocaleFromButton(LanguageButton langButton) {
			// Takes exactly the two characters after the prefix, so "LanguageButtonFR" gives "FR".
			return langButton.name.Substring(langButton.name.IndexOf(buttonPrefix) + buttonPrefix.Length, 2);
		}
		#endregion

		#region Properties
		public bool MainMenuCallback
		{
			get { return mainMenuCallback; }
			set { mainMenuCallback = value; }
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// Clicks from objects not named with the prefix are ignored. The texts are invalidated
		/// before saving, so the new language shows at once.
		/// </summary>
		private void OnButtonClicked(MonoBehaviour sender) {
			if(sender.name.StartsWith(buttonPrefix)) {
				string newLang = GetLocaleFromButton(sender.GetComponent<LanguageButton>());
				SetActiveLanguageButton(newLang);
				SystemSettings.Instance.PreferredLanguage = newLang;
				Localizer.InvalidateTexts();
				SystemSettings.Instance.SaveOptions();

				if (mainMenuCallback) {
					mainMenuCallback = false;
					MainMenuController.Instance.OnLanguageSelectEvent();
				}


			}
		}
		#endregion
	}
}
