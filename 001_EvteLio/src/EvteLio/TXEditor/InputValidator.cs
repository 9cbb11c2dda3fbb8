/*
 * Filters typed characters for text input: each method returns the character to accept it or '\0'
 * to reject it. Only the character is checked, never currentText, so Number accepts every
 * character of "1-2".
 */
using UnityEngine;

namespace EvteLio.TXEditor
{
  public static class InputValidator
  {
    public static char Number(string currentText, char nextChar)
    {
      if (numberChars.IndexOf(nextChar) > -1)
        return nextChar;

      return '\0';
    }

    public static char NumberFloat(string currentText, char nextChar)
    {
      if (numberFloatChars.IndexOf(nextChar) > -1)
        return nextChar;

      return '\0';
    }

    public static char DotNotation(string currentText, char nextChar)
    {
      // Char.IsLetterOrDigit also accepts non-Latin letters and digits; the listed punctuation is
      // added on top of that.
      if (System.Char.IsLetterOrDigit(nextChar))
        return nextChar;

      if (dotChars.IndexOf(nextChar) > -1)
        return nextChar;

      return '\0';
    }

    public static char LabelNames(string currentText, char nextChar)
    {
      if (System.Char.IsLetterOrDigit(nextChar))
        return nextChar;

      if (labelChars.IndexOf(nextChar) > -1)
        return nextChar;

      return '\0';
    }

    private const string numberChars = "0123456789-";
    private const string numberFloatChars = "0123456789-.";
    private const string dotChars = "._-";
    private const string labelChars = "_-";
  }
}
