using System.Text.RegularExpressions;

namespace EvteLio.SpaceHulk.Multiplayer
{
	/// <summary>
	/// Checks of text the player types into the account and friend forms. Account user names are
	/// e-mail addresses.
	/// </summary>
	public class RegexUtilities
	{
		private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.CultureInvariant);

		private static RegexUtilities instance;
		public static RegexUtilities Instance
		{
			get
			{
				if (instance == null)
					instance = new RegexUtilities();
				return instance;
			}
		}

		/// <summary>
		/// True for text of the form name@domain.tld without spaces, e.g. "player@example.com";
		/// false for null or empty text.
		/// </summary>
		public bool IsValidEmail(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			return EmailPattern.IsMatch(text);
		}
	}
}
