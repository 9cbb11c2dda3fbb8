using System.Text;

namespace EvteLio.Helpers
{
	public static class StringUtil
	{
		/// <summary>
		/// Makes text safe to keep inside a CDATA section: "\" becomes "\\", and "]" becomes "\]"
		/// so the text can never hold the "]]>" that ends the section. Unescape reverses it.
		/// </summary>
		public static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("]", "\\]");
		}

		/// <summary>
		/// Reverses Escape: a "\" takes the next character as it is. Text without "\" is returned
		/// unchanged.
		/// </summary>
		public static string Unescape(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && i + 1 < text.Length)
				{
					i++;
				}
				result.Append(text[i]);
			}
			return result.ToString();
		}

		/// <summary>
		/// A duration in seconds as "h:mm:ss", e.g. 3725.4 gives "1:02:05".
		/// </summary>
		public static string TimeToString(float seconds)
		{
			int total = (int)seconds;
			return string.Format("{0}:{1:00}:{2:00}", total / 3600, (total / 60) % 60, total % 60);
		}
	}
}
